/*
 * Shows one row of a harvest ranking. SetSlot stores the user info for the tap handler. It shows a
 * medal for ranks 1 to 3 or a text rank above 3, then fills the profile, name, comment and EP
 * total. The row is highlighted when it belongs to the signed-in user. OnShowPlayerInfo opens that
 * user's info unless the stored id is null or empty.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Farm;
using Melvator.UI.small;

namespace Melvator.UI.Slot {
    public class HarvestRankingSlot : ScrollListItem {
        public UISprite Bg;
        public GameObject BgEffect;
        public List<UISprite> IconRanks;
        public List<UILabel> LabelRanks;
        public UILabel LabelRankNormal;

        public GameObject ProfileObject;
        public UILabel LabelName;
        public UILabel LabelComment;
        public UILabel LabelEPTotal;

        private UserPartInfo userInfo;

        public void SetSlot(EventUserPartInfo info) {
            this.userInfo = info.userInfo;
            for (int i = 0; i < IconRanks.Count; i++) {
                // Medal index i stands for rank i + 1; ranks above the list size activate no icon.
                IconRanks[i].gameObject.SetActive(i + 1 == info.Rank);
                if (i + 1 == info.Rank) {
                    LabelRanks[i].text = L.Format("Event.Rank", info.Rank);
                }
            }
            // The text label appears only above rank 3, so a rank of 0 or below shows neither a
            // medal nor text.
            LabelRankNormal.gameObject.SetActive(info.Rank > 3);
            if (info.Rank > 3) {
                LabelRankNormal.text = L.Format("Event.Rank", info.Rank);
            }

            Util.Profile.SetProfile(this, ProfileObject, info.userInfo.ProfileUrl, info.userInfo.UserId, info.userInfo.IsProvideUserInfo);
            LabelName.text = info.userInfo.Name;
            LabelComment.text = info.userInfo.Comment;
            LabelEPTotal.text = string.Format("{0} point", StringHelper.Numbering(info.EPTotal));

            // Both branches set the effect style and text colour, so reusing the row for another
            // user resets the look; only the own-row branch sets effectColor.
            if (User.Instance.UserId.Equals(userInfo.UserId)) {
                BgEffect.SetActive(true);
                LabelEPTotal.effectStyle = UILabel.Effect.Outline;
                LabelEPTotal.effectColor = Color.white;
                LabelEPTotal.color = new Color32(0, 160, 212, 255);
            } else {
                BgEffect.SetActive(false);
                LabelEPTotal.effectStyle = UILabel.Effect.None;
                LabelEPTotal.color = new Color32(131, 64, 79, 255);
            }
        }

        public void OnShowPlayerInfo() {
            if (string.IsNullOrEmpty(userInfo.UserId)) {
                return;
            }
            PlayerInfoUI.Show(userInfo);
        }
    }
}
