/*
 * Lists the deco items the user holds in storage, split into tabs and optional sub-type filters,
 * and keeps per-tab counts of newly earned decos. FindItems rebuilds the items id list from
 * User.Instance.Facility, filters it by tab, sub type or gacha pool, sorts it through SortItems,
 * then refreshes the badge numbers. The inherited list draws each slot through InitSlot. Newly
 * earned ids arrive through the DecoEarn event and stay in decoJustGot, keyed by warehouse tab,
 * until IsNewDeco, ClearTabNewCount or ClearCurrentTabNewCount removes them. Totals are pushed to
 * the bottom bar's deco button.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.GameEvent;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Util;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.UI.Screen;
using Melvator.UI.FloatingUI;
using Melvator.UI.Slot;
using Melvator.Types;
using Melvator.Tutorial;

using Model = Melvator.Model;

namespace Melvator.UI.Screen
{
	public class FarmDecoUI : FarmShopUI
    {
        public UIWidget NullDecoBox;
        public UIButton GachaBtn;
        public UILabel DecoTabLabel;
        public GameObject DisableShowLabel;
		/// <summary>
		/// Ids judged recent during the last FindItems pass; the list is rebuilt from scratch each
		/// time.
		/// </summary>
		List<string> newDeco = new List<string>();

        /// <summary>
        /// Earned but unseen deco ids per tab, keyed by the facility's DecoWarehouseType; badge
        /// loops only read keys below tabs.Count.
        /// </summary>
        Dictionary<int, List<string>> decoJustGot = new Dictionary<int, List<string>>();
        /// <summary>
        /// FindItems sets this when at least one stored deco exists in any tab. RefreshListRender
        /// uses it to tell an empty store from an empty tab.
        /// </summary>
        private bool IsExistDeco = false;
        /// <summary>
        /// デコレーション表示インデックス.
        /// </summary>
        private readonly int decoTab = 3;
        /// <summary>
        /// 最近使ったデコ表示インデックス.
        /// </summary>
        private readonly int useDecoTab = 2;
        protected void Start()
        {
            GameEvent.GameEvent.FacilityAdded += FacilityAdded;
            GameEvent.GameEvent.FacilityRemoved += FacilityRemoved;
            GameEvent.GameEvent.Level += OnLevel;
            GameEvent.GameEvent.DecoEarn += OnDecoEarn;

            isShop = false;
        }

        protected void OnDestroy()
        {
            // These removals match the Start subscriptions; without them, the static events would
            // keep calling a destroyed object.
            GameEvent.GameEvent.FacilityAdded -= FacilityAdded;
            GameEvent.GameEvent.FacilityRemoved -= FacilityRemoved;
            GameEvent.GameEvent.Level -= OnLevel;
            GameEvent.GameEvent.DecoEarn -= OnDecoEarn;
        }

        protected override void OnLevel(object sender, LevelEventArgs e)
        {
            if (0 < e.LevelUp)
            {
                UpdateItem();
            }
        }

        void UpdateItem()
        {
            FindItems();
        }

        /// <summary>
        /// 「ガチャボタン」が押されたとき、呼ばれます。
        /// </summary>
        public void OnClickGachaBtn()
        {
            // The gacha opens only at or above its unlock level; otherwise an alert shows the
            // required level.
            int unlock = CommonHelper.GetUnlockLevel(Define.GachaId);
            if (User.Instance.Info.Level >= unlock)
            {
                UIManager.Instance.Open<GachaUI>();
            }
            else
            {
                var ui = UIManager.Instance.Open<AlertUI>();
                if (null != ui)
                {
                    ui.Show(L.Format("UnlockUseAtLevel", unlock));
                }
            }
        }

        /// <summary>
        /// リスト更新.
        /// </summary>
        /// <param name="reposition"> リポジションするか.</param>
        public override void RefreshListRender(bool reposition)
        {
            // Resets to the normal state first, with tabs at full opacity and both empty-state
            // labels hidden, then turns one empty-state view back on if needed.
            TabState(false);//中が空じゃないか。
            DecoTabLabel.gameObject.SetActive (false);
            if (TabStateLabel != null)
                TabStateLabel.gameObject.SetActive (false);

            //デコが１つもstoreにない
            if (!IsExistDeco)
            {
                TabState(true);
            }
            // デコはあるけど選択してるタブの下にはない
			else if (items.Count == 0) {
				DecoTabLabel.gameObject.SetActive (true);
                if (TabStateLabel != null)
                    TabStateLabel.gameObject.SetActive (true);
			}

            // Whichever of the main list and the sub-type list is active receives the new item
            // count; if neither is active, nothing is redrawn.
            if(null != list && list.gameObject.activeSelf)
            {
                list.UpdateData(items.Count, reposition);
            }
            else if(null != ListSubType && ListSubType.gameObject.activeSelf)
            {
                ListSubType.UpdateData(items.Count, reposition);
            }
        }

        public void TabState(bool Check)
        {
            // Check true means no deco is stored: the empty box and its label show, and each tab
            // gets alpha 127 instead of 255, with the opposite flag passed to the base TabState.
            NullDecoBox.gameObject.SetActive(Check);
            DisableShowLabel.SetActive(Check);
            int Alpha = Check ? 127 : 255;
            for (int index=0;index<tabs.Count;index++)
                TabState(!Check, index, new Color32(255, 255, 255, (byte)Alpha));
            
                //編集モードのときは表示しない
            if (Farm.Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                // Edit mode hides the empty box again even if it was just shown; the disable label
                // is not affected.
                NullDecoBox.gameObject.SetActive(false);
            }
        }

        protected override void FindItems()
        {
            //---- Bottom_UIのレイアウトに関わる処理
            BottomUI.EnableDecoInstalledCount(true, 8 == CurrentTab);
            // Tab 8 is passed to the bottom bar as the floor-tab flag. Melvator counts are hidden,
            // and green points show only on tabs 0, 2, 3 and the gacha tab.
            BottomUI.EnableMelvatorInstalledCount(false);
            //グリーンポイントを表示するかどうか
            BottomUI.SetActiveDPContainer((0 == CurrentTab) || (decoTab == CurrentTab) || (useDecoTab == CurrentTab) || (GachaTab == CurrentTab));

            // All three collections are rebuilt from nothing on each pass.
            IsExistDeco = false;
            items.Clear();
            newDeco.Clear();

            // Recency is now minus CreateAt, compared with NewDecoShowTime, which has 86400 as the
            // second argument; for example, a deco created 3600 units ago counts as new.
            long now = Timer.GetTimestamp();
			int newShowTime = SettingData.GetSettingValueAsInteger("NewDecoShowTime", 86400);
            // Tab 0 shows only recent decos, because the loop below skips anything not added to
            // newDeco when all is set.
            bool all = CurrentTab == 0;

			// The tab's sub-type list must exist before CurrentSubType is read below.
			ArrangeSubTypeList();

            var chanceItem = new HashSet<string>();
            // The gacha tab builds a set of item ids from the gacha entries. Sub type 0 accepts
            // every gacha, and other values keep only entries whose GachaId equals their string
            // form. Without a sub-type entry for the tab, the set stays empty.
            if (CurrentTab == GachaTab)
			{
				foreach(var data in ConstData.Instance.GachaItem)
				{
                    if (data.Value == null || chanceItem.Contains(data.Value.DataId) ||
                        !CurrentSubType.ContainsKey(CurrentTab) ||
					    (CurrentSubType[CurrentTab] > 0 && data.Value.GachaId != CurrentSubType[CurrentTab].ToString()))
					{
						continue;
					}
					chanceItem.Add(data.Value.DataId);
				}
			}

			List<ItemSort> itemList = new List<ItemSort>();
			// Keeps a DataId from being listed twice when several stored facilities share it.
			var hash = new HashSet<string> (); 
			foreach (var obj in User.Instance.Facility)
			{
                if (!obj.Value.IsStored || !ConstData.Instance.Facility.ContainsKey(obj.Value.DataId))
                {
                    continue;
                }

                var data = ConstData.Instance.Facility[obj.Value.DataId];

                // 普通のデコ以外と第二足は表示しない。
                if (data.Type != FacilityType.Deco && data.Track != FactoryTrackType.Second)
                {
                    // A facility passes if it is a deco type or belongs to the second track. Any
                    // other stored facility is skipped and does not set IsExistDeco.
                    continue;
                }

                IsExistDeco = true;

                // A DataId already in newDeco is not added again. On tab 0 its later copies
                // therefore fall through to the skip, and on other tabs the hash set below drops
                // them.
                var newTime = (int)now - obj.Value.CreateAt;
                if (newTime <= newShowTime && !newDeco.Contains(obj.Value.DataId))
                {
                    newDeco.Add(obj.Value.DataId);
                }
                else if (all)
                {
                    continue;
                }
                if(CurrentTab == GachaTab)
                {
                    if (!chanceItem.Contains(obj.Value.DataId))
                    {
                        continue;
                    }
                }
                else
                {
                    // On other tabs, the tab index must equal the facility's DecoWarehouseType,
                    // and tabs with sub types also filter by the selected DecoType.
                    if (CurrentTab > 0 && data.DecoWarehouseType != CurrentTab)
                    {
                        continue;
                    }
                    if(HasSubTypes() && !IsCurrentSubType(data.DecoType))
                    {
                        continue;
                    }
                }
                if (hash.Contains (obj.Value.DataId))
                {
                    continue;
                }

                // ソートアイテム
                var _newItemSort = new ItemSort
                {
                    ItemId = obj.Value.DataId,
                    Rank = (int)data.Rank,
                    Type = CurrencyType.Cash,
                    Price = 60
                };
                // レアデコ、Sレアデコ
                if (data.Rank == Deco_Rank.Rare)
                {
                    // Without sales data, rare decos are priced just under int.MaxValue and S-rare
                    // at int.MaxValue, so in price order they follow the ordinary 60-priced items,
                    // with S-rare last.
                    _newItemSort.Price = 2147483646;
                }
                else if (data.Rank == Deco_Rank.SRare)
                {
                    _newItemSort.Price = int.MaxValue;
                }

                // 価格がある場合、上書き
				var salesData = ConstData.Instance.SalesInformation.Find(x => x.ObjectId == _newItemSort.ItemId);
				// A sales entry with at least one price replaces both the currency and the amount
				// with its first price.
				if (salesData != null)
				{
					if (salesData.PriceInfo != null && salesData.PriceInfo.Count > 0)
					{
						_newItemSort.Type = salesData.PriceInfo[0].Currency;
						_newItemSort.Price = salesData.PriceInfo[0].Price;
					}
				}

                itemList.Add(_newItemSort);
                hash.Add(obj.Value.DataId);
			}


            SortItems(itemList);

            for(int i = 0; i < itemList.Count; i ++)
            {
                // Items keep the sorted order; InitSlot reads them by index.
                items.Add(itemList[i].ItemId);
            }

            ShowNewCountLabel();
        }
        private void SortItems(List<ItemSort> itemList)
        {
            itemList.Sort(
                (x, y) =>
                {
                    // Default sorts by Rank, highest first. The price sorts compare price within
                    // the same currency and break ties by rank ascending; across currencies,
                    // GameMoney comes first and Cash last.
                    switch (CurrentSortType)
                    {
                        case SortType.Default:
                            return y.Rank.CompareTo(x.Rank);
                        case SortType.PriceIncr:
                        case SortType.PriceDecr:
                            if (x.Type == y.Type)
                            {
                                if (x.Price == y.Price)
                                {
                                    // 値段が同じなら同時にレアリティ順
                                    return x.Rank.CompareTo(y.Rank);
                                }
                                else
                                {
                                    return x.Price.CompareTo(y.Price);
                                }
                            }
                            else
                            {
                                if (x.Type == CurrencyType.Cash) return 1;
                                else if (x.Type == CurrencyType.GameMoney) return -1;
                                else if (y.Type == CurrencyType.Cash) return -1;
                                else return 1;
                            }
                        default:
                            return -1;
                    }
                });
            // PriceDecr reuses the ascending comparison and reverses the whole list, so rank ties
            // also come out in reverse order.
            if (CurrentSortType == SortType.PriceDecr)
            {
                itemList.Reverse(0, itemList.Count);
            }
        }

		private void ArrangeSubTypeList()
		{
			// Runs once per tab: the sub-type list is cached in decoTypesInTab, and a later call
			// for the same tab returns at once.
			bool isValid = HasSubTypes() || (CurrentTab == GachaTab);
			if(!isValid || decoTypesInTab.ContainsKey(CurrentTab))
			{
				return;
			}

			List<int> subTypeList = new List<int>();
			// Entry 0 always comes first and CurrentSubType starts on it; the gacha filter in
			// FindItems treats 0 as every gacha.
			subTypeList.Add(0);
			decoTypesInTab[CurrentTab] = subTypeList;
			CurrentSubType[CurrentTab] = 0;

			if(CurrentTab == GachaTab)
			{
				foreach(var obj in ConstData.Instance.Gacha)
				{
					int type;
					// Gacha keys that do not parse as integers are skipped, and the rest are
					// sorted ascending.
					if(!int.TryParse(obj.Key, out type) || subTypeList.Contains(type))
					{
						continue;
					}
					subTypeList.Add(type);
				}
				subTypeList.Sort(
					(x, y) =>
					{
						return x.CompareTo(y);
					});
			}
			else
			{
				foreach(var obj in ConstData.Instance.Facility)
				{
					FacilityData facilityData = obj.Value;
					if(facilityData == null || facilityData.Type != FacilityType.Deco 
						|| facilityData.DecoWarehouseType != CurrentTab || subTypeList.Contains((int)facilityData.DecoType))
					{
						continue;
					}
					subTypeList.Add((int)facilityData.DecoType);
				}
				subTypeList.Sort(
					(x, y) =>
					{
						// Deco types are ordered by their position in subTypeOrder. IndexOf gives
						// -1 for a value missing from it, which places that value ahead of the
						// listed types.
						int xIndex = subTypeOrder.IndexOf((DecoType)x);
						int yIndex = subTypeOrder.IndexOf((DecoType)y);

						if(xIndex < yIndex)
						{
							return -1;
						}
						else if(xIndex > yIndex)
						{
							return 1;
						}
						else
						{
							return 0;
						}
					});
			}
		}

        protected override void InitSlot(ScrollListItem item, int index)
        {
            var slot = item as FarmShopSlot;
            // The slot shows the stored form of the item at this index.
            slot.ShowStored(items[index]);
            slot.separateLine.gameObject.SetActive(items.Count > index);
        }

        public void ClearTabNewCount(string dataId)
        {
            // Removes the id from every tab list, without touching the badges or the bottom total.
            foreach(var tab in decoJustGot)
            {
                if(tab.Value.Contains(dataId))
                {
                    tab.Value.Remove(dataId);
                }
            }
        }

        public override void ClearCurrentTabNewCount()
        {
            // Hides this tab's badge and subtracts its count from the bottom deco total before
            // emptying the list, so the total stays in step.
            if (decoJustGot.ContainsKey(CurrentTab))
            {
                var currentList = decoJustGot[CurrentTab];
                LabelNewCount[CurrentTab].gameObject.SetActive(false);
                BottomUI.ChangeNewCountDeco(-currentList.Count);
                currentList.Clear();
            }
        }

        private void ShowNewCountLabel()
        {
            int allNum = 0;
            // Each tab that has a list gets its badge set from the list's count, and tabs without
            // a key are left as they are. The sum replaces the bottom total; for example, lists of
            // 2 and 11 give badges 2 and 11 (the second with width 40) and a total of 13.
            for (int i = 0; i < tabs.Count; i++)
            {
                if (decoJustGot.ContainsKey(i))
                {
                    int num = decoJustGot[i].Count;
                    allNum += num;
                    LabelNewCount[i].gameObject.SetActive(num > 0);
                    if (num > 0)
                    {
                        LabelNewCount[i].text = num.ToString();
                        BgNewCount[i].width = newCountBgSize[LabelNewCount[i].text.Length - 1];
                    }
                }
            }
            BottomUI.SetNewCountDeco(allNum);
        }

        void OnDecoEarn(object sender, CommonEventArgs e)
        {
            // The earned deco's warehouse type picks the tab list, which is created on first use.
            // A repeated id is not added twice, and tab 0 is selected afterwards.
            var data = ConstData.Instance.Facility[e.DataId];
            if(!decoJustGot.ContainsKey(data.DecoWarehouseType))
            {
                decoJustGot.Add(data.DecoWarehouseType, new List<string>());
            }
			if (!decoJustGot [data.DecoWarehouseType].Contains (e.DataId))
				decoJustGot [data.DecoWarehouseType].Add (e.DataId);
            SelectTabIndex(0);
        }

		protected override bool HasSubTypes()
		{
            // Only tabs 2, 3, 5 and 7 offer sub-type filters.
            return CurrentTab == useDecoTab || CurrentTab == decoTab || CurrentTab == 5 || CurrentTab == 7;
		}

        /// <summary>
        /// デコNew機能取得判定.
        /// </summary>
        /// <param name="decoId">デコのID.</param>
        /// <param name="isRemove">New状態を消すか.</param>
        public bool IsNewDeco(string decoId, bool isRemove = false)
        {
            // Stops at the first tab whose list holds the id. With isRemove, only that entry is
            // removed, and the bottom total is not updated here.
            for (int i = 0; i < tabs.Count; i++)
            {
                if (!decoJustGot.ContainsKey(i) || null == decoJustGot[i])
                {
                    continue;
                }

                if (decoJustGot[i].Contains(decoId))
                {
                    if (isRemove)
                    {
                        // New状態を消去
                        decoJustGot[i].Remove(decoId);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// デコのNew表示用カウント更新.
        /// </summary>
        public void UpdateNewCountDeco()
        {
            // Recomputes the bottom total from the lists, which brings the badge back in step
            // after removals through IsNewDeco or ClearTabNewCount.
            int allNum = 0;
            for (int i = 0; i < tabs.Count; i++)
            {
                if (!decoJustGot.ContainsKey(i) || null == decoJustGot[i])
                {
                    continue;
                }

                allNum += decoJustGot[i].Count;
            }
            BottomUI.SetNewCountDeco(allNum);
        }
        /// <summary>
        /// Sort keys for one listed item: its id, its rank as an int, and its currency and price.
        /// </summary>
        class ItemSort
        {
            public string ItemId;
            public int Rank;
            public CurrencyType Type;
            public int Price;
        }

    }
}
