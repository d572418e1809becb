/*
 * A tab that SetDisabled makes non-interactive: the toggle and button are disabled, the inactive
 * sprite switches to the grey sprite, the active sprite is hidden and the icon is greyed.
 */
using UnityEngine;

namespace Melvator.UI.Slot {
    public class TabSlot : MonoBehaviour {

        public UIToggle Toggle;
        public UIButton Btn;
        public UISprite Deactive;
        public UISprite Active;
        public UISprite Icon;

        private readonly string tapGray = "tap_gray_00";

        public void SetDisabled() {
            this.Toggle.enabled = false;
            this.Btn.enabled = false;
            this.Deactive.spriteName = tapGray;
            this.Active.gameObject.SetActive(false);
            this.Icon.color = Color.gray;
        }
    }
}
