/*
 * Base behaviour for UI screens: the back button closes the screen through UIManager, the close
 * hook does nothing, and layering is allowed by default.
 */
using UnityEngine;
using Melvator.Sound;

namespace Melvator.UI
{
    public class UIBase : MonoBehaviour
    {
        public virtual void OnCloseUI() { }

        public virtual void OnBackBtn() 
        { 
            UIManager.Instance.Close(this);
        }

        public virtual bool canLayered { get { return true; } }
    }
}
