/*
 * One place in the sticker book, showing either a received ranking result or nothing. SetData with
 * a result fills in the rank icon, name, week and optional rank label. SetData with null falls
 * back to SetBlank, which hides all of these and clears the labels.
 */
using UnityEngine;
using Melvator.Struct;
using Melvator.Util;

namespace Melvator.UI.Slot {
    public class StickerSlot : MonoBehaviour {

        public UISprite StickerIcon;
        public SeveralRankIcon RankIcon;
        public UILabel LabelName;
        public UILabel LabelDate;
        public UILabel LabelRank;
        public UISprite BlankBg;
        public TweenAlpha BlankBgTween;
        public BoxCollider Collider;

        public bool IsBlank {
            get;
            set;
        }

        /// <summary>
        /// The playTween flag runs the 0.5-second scale tweens on the rank icon and the sticker
        /// icon, when those tweens exist.
        /// </summary>
        public void SetData(SeveralRankResultInfo info, bool playTween = false) {
            if (info == null) {
                this.SetBlank();
                return;
            }

            // Sets Received to true on the passed result object itself, not on a copy kept by the
            // slot.
            info.Received = true;

            this.IsBlank = false;

            this.RankIcon.gameObject.SetActive(true);
            this.RankIcon.SetType(info.RankType);

            this.StickerIcon.gameObject.SetActive(true);

            // The name reuses the "Rank.<Type>2" key format that SeveralRankSlot also uses.
            this.LabelName.text = L.Get(string.Format("Rank.{0}2", info.RankType.ToString()));
            this.LabelDate.text = Timer.WeeklyIdToString(info.WeekId);

            if(null != this.LabelRank) {
                this.LabelRank.text = info.Rank.ToString();
            }

            // Both SetData and SetBlank leave the slot's collider disabled.
            this.Collider.enabled = false;

            if (playTween) {
                var iconTween = this.RankIcon.GetComponent<TweenScale>();
                if(null != iconTween) {
                    iconTween.duration = 0.5f;
                    iconTween.PlayForward();
                }

                var stickerTween = this.StickerIcon.GetComponent<TweenScale>();
                if (null != stickerTween) {
                    stickerTween.duration = 0.5f;
                    stickerTween.PlayForward();
                }
            }
        }

        public void SetBlank() {
            this.IsBlank = true;

            this.RankIcon.gameObject.SetActive(false);
            this.StickerIcon.gameObject.SetActive(false);
            this.LabelName.text = string.Empty;
            this.LabelDate.text = string.Empty;
            // The blank background is made fully transparent and its tween is stopped.
            this.BlankBgTween.enabled = false;
            this.BlankBg.alpha = 0.0f;
            this.Collider.enabled = false;
        }
    }
}
