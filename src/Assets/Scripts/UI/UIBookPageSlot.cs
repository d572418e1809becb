/*
 * Passes press and drag events from a child widget to the nearest UIBookPage above it, so slot
 * content can turn pages; events are dropped if there is no such page.
 */
using UnityEngine;

namespace Melvator.UI
{
    public class UIBookPageSlot : MonoBehaviour
    {
        private UIBookPage parent;

        void Start()
        {
            parent = transform.GetComponentInParent<UIBookPage>();
        }

        void OnPress(bool state)
        {
            if (null != parent)
            {
                parent.OnPress(state);
            }
        }
        void OnDrag(Vector2 delta)
        {
            if (null != parent)
            {
                parent.OnDrag(delta);
            }
        }
    }
}
