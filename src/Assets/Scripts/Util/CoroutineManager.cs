using UnityEngine;

namespace Melvator.Util
{
    /// <summary>
    /// Runs coroutines for code that is not a MonoBehaviour (helpers, static classes) or that must outlive the
    /// object that started them; it lives on its own object, kept across scene loads.
    /// </summary>
    public class CoroutineManager : MonoBehaviour
    {
        private static CoroutineManager instance;

        public static CoroutineManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("CoroutineManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<CoroutineManager>();
                }
                return instance;
            }
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
