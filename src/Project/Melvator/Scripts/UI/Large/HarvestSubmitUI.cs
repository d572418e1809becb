/*
 * Builds the harvest-event submission screen, where the player picks items from three facility
 * tabs, sees the EP they would earn and submits them to the server. Start closes the UI unless the
 * event is in its main phase, then fills the header and builds one item list per facility, sorted
 * by unlock level. Tapping an item opens HarvestSubmitSelectUI; its callback updates
 * selectedItems, and ArrangeItems recomputes EP, refreshes the selected-item slots and redraws the
 * current tab. OnSubmit sends selectedItems, copies the new EP and ranks into
 * User.Instance.CurrentHarvest and hands the response to HarvestSubmitResultUI.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using Melvator;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.Event;
using Melvator.Response;
using Melvator.Sound;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Medium;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;


namespace Melvator.UI.Large {
	//! 収穫イベント 提出 UI.
	public class HarvestSubmitUI : UIBase {
		/// <summary>
		/// Holds the chosen items and their counts; SetNewlyArrangedItems updates an existing entry
		/// instead of adding a second one for the same DataId.
		/// </summary>
		private List<DataInfo> selectedItems = new List<DataInfo> ();
		public GameObject EventImage;
		public UILabel LabelEventDate;
		public UILabel LabelEP;
		public UILabel LabelRankGroup;
		public UILabel LabelRankWorld;
		
		public UISprite FacilityIcon1;
		public UISprite FacilityIcon2;
		public UISprite FacilityIcon3;
		public UILabel LabelFacility1;
		public UILabel LabelFacility2;
		public UILabel LabelFacility3;
		
		public UILabel LabelEPTotal;
		public UILabel LabelEPBonus;
		
		public UIGrid Grid;
		/// <summary>
		/// A fixed pool of slots for the current tab: slot i shows item i of the tab's sorted list,
		/// and items beyond the slot count are not shown.
		/// </summary>
		public List<HarvestSubmitItemSlot> ItemSlot;
		
		public UIGrid GridSelected;
		/// <summary>
		/// Only added to in this class, from ArrangeItems; slots beyond the current entry count are
		/// hidden rather than removed.
		/// </summary>
		public List<HarvestSubmitItemSlot> ItemSlotSelectedList;
		
		public GameObject ItemSlotSelected;
		public GameObject ContainerNoSelected;
		public GameObject BtnSubmit;
		public GameObject BtnSubmitDisabled;
		
		public UIScrollView ScrollVIew;
		
		private EventInfo eventGeneralInfo;
		private HarvestSettingData eventData;
		private List<ItemData> facilityItem1;
		private List<ItemData> facilityItem2;
		private List<ItemData> facilityItem3;
		/// <summary>
		/// Name of the active tab's GameObject; the switch statements match it against Facility1,
		/// Facility2 and Facility3.
		/// </summary>
		private string currentTabName = string.Empty;
		/// <summary>
		/// Items that unlock this many levels or more above the user's level are hidden unless the
		/// user holds some.
		/// </summary>
		private readonly int levelCap = 3;
		
		/// <summary>
		/// Basic EP of the current selection, kept together with the two BonusInfo values for the
		/// detail popup.
		/// </summary>
		private int EPBasic;
		private BonusInfo boostDecoInfo = null;
		private BonusInfo submitInfo = null;
		
		public void Close() {
			UIManager.Instance.Close (this);
		}
		
		private void Start() {
			this.eventGeneralInfo = User.Instance.HarvestInfo;
			this.eventData = EventConstData.Instance.HarvestSetting[this.eventGeneralInfo.Number];

			// Opening this screen outside the event's main phase closes it at once.
			if (eventGeneralInfo.State != EventState.Main) {
				this.Close ();
				return;
			}

			// バナー.
			Profile.SetImageByMapping (this, this.EventImage, KeyCombineHelper.GetKeyHarvestBannerTop (this.eventGeneralInfo.Number.ToString ()), null);
			
			// イベント期間.
			var startDate = DateTime.Parse (this.eventData.StartDate).ToLocalTime ();
			var startDateStr = string.Format ("{0} {1}", L.Format ("Time.MonthDay", startDate.Month, startDate.Day), startDate.ToString ("HH:mm"));
			var endDate = DateTime.Parse (this.eventData.EndDate).ToLocalTime ();
			var endDateStr = string.Format ("{0} {1}", L.Format ("Time.MonthDay", endDate.Month, endDate.Day), endDate.ToString ("HH:mm"));
			this.LabelEventDate.text = string.Format ("{0} ~ {1}", startDateStr, endDateStr);
			
			var harvestInfo = User.Instance.CurrentHarvest;
			this.LabelRankWorld.text = HarvestInfoUI.SetRankLabel (harvestInfo.WorldRankShowType, harvestInfo.RankWorld, harvestInfo.WorldRankPercent);
			this.LabelRankGroup.text = HarvestInfoUI.SetRankLabel (harvestInfo.GroupRankShowType, harvestInfo.RankGroup, -1);
			
			this.LabelEP.text = StringHelper.Numbering (harvestInfo.EP);
			
			var itemList = ConstData.Instance.Item;
			// FindAll returns a new list, so Sort reorders only that copy and not
			// ConstData.Instance.Item.
			this.facilityItem1 = this.Sort (itemList.FindAll (x => this.eventData.FacilityId1.Equals (x.FacilityId)));
			this.facilityItem2 = this.Sort (itemList.FindAll (x => this.eventData.FacilityId2.Equals (x.FacilityId)));
			this.facilityItem3 = this.Sort (itemList.FindAll (x => this.eventData.FacilityId3.Equals (x.FacilityId)));
			
			UIHelper.SetFacilityIcon (this.FacilityIcon1, this.eventData.FacilityId1, 0.5f);
			UIHelper.SetFacilityIcon (this.FacilityIcon2, this.eventData.FacilityId2, 0.5f);
			UIHelper.SetFacilityIcon (this.FacilityIcon3, this.eventData.FacilityId3, 0.5f);
			
			this.LabelFacility1.text = L.Facility (this.eventData.FacilityId1);
			this.LabelFacility2.text = L.Facility (this.eventData.FacilityId2);
			this.LabelFacility3.text = L.Facility (this.eventData.FacilityId3);
			
			// The first tab is shown initially; OnToggleTab ignores a tab whose name matches this
			// value.
			this.currentTabName = "Facility1";
			this.UpdateItemIcon(ref this.facilityItem1);
			
			// Runs once with an empty selection, setting the no-selection state, zero EP and the
			// disabled submit button.
			this.ArrangeItems ();
		}
		
		public void OnToggleTab(GameObject go)
		{
			// Only a toggle that is now checked and differs from the current tab triggers a
			// refresh.
			if (!go.GetComponent<UIToggle>().value || this.currentTabName.Equals(go.name))
			{
				return;
			}

			this.currentTabName = go.name;
			
			switch (this.currentTabName)
			{
			case "Facility1":
				this.UpdateItemIcon(ref this.facilityItem1);
				break;
			case "Facility2":
				this.UpdateItemIcon(ref this.facilityItem2);
				break;
			case "Facility3":
				this.UpdateItemIcon(ref this.facilityItem3);
				break;
			}
		}

		private List<ItemData> Sort(List<ItemData> data) {
			// データをレベルの低い順にソート.
			data.Sort (delegate(ItemData x, ItemData y)
			{
				if (x.UnlockLevel > y.UnlockLevel) return 1;
				if (x.UnlockLevel < y.UnlockLevel) return -1;
				return 0;
			});

			return data;
		}

		private void UpdateItemIcon(ref List<ItemData> itemData)
		{
			for (int i = 0; i < this.ItemSlot.Count; i++)
			{
				// With user level 10, an item that unlocks at 13 and is not held is hidden (13 -
				// 10 = 3, which reaches the cap of 3); one that unlocks at 12 is shown, dimmed to
				// 0.4 alpha when none are held.
				if(i >= itemData.Count ||
				   	(itemData[i].UnlockLevel - (int)User.Instance.Info.Level >= this.levelCap 
				 	&& User.Instance.GetItemCount(itemData[i].Id) <= 0) ) //レベル差が大きく、所有もしていない場合は非表示。
				{
					this.ItemSlot[i].gameObject.SetActive(false);
					continue;
				}
				
				// The selected flag lets the slot mark items that are already in selectedItems.
				this.ItemSlot[i].SetSlot(this, itemData[i], this.IsSelected(itemData[i].Id));
				this.ItemSlot[i].Item.alpha = (User.Instance.GetItemCount(itemData[i].Id) > 0)?1.0f:0.4f;
			}
			this.StartCoroutine (this.UpdateItemIconCoroutine ());
		}

		private IEnumerator UpdateItemIconCoroutine() 
		{
			// Waits one frame before repositioning, so slots changed this frame are laid out, then
			// scrolls back to the start.
			yield return null;
			this.Grid.Reposition ();
			
			if (this.ScrollVIew != null)
			{
				this.ScrollVIew.ResetPosition();
			}
		}

		private bool IsSelected(string itemId)
		{
			foreach(var ii in this.selectedItems)
			{
				if (ii.DataId.Equals(itemId))
				{
					return true;
				}
			}
			
			return false;
		}

		public void ArrangeItems ()
		{
			// The empty-state container is shown when nothing is selected.
			this.ContainerNoSelected.SetActive(this.selectedItems.Count <= 0);

			submitInfo = boostDecoInfo = null;
			// GetEP returns per-item EP entries and fills the two bonus infos that OnShowEPDetail
			// passes on.
			List<EPInfo> submitItemInfo = Melvator.Util.Event.GetEP(User.Instance.Context, selectedItems, eventGeneralInfo.Number, out submitInfo, out boostDecoInfo);
			
			this.EPBasic = 0;
			var epSubmit  = 0;
			var epDeco    = 0;
			
			// Adds slots only when there are more entries than slots; 5 entries and 3 slots create
			// 2 more. A clone without a HarvestSubmitItemSlot is not added to the list.
			var appendCount = submitItemInfo.Count - this.ItemSlotSelectedList.Count;
			if (appendCount > 0)
			{
				for (var i = 0; i < appendCount; i++)
				{
					var objSlot = NGUITools.AddChild(this.GridSelected.gameObject, this.ItemSlotSelected);

					var slot = objSlot.GetComponent<HarvestSubmitItemSlot>();
					if (slot == null) continue;
					
					this.ItemSlotSelectedList.Add(slot);
				}
			}
			for (int i = 0; i < this.ItemSlotSelectedList.Count; i++)
			{
				if (i >= submitItemInfo.Count)
				{
					this.ItemSlotSelectedList[i].gameObject.SetActive(false);
					continue;
				}

				this.ItemSlotSelectedList[i].SetSlotSelected(this, submitItemInfo[i].DataId, submitItemInfo[i].Count);

				// Totals are summed only over entries that have a slot.
				EPBasic += submitItemInfo[i].EPBasic;
				epSubmit += submitItemInfo[i].EPSubmit;
				epDeco += submitItemInfo[i].EPBoostDeco;
			}
			
			// With basic 120, submit bonus 30 and deco bonus 10, the total shows 160 and the bonus
			// label shows "(+ 40)"; with no bonus, the label is hidden.
			this.LabelEPTotal.text = (EPBasic + epSubmit + epDeco).ToString();
			
			var epAdd = epSubmit + epDeco;
			this.LabelEPBonus.gameObject.SetActive(epAdd > 0);
			if (epAdd > 0)
			{
				this.LabelEPBonus.text = string.Format("(+ {0})", epAdd);
			}
			
			this.StartCoroutine (this.ArrangeItemsCoroutine());
			
			var enabled = this.selectedItems.Count > 0;
			this.BtnSubmit.SetActive(enabled);
			this.BtnSubmitDisabled.SetActive(!enabled);
		}

		private IEnumerator ArrangeItemsCoroutine() {
			GridSelected.Reposition();
			yield return null;

			// After one frame, the current tab is redrawn so its slots reflect the new selection
			// and held counts.
			switch (this.currentTabName)
			{
			case "Facility1":
				this.UpdateItemIcon(ref this.facilityItem1);
				break;
			case "Facility2":
				this.UpdateItemIcon(ref this.facilityItem2);
				break;
			case "Facility3":
				this.UpdateItemIcon(ref this.facilityItem3);
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Called with the final count from the select dialog. An existing entry takes the new
		/// count and is removed if it drops to 0 or below; a new item is added only for a positive
		/// count, so choosing 0 for an unselected item changes nothing.
		/// </summary>
		public void SetNewlyArrangedItems (string itemId, int resultCount)
		{
			var index = -1;
			for (var i = 0; i < this.selectedItems.Count; i++)
			{
				if (this.selectedItems[i].DataId.Equals(itemId))
				{
					this.selectedItems[i].Count = resultCount;
					index = i;
					break;
				}
			}
			
			if (index == -1 && resultCount > 0)
			{
				this.selectedItems.Add (new DataInfo {
					DataId = itemId,
					Count = resultCount
				});
			} else if (index != -1 && this.selectedItems [index].Count <= 0) {
				this.selectedItems.RemoveAt (index);
			}
		}
		
		public void OnShowEPDetail ()
		{
			HarvestSubmitDetailUI ui = UIManager.Instance.Open<HarvestSubmitDetailUI> ();
			if (ui != null)
			{
				ui.ShowInfo(this.EPBasic, this.submitInfo, this.boostDecoInfo);
			}
		}
		
		public void OnSelectSubmitItems (string itemId)
		{
			var info = this.GetSelectedItemInfo(itemId);
			// The dialog starts from the count already selected for the item, or from 0.
			var count = info == null ? 0 : info.Count;
			
			HarvestSubmitSelectUI ui = UIManager.Instance.Open<HarvestSubmitSelectUI> ();
			if (ui != null)
			{
				ui.Show(this.SubmitSelectCallback, itemId, count);
			}
		}
		
		/// <summary>
		/// Recomputing in ArrangeItems after each change keeps the EP labels and selected slots in
		/// step with selectedItems.
		/// </summary>
		private void SubmitSelectCallback(string itemId, int count)
		{
			this.SetNewlyArrangedItems(itemId, count);
			this.ArrangeItems();
		}
		
		private DataInfo GetSelectedItemInfo(string itemId)
		{
			foreach(var ii in this.selectedItems)
			{
				if (ii.DataId.Equals(itemId))
				{
					return ii;
				}
			}
			
			return null;
		}

		public void OnSubmit ()
		{
			if (this.selectedItems == null || this.selectedItems.Count == 0)
			{
				return;
			}
			
			this.StartCoroutine(this.OnSubmitCoroutine());
		}
		
		private IEnumerator OnSubmitCoroutine()
		{
			// The indicator is hidden again in both the success and the failure handler.
			UIManager.Instance.ShowIndicator ();
			
			var user = User.Instance;
			
			var action = new HarvestSubmit (user.Context, this.eventGeneralInfo, this.selectedItems, GameSettings.Locale);
			var helper = new ActionHelper<ResponseEventHarvestSubmit> (action, false, false);
			yield return helper.StartCoroutine
				((ResponseEventHarvestSubmit response) =>
				                 {
					// Gift box entries from the response are merged into the user's list by key,
					// and the dictionary is created if it is null.
					if (response.UpdateGiftBox != null)
					{
						if (user.GiftBoxList == null)
						{
							user.GiftBoxList = new Dictionary<long, GiftInfo>();
						}
						foreach (var kv in response.UpdateGiftBox)
						{
							user.GiftBoxList[kv.Key] = kv.Value;
						}
					}
					UIManager.Instance.HideIndicator();
					
					// CurrentHarvest is updated before the result UI opens, so later screens show
					// the EP and ranks after this submission.
					user.CurrentHarvest.EP = response.EP;
					user.CurrentHarvest.RankGroup = response.GroupRank;
					user.CurrentHarvest.RankWorld = response.WorldRank;
					user.CurrentHarvest.SubmitItemCount = response.SubmitItemCount;
					user.CurrentHarvest.WorldRankPercent = response.WorldRankPercent;
					user.CurrentHarvest.WorldRankShowType = response.WorldRankShowType;
					user.CurrentHarvest.GroupRankShowType = response.GroupRankShowType;
					
					var ui = UIManager.Instance.Open<HarvestSubmitResultUI>();
					if (ui != null)
					{
						// The response goes to the result UI, which animates EP from its previous
						// total and grants exp and money on OK.
						ui.SetInfo(ref response);
					}

					SoundManager.Instance.PlaySound("jingle003_ev_complete_lv.ogg", SoundType.E_EFFECT_TYPE);

					this.Close();
					
					return true;
				}, (ResponseEventHarvestSubmit response) => {
					UIManager.Instance.HideIndicator();
					// When the event time limit has passed, an alert is shown and this screen
					// closes; any other failure result returns false.
					if (response.Result == ResultType.ExceedTimeLimit)
					{
						AlertUI ui = UIManager.Instance.Open<AlertUI> ();
						if (ui != null)
						{
							ui.Show (L.Get ("ResultType.ExceedTimeLimit.Text", true));
						}

						this.Close();
						return true;
					}
					return false;
				}, false);
		}
	}
}
