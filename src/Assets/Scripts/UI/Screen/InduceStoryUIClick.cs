using UnityEngine;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// The pointer that shows up over a story balloon when the player has not tapped it for a while.
    /// </summary>
    public class InduceStoryUIClick : MonoBehaviour
    {
        public GameObject Pointer;
        public Vector3 Offset = Vector3.zero;

        void Awake()
        {
            Hide();
        }

        /// <summary>
        /// Points at the balloon.
        /// </summary>
        public void Show(GameObject target)
        {
            if (target == null || this.Pointer == null)
            {
                return;
            }

            this.Pointer.transform.position = target.transform.position + this.Offset;
            this.Pointer.SetActive(true);
        }

        public void Hide()
        {
            if (this.Pointer != null)
            {
                this.Pointer.SetActive(false);
            }
        }
    }
}
