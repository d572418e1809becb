/*
 * Last-result tab. LoadData reads the user's previous cowork record. With no record it shows only
 * the not-participated label and hides the container. Otherwise it fills the banner by that
 * record's event number, plus the EP, the rank text from the owning CoworkInfoUI's SetRankLabel,
 * and the submit count.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.UI.Screen;

namespace Melvator.UI.Large
{
    public class CoworkLastResult : MonoBehaviour
    {
        public GameObject ResultImage;
        public UILabel LabelNoParticipated;

        public GameObject Container;
        public UILabel LabelTotalEPRate;
        public UILabel LabelEP;
        public UILabel LabelRank;
        public UILabel LabelSubmitCount;

        public void LoadData(CoworkInfoUI ui)
        {
            CoworkInfo info = Farm.User.Instance.EventCoworkLastInfo;
            LabelNoParticipated.gameObject.SetActive(info == null);
            Container.SetActive(!(info == null));
            if (info == null) return;

            Melvator.Util.Profile.SetImageByMapping(this, ResultImage, Melvator.Util.KeyCombineHelper.GetKeyCoworkBannerMain(info.EventNumber.ToString()));
            LabelEP.text = StringHelper.Numbering(info.EP);
            LabelRank.text = ui.SetRankLabel(info.RankShowType, info.Rank, info.RankPercent);
            LabelSubmitCount.text = L.Format("Event.Submit.Count", StringHelper.Numbering(info.SubmitCount));
        }
    }
}
