/*
 * Shows a gift row that keeps the GiftInfo passed to Init. Tapping the player area opens the
 * sender's player info, but only for SendByUser gifts whose UserInfo is not null.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.Types;
using Melvator.Struct;
using Melvator.Util;
using Melvator.UI.small;

namespace Melvator.UI.Slot {
    public class GiftBoxSlot : ScrollListItem {
        public UISprite Icon;
        public UILabel LabelName;
        public UILabel LabelDesc;

        public UILabel LabelTime;
        public UILabel LabelGet;
        public UISprite Dotted;
        public GameObject BtnContainer;
        public UILabel LabelReceived;

        private GiftInfo giftInfo;

        /// <summary>
        /// Reads the received label's own active flag; setting it shows that label and hides the
        /// button container, or the reverse.
        /// </summary>
        public bool IsReceived {
            get { return LabelReceived.gameObject.activeSelf; }
            set {
                LabelReceived.gameObject.SetActive(value);
                BtnContainer.SetActive(!value);
            }
        }

        public void Init(GiftInfo giftInfo) {
            this.giftInfo = giftInfo;
        }

        /// <summary>
        /// Relies on Init having stored giftInfo first.
        /// </summary>
        public void OnClickPlayerInfo() {
            if (giftInfo.GiftType != GiftType.SendByUser) {
                return;
            }

            if (giftInfo.UserInfo != null) {
                PlayerInfoUI.Show(giftInfo.UserInfo);
            }
        }
    }
}
