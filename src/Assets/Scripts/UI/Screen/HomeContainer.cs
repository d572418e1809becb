using UnityEngine;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// The corner of FarmUI with the home buttons: in the edit mode they give way to the deco button (BtnDeco,
    /// the target of the decorations stored from the farm), which the edit-mode shop covers while it is open.
    /// </summary>
    public class HomeContainer : MonoBehaviour
    {
        public GameObject BtnDeco;
        public GameObject Buttons;

        private bool isEditMode;

        public void SetEditMode(bool isEditMode)
        {
            this.isEditMode = isEditMode;
            if (this.Buttons != null)
            {
                this.Buttons.SetActive(!isEditMode);
            }
            if (this.BtnDeco != null)
            {
                this.BtnDeco.SetActive(isEditMode);
            }
        }

        public void OnEditModeShopOpen(bool isOpen)
        {
            if (this.BtnDeco != null)
            {
                this.BtnDeco.SetActive(this.isEditMode && !isOpen);
            }
        }
    }
}
