/*
 * Draws one row of a ranking detail list: the player's rank, profile, name, comment and score. The
 * current user's own row is highlighted. SetSlot stores the UserPartInfo that OnShowPlayerInfo
 * later opens in PlayerInfoUI, so SetSlot must run before any tap. Ranks that match an entry in
 * IconRanks get a dedicated icon, and ranks above 3 get a text label whose wording depends on
 * RankShowType.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.UI.small;
using Melvator.Types;
using Melvator.Struct;
using Melvator.Util;
using Melvator.Farm;

namespace Melvator.UI.Slot {

    public class SeveralRankDetailSlot : ScrollListItem {

        public GameObject BgEffect;

        public List<UISprite> IconRanks;
        public List<UILabel> LabelRanks;
        public UILabel LabelRankNormal;

        public GameObject ProfileObject;
        public UILabel LabelName;
        public UILabel LabelComment;
        public UILabel LabelScore;
        public UILabel LabelPoint;

        public SeveralRankIcon RankIcon;

        private UserPartInfo userPartInfo;

        public void SetSlot(UserPartInfo info, int score, int rank, int rankPercent, RankShowType rankShowType, SeveralRankType rankType) {
            this.userPartInfo = info;

            this.RankIcon.SetType(rankType, false);

            // Only the icon at index rank-1 is activated, and LabelRanks is indexed in parallel.
            // For example, rank 2 activates IconRanks[1] and writes LabelRanks[1]. A rank of 0 or
            // below matches no icon.
            var count = IconRanks.Count;
            for (int i = 0; i < count; ++i) {
                IconRanks[i].gameObject.SetActive((i+1) == rank);
                if ((i + 1) == rank) {
                    LabelRanks[i].text = L.Format("Event.Rank", rank);
                }
            }

            // Ranks above 3 use the plain text label. RankShowType None shows the "not yet" text,
            // Percent shows rankPercent, and any other value shows the rank number.
            LabelRankNormal.gameObject.SetActive(rank > 3);
            if (rank > 3) {
                if(rankShowType == RankShowType.None) {
                    LabelRankNormal.text = L.Get("Event.Rank.NotYet");
                } else if (rankShowType == RankShowType.Percent) {
                    LabelRankNormal.text = L.Format("Harvest.Result.PercentScore", rankPercent);
                } else {
                    LabelRankNormal.text = L.Format("Event.Rank", rank);
                }
            }

            Profile.SetProfile(this, ProfileObject, userPartInfo.ProfileUrl, userPartInfo.UserId, userPartInfo.IsProvideUserInfo);
            this.LabelName.text = userPartInfo.Name;
            this.LabelComment.text = userPartInfo.Comment;
            // The score is passed through StringHelper.Numbering and then trimmed of surrounding
            // whitespace.
            this.LabelScore.text = StringHelper.Numbering(score).Trim();

            // On the current user's own row, the background effect is shown and the labels get a
            // white outline and green text. A negative rank matches no icon and fails the rank > 3
            // test, so it is given the "not yet" text here; otherwise the row would show no rank
            // at all.
            if (User.Instance.UserId.Equals(userPartInfo.UserId)) {
                this.BgEffect.SetActive(true);
                this.SetLabelEffect(this.LabelScore);
                this.SetLabelEffect(this.LabelPoint);
                if (rank < 0) {
                    this.LabelRankNormal.gameObject.SetActive(true);
                    this.LabelRankNormal.text = L.Get("Event.Rank.NotYet");
                }

            } else {
                // Other rows get the plain style back. This matters because the effect style set
                // for the user's own row would otherwise remain on the labels.
                this.BgEffect.SetActive(false);
                this.SetLabelNormal(this.LabelScore);
                this.SetLabelNormal(this.LabelPoint);
            }
        }

        private void SetLabelEffect(UILabel label) {
            label.effectStyle = UILabel.Effect.Outline;
            label.effectColor = Color.white;
            label.color = new Color(0.19215687f, 0.7294118f, 0.34509805f);
        }

        private void SetLabelNormal(UILabel label) {
            label.effectStyle = UILabel.Effect.None;
            label.color = new Color(0.5137255f, 0.2509804f, 0.30980393f);
        }

        public void OnShowPlayerInfo() {
            // Rows whose user id is null or empty ignore the tap.
            if(string.IsNullOrEmpty(userPartInfo.UserId)) {
                return;
            }
            PlayerInfoUI.Show(userPartInfo);
        }
    }
}
