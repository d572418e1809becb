/*
 * Shows the user's result from the previous harvest event. With no last result, only the
 * not-participated label appears; otherwise the container shows EP, group and world ranks, and the
 * submitted item count.
 */
using UnityEngine;

using Melvator.Util;
using Melvator.Farm;
using Melvator.Struct;

namespace Melvator.UI.Large
{
    public class HarvestLastResult : MonoBehaviour
    {
        public GameObject ResultImage;
        public UILabel LabelNoParticipated;
        public GameObject Container;
        public UILabel LabelEP;
        public UILabel LabelGroupRank;
        public UILabel LabelWorldRank;
        public UILabel LabelFood;

        /// <summary>
        /// Has nothing to set up; LoadData reads everything it needs itself.
        /// </summary>
        public void Init()
        {
        }

        public void LoadData()
        {
            var eventInfo = User.Instance.HarvestLastInfo;
            this.LabelNoParticipated.gameObject.SetActive(eventInfo == null);
            this.Container.SetActive(eventInfo != null);

            if (User.Instance.CurrentHarvest != null)
            {
                // The banner key is built from the current harvest number minus one, so event
                // number 5 requests the key for "4".
                var key = KeyCombineHelper.GetKeyHarvestBannerMain((User.Instance.CurrentHarvest.EventNumber - 1).ToString()); // 참가항목 : 지난 수확제 데이터로 이미지 할당
                Profile.SetImageByMapping(this, this.ResultImage, key);
            }

            if (eventInfo != null)
            {
                this.LabelEP.text = StringHelper.Numbering(eventInfo.EP);
                this.LabelGroupRank.text = HarvestInfoUI.SetRankLabel(eventInfo.GroupRankShowType, eventInfo.RankGroup);
                this.LabelWorldRank.text = HarvestInfoUI.SetRankLabel(eventInfo.WorldRankShowType, eventInfo.RankWorld, eventInfo.WorldRankPercent);
                this.LabelFood.text = L.Format("Event.Submit.Count", StringHelper.Numbering(eventInfo.SubmitItemCount));
            }
        }
    }
}
