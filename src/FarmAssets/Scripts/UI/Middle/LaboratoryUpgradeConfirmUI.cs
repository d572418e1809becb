/*
 * Shows the confirmation dialog for raising one upgrade type of a facility in the laboratory, and
 * sends the upgrade request. Init fills the labels from the facility's current levels and
 * settings. It then finds the cost row for the facility's total level, adds one price entry per
 * positive cost and starts RepositionPriceGrid to lay those entries out on a later frame.
 * OnUpgradeClicked needs that cost row: CheckAndShowPopup checks the user's stock, and then either
 * Upgrade runs at once or Upgrade is handed to BuyResourceUI as the callback to run after the
 * shortfall is bought. Upgrade snapshots the levels, sends the action and, on success or failure,
 * closes the dialog and raises the facility-upgrade event. Closing without upgrading reopens
 * LaboratoryUpgradeUI for the same facility.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melvator.Action;
using Melvator.Model;
using Melvator.Farm;
using Melvator.Types;
using Melvator.Util;
using Melvator.Data;
using Melvator.Struct;
using Melvator.GameEvent;
using Melvator.UI.small;

namespace Melvator.UI.Middle
{
    /// <summary>
    /// 進化研究所アップグレード確認画面.
    /// </summary>
    public class LaboratoryUpgradeConfirmUI : UIBase
    {
        public UILabel LabelTitle;
        public UISprite SpriteLevel;
        public UILabel LabelLevel;
        public UISprite SpriteIcon;
        public UISprite SpriteEffect;
        public UILabel LabelEffectBefore;
        public UILabel LabelEffectAfter;
        public UILabel LabelDescription;
        public UIGrid PriceGrid;
        /// <summary>
        /// Template cloned by AddPrice once per positive cost; each clone needs a UISprite and a
        /// UILabel in its hierarchy.
        /// </summary>
        public GameObject PricePrefab;
        public Transform LabelUpgrade;
        /// <summary>
        /// PriceGridTop and PriceGridBottom are children of PriceGrid. RepositionPriceGrid moves
        /// the price entries into them when there are four or more entries, and hides both
        /// otherwise.
        /// </summary>
        public UIGrid PriceGridTop;
        public UIGrid PriceGridBottom;

        /// <summary>
        /// Set by Init and read again by OnClose and Upgrade; Upgrade calls Init again with this
        /// facility and upgradeType.
        /// </summary>
        private FacilityModel facility = null;
        private FacilityUpgradeType upgradeType;
        /// <summary>
        /// Cost row matched in Init. When no row matches it stays null, which leaves the price area
        /// empty and makes OnUpgradeClicked do nothing.
        /// </summary>
        private FacilityUpgradeCostData upgradeCost = null;

        /// <summary>
        /// 初期化.
        /// </summary>
        /// <param name="facility">Facility.</param>
        /// <param name="upgradeType">Upgrade type.</param>
        public void Init(FacilityModel facility, FacilityUpgradeType upgradeType)
        {
            this.facility = facility;
            this.upgradeType = upgradeType;

            // タイトルを設定
            this.LabelTitle.text = L.Facility(facility.DataId);

            // レベル
            this.LabelLevel.text = facility.UpgradeInfo.TotalLevel.ToString();
            // Places the level sprite at the title's left edge: the title's position moved left by
            // half its width. The halving is integer division, so a width of 121 gives an offset
            // of -60. The y offset is zero, so the sprite takes the title's height.
            this.SpriteLevel.transform.localPosition = this.LabelTitle.transform.localPosition + new Vector3((float)-(this.LabelTitle.width / 2), 0, 0);


            // 施設アイコン設定
            UIHelper.SetFacilityIcon(this.SpriteIcon, facility.DataId, 0.90f);

            // エフェクト設定
            switch (upgradeType)
            {
                // Each case picks an effect icon and reads a per-level step from the settings. It
                // shows step × current level as the before value and step × (level + 1) as the
                // after value, and fills the description by formatting the localized text with the
                // after value.
                case FacilityUpgradeType.IncreaseGameMoneyReward:          // ゲーム内通貨報酬増加.
                    UIHelper.SetIcon(this.SpriteEffect, "10100000", 1.3f);
                    // Declared in this case but reused as the out target by the later cases.
                    SettingData val = null;
                    if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeGameMoneyEffect", out val))
                    {
                        // Example: a setting value of 5 at level 2 gives 10% before and 15% after.
                        // int.Parse throws if the setting value is not a whole number.
                        this.LabelEffectBefore.text = string.Format("{0}%", (int.Parse(val.Value) * facility.UpgradeInfo.IncreaseGameMoneyRewardLevel).ToString());
                        this.LabelEffectAfter.text = string.Format("{0}%", (int.Parse(val.Value) * (facility.UpgradeInfo.IncreaseGameMoneyRewardLevel + 1)).ToString());
						// 説明文章
						this.LabelDescription.text = string.Format(L.Get("Laboratory.IncreaseGameMoney"), this.LabelEffectAfter.text);
                    }
                    else
                    {
                        // With no setting, the effect labels keep whatever text they had and only
                        // the description shows this marker.
                        this.LabelDescription.text = "DATA_NOT_EXIST";
                    }
                    break;

                case FacilityUpgradeType.IncreaseExpReward:                  // 経験値報酬増加.
                    UIHelper.SetIcon(this.SpriteEffect, "clover", 1.3f);
                    if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeExpEffect", out val))
                    {
                        this.LabelEffectBefore.text = string.Format("{0}%", (int.Parse(val.Value) * facility.UpgradeInfo.IncreaseExpRewardLevel).ToString());
                        this.LabelEffectAfter.text = string.Format("{0}%", (int.Parse(val.Value) * (facility.UpgradeInfo.IncreaseExpRewardLevel + 1)).ToString());

                        // 説明文章
						this.LabelDescription.text = string.Format(L.Get("Laboratory.IncreaseExp"), this.LabelEffectAfter.text);
                    }
                    else
                    {
                        this.LabelDescription.text = "DATA_NOT_EXIST";
                    }
                    break;

                case FacilityUpgradeType.ReduceTime:                        // 作業時間短縮.
                    UIHelper.SetIcon(this.SpriteEffect, "special_discount_clock", 0.89374995f);
                    if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeTimeReduceEffect", out val))
                    {
                        this.LabelEffectBefore.text = string.Format("{0}%", (int.Parse(val.Value) * facility.UpgradeInfo.ReduceTimeLevel).ToString());
                        this.LabelEffectAfter.text = string.Format("{0}%", (int.Parse(val.Value) * (facility.UpgradeInfo.ReduceTimeLevel + 1)).ToString());

                        // 説明文章
						this.LabelDescription.text = string.Format(L.Get("Laboratory.ReduceTime"), this.LabelEffectAfter.text);
                    }
                    else
                    {
                        this.LabelDescription.text = "DATA_NOT_EXIST";
                    }
                    break;

                case FacilityUpgradeType.IncreaseSlot:                      // 追加スロット.
                    UIHelper.SetIcon(this.SpriteEffect, "slot_plus_icon", 0.81249994f);
                    if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeSlotEffect", out val))
                    {
                        // Slot counts are shown as plain numbers, without the percent sign the
                        // other cases add.
                        this.LabelEffectBefore.text = (int.Parse(val.Value) * facility.UpgradeInfo.IncreaseSlotLevel).ToString();
                        this.LabelEffectAfter.text = (int.Parse(val.Value) * (facility.UpgradeInfo.IncreaseSlotLevel + 1)).ToString();

                        // 説明文章
						this.LabelDescription.text = string.Format(L.Get("Laboratory.IncreaseSlot"), this.LabelEffectAfter.text);
                    }
                    else
                    {
                        this.LabelDescription.text = "DATA_NOT_EXIST";
                    }
                    break;
            }

            // 費用を設定
            this.upgradeCost = ConstData.Instance.FacilityUpgradeCost.Where(x => x.Value.DataId == facility.DataId && x.Value.Level == facility.UpgradeInfo.TotalLevel).Select(x => x.Value).FirstOrDefault();
            if (this.upgradeCost != null)
            {
                // The five fixed ids pair with Jewel1 to Jewel5 in the same order that
                // CheckAndShowPopup uses.
                this.AddPrice("20602000", this.upgradeCost.Jewel1);
                this.AddPrice("20602010", this.upgradeCost.Jewel2);
                this.AddPrice("20602020", this.upgradeCost.Jewel3);
                this.AddPrice("20602030", this.upgradeCost.Jewel4);
                this.AddPrice("20602040", this.upgradeCost.Jewel5);
                // Layout runs as a coroutine, so it happens on a later frame, after the new
                // entries have been added.
                StartCoroutine(this.RepositionPriceGrid());
            }
        }

        /// <summary>
        /// 閉じるボタンクリック時の処理.
        /// </summary>
        public void OnClose()
        {
            // 進化研究所画面を閉じる
            UIManager.Instance.Close(this);
            // Closing returns to the upgrade list by opening LaboratoryUpgradeUI and initialising
            // it with the same facility.
            LaboratoryUpgradeUI ui = UIManager.Instance.Open<LaboratoryUpgradeUI>();
            ui.Init(this.facility);
        }
		/// <summary>
		/// The back button takes the same path as the close button.
		/// </summary>
		public override void OnBackBtn()
		{
			this.OnClose();
		}
		
        /// <summary>
        /// 費用アイコンを追加.
        /// </summary>
        /// <param name="jewelId">Jewel identifier.</param>
        /// <param name="amount">Amount.</param>
        private void AddPrice(string jewelId, int amount)
        {
            // Zero or negative costs get no entry, so the count used later for layout is the
            // number of positive costs.
            if (amount < 1)
            {
                return;
            }

            // 金額を設定
            GameObject obj = NGUITools.AddChild(this.PriceGrid.gameObject, this.PricePrefab);
            obj.SetActive(true);
            UIHelper.SetItemIcon(obj.GetComponentInChildren<UISprite>(), jewelId, 0.32f);
            UILabel price = obj.GetComponentInChildren<UILabel>();
            // Wraps the amount in NGUI colour markup. One colour is used when User.CheckSpendItem
            // reports that the amount can be spent, and the other when it cannot.
            price.text = string.Format("[{0}]{1}[-]", User.Instance.CheckSpendItem(jewelId, amount) ? "093C51FF" : "FF0000FF", amount.ToString());
        }

        /// <summary>
        /// 金額グリッド場所を修正
        /// </summary>
        /// <returns>The price grid.</returns>
        private IEnumerator RepositionPriceGrid()
        {
            // Waits one frame before reading the grid's children.
            yield return null;

            // If either sub-grid is missing, the coroutine ends without repositioning any grid.
            if (this.PriceGridTop == null || this.PriceGridBottom == null)
            {
                yield break;
            }

            // The two sub-grids are children of PriceGrid themselves, so they are removed from the
            // list, leaving only the price entries.
            var gridChild = this.PriceGrid.GetChildList();
            gridChild.Remove(this.PriceGridTop.transform);
            gridChild.Remove(this.PriceGridBottom.transform);

            var count = gridChild.Count;
            // Four or more entries are split into two rows: the first count/2 go to the top grid
            // and the rest to the bottom. So 5 entries become 2 on top and 3 below, and 4 become 2
            // and 2.
            if (count >= 4)
            {
                this.LabelUpgrade.transform.localPosition = new Vector3(0, 30f, 0);
                this.PriceGrid.arrangement = UIGrid.Arrangement.Vertical;
                this.PriceGrid.maxPerLine = 2;
                this.PriceGrid.transform.localPosition = new Vector3(0, -14.8f);
                this.PriceGridTop.gameObject.SetActive(true);
                this.PriceGridBottom.gameObject.SetActive(true);

                for(var i = 0; i < count; i++)
                {
                    if (count/2 > i)
                    {
                        this.PriceGridTop.AddChild(gridChild[i]);
                    }
                    else
                    {
                        this.PriceGridBottom.AddChild(gridChild[i]);
                    }
                }
            }
            else
            {
                // Fewer than four entries stay in PriceGrid as one horizontal row; in NGUI a
                // maxPerLine of 0 puts no limit on the row.
                this.PriceGridTop.gameObject.SetActive(false);
                this.PriceGridBottom.gameObject.SetActive(false);
                this.PriceGrid.arrangement = UIGrid.Arrangement.Horizontal;
                this.PriceGrid.maxPerLine = 0;
                this.PriceGrid.transform.localPosition = new Vector3(0, -19.5f);
            }

            // All three grids are laid out again, covering both the entries moved into a sub-grid
            // and those left in PriceGrid.
            this.PriceGridTop.Reposition();
            this.PriceGridBottom.Reposition();
            this.PriceGrid.Reposition();
        }

        /// <summary>
        /// Waits one frame and then repositions the given grid.
        /// </summary>
        private IEnumerator DelayedReposition(UIGrid grid)
        {
            yield return null;
            grid.Reposition();
        }

        /// <summary>
        /// 進化研究所レベルアップ.
        /// </summary>
        public void OnUpgradeClicked()
        {
            // Without a cost row there is nothing to charge, so the click is ignored.
            if (this.upgradeCost == null)
            {
                return;
            }

            // 素材が足りているかチェック
            if (this.CheckAndShowPopup())
            {
                // 進化研究所レベルアップ!!
            	this.Upgrade();
            }
        }

        /// <summary>
        /// チェック.
        /// </summary>
        /// <returns><c>true</c>, if and show popup was checked, <c>false</c> otherwise.</returns>
        private bool CheckAndShowPopup()
        {
            // 費用リストを作成
            var costList = new List<CountData>();
            // Builds the list from the same five ids that Init displayed, keeping only positive
            // amounts.
            if (this.upgradeCost.Jewel1 > 0)
            {
                costList.Add(new CountData { DataId = "20602000", Count = this.upgradeCost.Jewel1 });
            }
            if (this.upgradeCost.Jewel2 > 0)
            {
                costList.Add(new CountData { DataId = "20602010", Count = this.upgradeCost.Jewel2 });
            }
            if (this.upgradeCost.Jewel3 > 0)
            {
                costList.Add(new CountData { DataId = "20602020", Count = this.upgradeCost.Jewel3 });
            }
            if (this.upgradeCost.Jewel4 > 0)
            {
                costList.Add(new CountData { DataId = "20602030", Count = this.upgradeCost.Jewel4 });
            }
            if (this.upgradeCost.Jewel5 > 0)
            {
                costList.Add(new CountData { DataId = "20602040", Count = this.upgradeCost.Jewel5 });
            }

            // 素材が足りません
            if (!User.Instance.CheckMaterials(costList))
            {
                // The shortfall for each id is the needed count minus the held count, so holding 3
                // against a cost of 5 records 2. The ids are distinct constants, so Add never
                // meets a duplicate key.
                Dictionary<string, int> lackMaterial = new Dictionary<string, int>();
                foreach (var cost in costList)
                {
                    int holdCount = User.Instance.GetItemCount(cost.DataId);
                    int needCount = cost.Count;
                    if (holdCount < needCount)
                    {
                        lackMaterial.Add(cost.DataId, needCount - holdCount);
                    }
                }

                // The purchase dialog gets Upgrade as its callback. Returning false keeps
                // OnUpgradeClicked from upgrading straight away.
                BuyResourceUI resourceui = UIManager.Instance.Open<BuyResourceUI>();
                if (resourceui != null)
                {
                    resourceui.SetInfo(this.Upgrade);
                    resourceui.Show(lackMaterial, string.Empty, string.Empty);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// 進化研究所レベルアップ.
        /// </summary>
        private void Upgrade()
        {
            // The indicator shown here is hidden again in both result handlers below.
            UIManager.Instance.ShowIndicator();
            
            //アップグレード処理を開始する前に、どこまでアップグレードされているかの情報をコピーしておく
            this.Init(this.facility, this.upgradeType);

            // before refers to the facility's own UpgradeInfo object. Its four levels are copied
            // into a new object so the event receives the values from before the request.
            FacilityUpgradeInfo before = this.facility.UpgradeInfo;
            FacilityUpgradeInfo upgradeBefore = new FacilityUpgradeInfo()
            {
                IncreaseGameMoneyRewardLevel = before.IncreaseGameMoneyRewardLevel,
                IncreaseExpRewardLevel = before.IncreaseExpRewardLevel,
                ReduceTimeLevel = before.ReduceTimeLevel,
                IncreaseSlotLevel = before.IncreaseSlotLevel
            };

            GameAction.Facility.FacilityUpgradeAction action = new GameAction.Facility.FacilityUpgradeAction(User.Instance.Context, this.facility.DataId, this.upgradeType);
            action.GameObject = this.gameObject;

            ActionHelper<Response.ResponseBase> ah = new ActionHelper<Response.ResponseBase>(action);
            // The first delegate handles success and the second handles failure. Both hide the
            // indicator, close the dialog and raise OnFacilityUpgrade with the pre-upgrade
            // snapshot; they differ only in the flag passed to the event args and the value
            // returned.
            ah.StartCoroutine(delegate(Response.ResponseBase response) {
                UIManager.Instance.HideIndicator();
                UIManager.Instance.Close(this);

                // 施設アップグレードリクエストが終わったら解放されたものを画面上にポップアップして表示する
                GameEvent.GameEvent.OnFacilityUpgrade(this, new FacilityUpgradeEventArgs(this.facility.DataId, upgradeBefore, true));
                return true;
            }, delegate(Response.ResponseBase response) {
                UIManager.Instance.HideIndicator();
                UIManager.Instance.Close(this);

                // 施設アップグレードリクエストが終わったら解放されたものを画面上にポップアップして表示する
                GameEvent.GameEvent.OnFacilityUpgrade(this, new FacilityUpgradeEventArgs(this.facility.DataId, upgradeBefore, false));
                return false;
            });
        }
    }
}
