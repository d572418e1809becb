using UnityEngine;
using Melvator.Response;

namespace Melvator.UI.Large
{
    /// <summary>
    /// Breakdown of the EP that the harvest festival submission being prepared will earn: the basic EP, the bonus for
    /// the number of items submitted and the bonus of the boost decoration, with their total.
    /// </summary>
    public class HarvestSubmitDetailUI : UIBase
    {
        public UILabel LabelEPBasic;

        public GameObject ContainerSubmitBonus;
        public UILabel LabelSubmitCount;
        public UILabel LabelSubmitRate;
        public UILabel LabelSubmitEP;

        public GameObject ContainerDecoBonus;
        public UISprite IconDeco;
        public UILabel LabelDecoName;
        public UILabel LabelDecoRate;
        public UILabel LabelDecoEP;

        public UILabel LabelEPTotal;

        public void ShowInfo(int epBasic, BonusInfo submitInfo, BonusInfo boostDecoInfo)
        {
            LabelEPBasic.text = StringHelper.Numbering(epBasic);

            int total = epBasic;

            bool hasSubmitBonus = submitInfo != null && submitInfo.EPBonus > 0;
            ContainerSubmitBonus.SetActive(hasSubmitBonus);
            if (hasSubmitBonus)
            {
                LabelSubmitCount.text = L.Format("Harvest.Result.Count", StringHelper.Numbering(submitInfo.Count));
                LabelSubmitRate.text = L.Format("Harvest.Info.Deco.Point", submitInfo.EPRate - 100);
                LabelSubmitEP.text = string.Format("+ {0}", StringHelper.Numbering(submitInfo.EPBonus));
                total += submitInfo.EPBonus;
            }

            bool hasDecoBonus = boostDecoInfo != null && boostDecoInfo.EPBonus > 0 && !string.IsNullOrEmpty(boostDecoInfo.DecoId);
            ContainerDecoBonus.SetActive(hasDecoBonus);
            if (hasDecoBonus)
            {
                UIHelper.SetDecoIcon(IconDeco, boostDecoInfo.DecoId, 0.5f);
                LabelDecoName.text = string.Format("{0} x{1}", L.Facility(boostDecoInfo.DecoId), boostDecoInfo.Count);
                LabelDecoRate.text = L.Format("Harvest.Info.Deco.Point", boostDecoInfo.EPRate - 100);
                LabelDecoEP.text = string.Format("+ {0}", StringHelper.Numbering(boostDecoInfo.EPBonus));
                total += boostDecoInfo.EPBonus;
            }

            LabelEPTotal.text = StringHelper.Numbering(total);
        }

        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }
    }
}
