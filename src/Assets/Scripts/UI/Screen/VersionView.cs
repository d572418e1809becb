using UnityEngine;
using Melvator.Util;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// The small label with the app version in a corner of the farm (shown unless SystemOption turns it off).
    /// </summary>
    public class VersionView : MonoBehaviour
    {
        private const string PrefabPath = "UI/Prefab/UI/VersionView.prefab";

        private static VersionView instance;

        public UILabel label;

        /// <summary>
        /// Shows the version label (once).
        /// </summary>
        public static VersionView Create()
        {
            if (instance != null)
            {
                return instance;
            }

            UIRoot root = StaticObjects.UIRoot;
            GameObject prefab = Assets.Load<GameObject>(PrefabPath);
            if (root == null || prefab == null)
            {
                return null;
            }

            GameObject go = NGUITools.AddChild(root.gameObject, prefab);
            go.name = "VersionView";
            instance = go.GetComponent<VersionView>();
            if (instance == null)
            {
                instance = go.AddComponent<VersionView>();
            }

            UIHelper.ChangeFont(go);
            instance.label.text = string.Format("V {0}", Version.StringVersion());
            return instance;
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
