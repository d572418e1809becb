/*
 * Scroll list entry: clicking passes Id to MainUI.OnSelect and shows the check icon only when that
 * call returns true.
 */
using UnityEngine;
using Melvator.UI.Large;

namespace Melvator.UI.Slot
{
    public class LandmarkExpUpSlot : ScrollListItem
    {
        public LandmarkExpUpUI MainUI;
        public string Id;

        public UISprite IconDeco;

        public UISprite IconCheck;

        public void OnClick()
        {
            bool isSelected = MainUI.OnSelect(Id);

            IconCheck.gameObject.SetActive(isSelected);
        }
    }
}
