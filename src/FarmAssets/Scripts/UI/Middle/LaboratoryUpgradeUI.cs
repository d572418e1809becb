/*
 * Lists the laboratory upgrade options for one facility. Init sets the title and total level and
 * picks the upgrade types allowed for that facility. It then clones EffectPrefab once per type
 * under EffectGrid and passes the facility and type to each LaboratoryUpgradeSlot. The confirm
 * dialog comes back here through its own OnClose, which opens this UI and calls Init again.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Model;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.UI.Middle
{
    /// <summary>
    /// 進化研究所アップグレード.
    /// </summary>
    public class LaboratoryUpgradeUI : UIBase
    {
        public UILabel LabelTitle;
        public UISprite SpriteLevel;
        public UILabel LabelLevel;
        public UIGrid EffectGrid;
        public GameObject EffectPrefab;

        public void Init(FacilityModel facility)
        {
            // タイトルを設定
            this.LabelTitle.text = L.Facility(facility.DataId);

            // レベル
            this.LabelLevel.text = facility.UpgradeInfo.TotalLevel.ToString();
            // Same left-edge placement as the confirm dialog, except that the sprite's own y is
            // added to the title's, so its vertical offset is kept.
            this.SpriteLevel.transform.localPosition = this.LabelTitle.transform.localPosition + new Vector3((float)-(this.LabelTitle.width / 2), this.SpriteLevel.transform.localPosition.y, 0);
            
            List<FacilityUpgradeType> enhancementType = null;
			// 進化を勉強している施設はIncreaseGameMoneyReward以外の進化が出来ます
			if (facility.DataId == Define.FeedFactoryId || facility.DataId == Define.FishFeedMillId)
            {
                enhancementType = new List<FacilityUpgradeType>() 
                {
                    FacilityUpgradeType.IncreaseExpReward,
                    FacilityUpgradeType.ReduceTime,
                    FacilityUpgradeType.IncreaseSlot,
                };
            }
			// 進化を勉強しないの施設は全部進化できます
			else
			{
				enhancementType = new List<FacilityUpgradeType>() 
                {
					FacilityUpgradeType.IncreaseGameMoneyReward,
                    FacilityUpgradeType.IncreaseExpReward,
                    FacilityUpgradeType.ReduceTime,
                    FacilityUpgradeType.IncreaseSlot,
                };
			}

            for (int i = 0; i < enhancementType.Count; i++)
            {
                FacilityUpgradeType upgradeType = enhancementType[i];
                // GetComponent is called on the clone itself, so the prefab needs
                // LaboratoryUpgradeSlot on its root object.
                var slot = NGUITools.AddChild(this.EffectGrid.gameObject, this.EffectPrefab);
                slot.SetActive(true);
                slot.GetComponent<LaboratoryUpgradeSlot>().Init(facility, upgradeType);
            }
        }

        /// <summary>
        /// 閉じるボタンクリック時の処理.
        /// </summary>
        public void OnClose()
        {
            // 進化研究所画面を閉じる
            UIManager.Instance.Close(this);
        }
    }
}
