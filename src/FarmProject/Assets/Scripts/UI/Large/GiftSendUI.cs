/*
 * Builds a gift-sending panel where the player picks one giftable thing they own, sets a quantity
 * and a message, and sends it to the farm user being visited. Start reads stored decorations and
 * warehouse items into per-tab lists kept in totalItemGiftData, and the scroll list draws
 * whichever list is current through SetSlot. The single pending gift lives in giftInfo, which
 * OnSlotClick fills, the hold-to-repeat plus/minus routine adjusts and SendGift submits. A
 * successful send updates the local counts, shows an alert and closes the panel.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Helper;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI.Large
{
	public class GiftSendUI : UIBase
	{
		/// <summary>
		/// Tab key for stored decorations; OnTabClick looks lists up by the clicked button's name,
		/// so the Deco tab button must carry this exact name.
		/// </summary>
		private const string DECO = "Deco";
		private const string MELVATOR_HOUSE = "MelvatorHouse";
		private const string STORAGE = "Storage";

		/// <summary>
		/// Quantity ceiling is applied in ChangeValueRoutine as a literal 10, not through this
		/// constant.
		/// </summary>
		private const int GiftMax = 3;
		/// <summary>
		/// Only shown as the denominator of the length counter; OnChatChange does not cut the text
		/// to this length.
		/// </summary>
		private const int chatMaxLength = 50;

		public ScrollList list;
		public DataInfoSlot[] DataInfoSlotList;

		public UILabel InputLabel;
		public UIInput InputChat;
		public UILabel LabelChatLength;

		public GameObject ContainerSelected;
		public UIButton BtnMinus;
		public UIButton BtnPlus;
		public UISprite IconSelected;
		public UILabel LabelCountSelected;
		public UILabel LabelSendCount;
		public UILabel LabelNoDecoration;
		public GameObject LabelSelectItemText;
		public GameObject slotPrefab;

		public GameObject BtnSend;
		public GameObject BtnNoSend;

		/// <summary>
		/// Decoration id to number of stored copies, built once in InitDecoData and later read by
		/// ChangeValueRoutine as the owned count for decorations.
		/// </summary>
		private Dictionary<string, int> decoCountDatas;

		/// <summary>
		/// Tab key to its list of giftable entries: DECO plus each warehouse id that
		/// InitItemCountData accepted.
		/// </summary>
		private Dictionary<string, List<Struct.GiftDataInfo>> totalItemGiftData;
		private List<Struct.GiftDataInfo> currentItemGiftDataList;

		/// <summary>
		/// Carries the id reported by CheckWillRemain from OnSendBtnClick into the two-step
		/// confirmation in SendGiftOnLastUse.
		/// </summary>
		private string vegetableIdNoRemain;
		private bool isShownLastVegetableMsg;
		/// <summary>
		/// True while a plus/minus button is held; cleared on release so the repeat loop stops, and
		/// it keeps a second press from starting another loop.
		/// </summary>
		private bool isChangingValue = false;

		/// <summary>
		/// Sender name and id are fixed here; GiftData stays null until a slot is selected, and
		/// SendGift adds the timestamp and message.
		/// </summary>
		private Struct.GiftInfo giftInfo;

		private UILabel labelSelectItem;


		public void Close()
		{
			UIManager.Instance.Close(this);
		}

		void Start()
		{
			giftInfo = new Struct.GiftInfo();
			giftInfo.Name = User.Instance.Info.Name;
			giftInfo.Uid = User.Instance.UserId;
			giftInfo.GiftData = null;

			this.OnTextInit();

			totalItemGiftData = new Dictionary<string, List<Struct.GiftDataInfo>>();
			this.InitDecoData();

			this.InitItemCountData(Define.MelvatorHouseId);
			this.InitItemCountData(Define.StorageId);

			// The house warehouse list is the one shown first, so the scroll list is sized from
			// it.
			currentItemGiftDataList = totalItemGiftData[Define.MelvatorHouseId];

			list.Init(currentItemGiftDataList.Count, SetSlot, default(Vector3));

			SetNoDecorationLabelActive();

			ContainerSelected.SetActive(false);
			this.SetBtnSendEnable(false);

			if (null != this.LabelSelectItemText)
			{
				this.labelSelectItem = this.LabelSelectItemText.GetComponent<UILabel>();
			}

			// Cached so OnSlotClick can find and unmark the previously selected slot.
			DataInfoSlotList = list.GetComponentsInChildren<DataInfoSlot>();

			if(DataInfoSlotList == null)
				Close();
		}

		private void SetNoDecorationLabelActive()
		{
			LabelNoDecoration.gameObject.SetActive(currentItemGiftDataList.Count == 0);
		}

		/// <summary>
		/// Adds one list under warehouseId holding every owned, present-enabled item whose type
		/// that warehouse can hold; returns false without adding a key when the warehouse is
		/// unknown.
		/// </summary>
		private bool InitItemCountData(string warehouseId)
		{
			if(!ConstData.Instance.Warehouse.ContainsKey(warehouseId))
				return false;

			List<Struct.GiftDataInfo> dataList = new List<Struct.GiftDataInfo>();
			// The list is registered before it is filled, so the key exists even when no item
			// qualifies.
			totalItemGiftData.Add(warehouseId, dataList);

			Data.WarehouseData warehouseData = ConstData.Instance.Warehouse[warehouseId];

			foreach (var item in ConstData.Instance.Item)
			{
				if(item.Value == null)
					continue;

				if(item.Value.EnablePresent != 1)
					continue;

				int count = User.Instance.GetItemCount(item.Key);

				if(count <= 0)
					continue;

				// Jewels are giftable only when their id starts with this prefix; every other
				// jewel is left out.
				if(item.Value.Type == Types.ItemType.Jewel && !item.Key.StartsWith("20601")) {
					continue;
				}

				if(warehouseData.ContainableItemTypes.Contains(item.Value.Type))
				{
					Struct.GiftDataInfo data = new Struct.GiftDataInfo()
					{
						ItemGiftType = item.Value.GiftType,
						ObjectType = Types.ObjectType.Item,
						DataId = item.Key,
						Count = count
					};

					dataList.Add(data);
				}
			}

			return true;
		}

		/// <summary>
		/// Counts stored, present-enabled decorations by id and turns each id into one entry whose
		/// Count is its number of copies, e.g. three stored copies of one decoration give a single
		/// entry with Count 3.
		/// </summary>
		private bool InitDecoData()
		{
			List<Struct.GiftDataInfo> dataList = new List<Struct.GiftDataInfo>();
			// Registered first, so the Deco tab has a list even when nothing qualifies and the
			// method returns false.
			totalItemGiftData.Add(DECO, dataList);

			// The counts are gathered only once; a later call reuses them.
			if(decoCountDatas == null)
			{
				decoCountDatas = new Dictionary<string, int>();

				Data.FacilityData facilityData;
				foreach(var facility in User.Instance.Facility)
				{
					if(!ConstData.Instance.Facility.TryGetValue(facility.Value.DataId, out facilityData))
						continue;
					if(facilityData.Type != Types.FacilityType.Deco)
						continue;
					if(!facility.Value.IsStored)
						continue;

					if(facilityData.EnablePresent != 1)
						continue;

					string key = facility.Value.DataId;

					if(decoCountDatas.ContainsKey(key))
					{
						decoCountDatas[key]++;
					}
					else
					{
						decoCountDatas.Add(key, 1);
					}
				}
			}

			if(decoCountDatas.Count == 0)
				return false;

			foreach(var decoItem in decoCountDatas)
			{
				string dataId = decoItem.Key;
				Data.FacilityData data = ConstData.Instance.Facility[dataId];

				Struct.GiftDataInfo decoData = new Struct.GiftDataInfo()
				{
					ItemGiftType = data.GiftType,
					ObjectType = Types.ObjectType.Facility,
					DataId = dataId,
					Count = decoItem.Value
				};

				dataList.Add(decoData);
			}

			return true;
		}

		/// <summary>
		/// Fills a slot from the current list at index; selection is derived by comparing DataId
		/// with the pending gift, so each redraw shows the chosen entry as selected.
		/// </summary>
		private void SetSlot(ScrollListItem item, int index)
		{
			DataInfoSlot slot = item.GetComponent<DataInfoSlot>();
			UILabel countText = item.GetComponentInChildren<UILabel>();

			Struct.GiftDataInfo info = currentItemGiftDataList[index];

			slot.SlotIdx = index;
			slot.Selected = giftInfo.GiftData == null ? false : info.DataId == giftInfo.GiftData.DataId ? true : false;
			slot.ItemGiftType = info.ItemGiftType;
			slot.ObjectType = info.ObjectType;
			slot.DataId = info.DataId;

			// Only decorations carry a rank; items, and decorations missing from the data table,
			// get 0.
			if (info.ObjectType == Types.ObjectType.Facility) {
				Data.FacilityData facData = null;
				if (ConstData.Instance.Facility.TryGetValue (info.DataId, out facData)) {
					slot.DecoRank = (int)facData.Rank;
				} else {
					slot.DecoRank = 0;
				}
			} else {
				slot.DecoRank = 0;
			}

			countText.text = string.Format("{0}", info.Count);
		}

		/// <summary>
		/// The tab button's name must be a key of totalItemGiftData; the list is then resized to
		/// the new list's count and the cached slots re-read.
		/// </summary>
		public void OnTabClick(GameObject tabBtn)
		{
			string key = tabBtn.name;
			currentItemGiftDataList = totalItemGiftData[key];

			SetNoDecorationLabelActive();
			list.UpdateData(currentItemGiftDataList.Count);

			DataInfoSlotList = list.GetComponentsInChildren<DataInfoSlot>();

			if(DataInfoSlotList == null)
				Close();
		}

		public void OnSlotClick(DataInfoSlot slot)
		{
			if(slot.SlotIdx < 0 || slot.SlotIdx > currentItemGiftDataList.Count)
				return;

			// Clicking the selected slot clears the pending gift and returns the panel to its
			// "select an item" state.
			if (slot.Selected)
			{
				ContainerSelected.SetActive(false);
				LabelSelectItemText.SetActive(true);
				giftInfo.GiftData = null;
				slot.Selected = false;
				SetBtnSendEnable(false);
				if (null != labelSelectItem)
				{
					labelSelectItem.text = L.Get("GiftSend.SelectItem");
				}
			}
			else
			{
				// Empty string when nothing is pending, so the loop below unmarks nothing.
				string selectItemId = giftInfo.GiftData == null ? string.Empty : giftInfo.GiftData.DataId;

				for ( int loop1 = 0; loop1 < DataInfoSlotList.Length; loop1++ ) {
					// Only the first slot with the old id is unmarked; the loop stops there.
					if ( null != DataInfoSlotList[loop1] && DataInfoSlotList[loop1].DataId.Equals( selectItemId ) ) {
						DataInfoSlotList[loop1].Selected = false;
						break;
					}
				}

				if (slot.ObjectType == Types.ObjectType.Facility) {
					Data.FacilityData facData = null;
					if ( ConstData.Instance.Facility.TryGetValue( slot.DataId, out facData ) ) {
						// Decorations ranked above Ex1 cannot be gifted: the selection is cleared
						// and an explanatory text is shown instead.
						if (facData.Rank > FacilityRank.Ex1) {
							ContainerSelected.SetActive(false);
							LabelSelectItemText.SetActive(true);
							giftInfo.GiftData = null;
							slot.Selected = false;
							SetBtnSendEnable(false);
							if ( null != labelSelectItem )
							{
								labelSelectItem.text = L.Get("Label.GiftDecoRankInfo");
							}
							return;
						}
					}
				}

				ContainerSelected.SetActive(true);
				LabelSelectItemText.SetActive(false);
				giftInfo.GiftData = null;
				// Each new selection starts at quantity 1.
				giftInfo.GiftData = new Struct.GiftDataInfo()
				{
					ItemGiftType = slot.ItemGiftType,
					ObjectType = slot.ObjectType,
					DataId = slot.DataId,
					Count = 1
				};

				//////////////////////////////////////////
				// アイコン更新
				//////////////////////////////////////////
				if (slot.ObjectType == Types.ObjectType.Facility) {
					UIHelper.SetDecoIcon (this.IconSelected, slot.DataId, 1.0f, false);
				} else if (slot.ObjectType == Types.ObjectType.Item) {
					UIHelper.SetItemIcon (this.IconSelected, slot.DataId, 1.0f, false);
				}

				int ownedCount = 0;
				if(slot.ObjectType == Types.ObjectType.Facility)
				{
					ownedCount = User.Instance.GetFacilityStoreCount(slot.DataId);
				}
				else
				{
					ownedCount = User.Instance.GetItemCount(slot.DataId);
				}

				this.LabelCountSelected.text = "x1";
				slot.Selected = true;
				// Plus is enabled only when more than one is owned, e.g. owning 1 leaves it
				// disabled; Minus starts disabled because the quantity cannot drop below 1.
				BtnPlus.isEnabled = giftInfo.GiftData.Count < ownedCount;
				BtnMinus.isEnabled = false;
				this.SetBtnSendEnable(true);
			}
		}

		public void SetBtnSendEnable(bool enable)
		{
			this.BtnSend.SetActive(enable);
			this.BtnNoSend.SetActive(!enable);
		}

		/// <summary>
		/// Blocks the send when today's count has reached the daily cap from settings, e.g. cap "5"
		/// with 5 already sent; item gifts that would use up the last copy go through the last-use
		/// dialogs first.
		/// </summary>
		public void OnSendBtnClick()
		{
			string sendMaxCountPerDay = Data.SettingData.GetSettingValue("GiftSendMaxCountPerDay");

			if (User.Instance.GiftSendCountOnToday >= int.Parse(sendMaxCountPerDay))
			{
				CommonUI.Show(L.Get("Title.GiftSend.Max"), L.Format("Text.GiftSend.Max", sendMaxCountPerDay));
				return;
			}

			Struct.GiftDataInfo data = giftInfo.GiftData;
			if (data.ObjectType == Types.ObjectType.Item)
			{
				vegetableIdNoRemain = string.Empty;

				if (User.Instance.CheckWillRemain(data.DataId, data.Count, true, out vegetableIdNoRemain) == false)
				{
					// Reset so the first callback shows the confirmation dialog rather than
					// sending at once.
					isShownLastVegetableMsg = false;
					CommonHelper.ShowLastUse(vegetableIdNoRemain, new EventDelegate(SendGiftOnLastUse));
					return;
				}
			}

			StartCoroutine(SendGift());
		}

		/// <summary>
		/// Called back twice by the last-use dialogs: the first call opens the confirmation dialog
		/// with itself as callback, and only the second call starts the send.
		/// </summary>
		void SendGiftOnLastUse()
		{
			if (isShownLastVegetableMsg == false)
			{
				isShownLastVegetableMsg = true;
				CommonHelper.ShowLastUseConfirmed(vegetableIdNoRemain, new EventDelegate(SendGiftOnLastUse));
				return;
			}

			StartCoroutine(SendGift());
		}

		/// <summary>
		/// Sends the pending gift to the visited farm's user; the message falls back to the default
		/// text when the input is empty.
		/// </summary>
		private IEnumerator SendGift()
		{
			if(giftInfo == null || giftInfo.GiftData == null)
				yield break;

			UIManager.Instance.ShowIndicator();

			giftInfo.CreatedAt = Util.Timer.GetTimestamp();
			giftInfo.Message = string.IsNullOrEmpty(InputChat.value) ? L.Get("Msg.GiftSendDefault") : InputChat.value ;

			yield return new Action.ActionHelper<Response.ResponseGiftSend>(
				new GameAction.GiftBox.GiftBoxSendAction(
					User.Instance.Context, 
				    giftInfo,
					User.Instance.CurrentFarmUser.UserId){
					GameObject = this.gameObject
				}, false, false).StartCoroutine((response)=>{

					UIManager.Instance.HideIndicator();

					//////////////////////////
					// ローカルデータを更新
					//////////////////////////
					Struct.GiftDataInfo data = giftInfo.GiftData;

					// Only decorations are deducted locally here.
					switch(data.ObjectType)
					{
					case Types.ObjectType.Facility:
						User.Instance.SpendDeco(data.DataId, data.Count);
						break;
					}

					Analytics.Logger.Social.GiftSend(User.Instance.VisitingUserId, data.DataId);

					// 送ったギフト数
					User.Instance.GiftSendCountOnToday = response.GiftSendCountOnToday;

					// ギフト送信したメッセージ
					var ui = UIManager.Instance.Open<AlertUI>();
					if (ui != null)
					{
						ui.Show(L.Get("Alert.SendGiftSuccess"));
					}

					this.Close();

					return true;
				}, (response)=>{

					UIManager.Instance.HideIndicator();

					// The server-side cap gets the same dialog as the local check and returns
					// true; every other failure returns false.
					if (response.Result == Types.ResultType.ExceedCountLimit)
					{
						string sendMaxCountPerDay = Data.SettingData.GetSettingValue("GiftSendMaxCountPerDay");
						CommonUI.Show(L.Get("Title.GiftSend.Max"), L.Format("Text.GiftSend.Max", sendMaxCountPerDay));
						return true;
					}

					return false;
				}, false);		
		}

		public void OnChangeValueRelease()
		{
			isChangingValue = false;
		}

		public void OnChangeValuePress(GameObject btnObj)
		{
			if (isChangingValue == false)
			{
				StartCoroutine(ChangeValueRoutine(btnObj));
			}
		}

		/// <summary>
		/// Repeats ChangeValue while the button is held and still enabled, halving the wait each
		/// step: about 0.5s, 0.25s, 0.125s and so on, with the wait never below minInterval.
		/// </summary>
		IEnumerator ChangeValueRoutine(GameObject btnObj)
		{
			isChangingValue = true;

			if (giftInfo == null || giftInfo.GiftData == null)
			{
				isChangingValue = false;
				yield break;
			}

			int ownedCount = 0;
			if (giftInfo.GiftData.ObjectType == Types.ObjectType.Facility)
			{
				ownedCount = decoCountDatas[giftInfo.GiftData.DataId];
			}
			else
			{
				ownedCount = User.Instance.GetItemCount(giftInfo.GiftData.DataId);
			}

			// Quantity is capped at 10 or the owned count, whichever is smaller; owning 3 makes 3
			// the maximum.
			int maxCount = Mathf.Min(10, ownedCount);
			UIButton btn = btnObj.GetComponent<UIButton>();

			float minInterval = 0.0001f;
			float interval = 0.5f;

			// The loop ends when the button is released or ChangeValue disables the button at a
			// limit.
			while (isChangingValue && btn.isEnabled)
			{
				ChangeValue(btnObj, maxCount);

				float waitTime = Mathf.Max(interval, minInterval);
				float time = 0;
				while (isChangingValue && time <= waitTime)
				{
					time += Time.deltaTime;
					yield return null;
				}

				if (interval > minInterval)
				{
					interval /= 2.0f;
				}
			}

			isChangingValue = false;
		}

		private void ChangeValue(GameObject btnObj, int maxCount)
		{
			// Direction comes from the button object's name: a name containing "Minus" subtracts
			// one, anything else adds one.
			int value = (btnObj.name.Contains("Minus") ? -1 : 1);
			giftInfo.GiftData.Count += value;

			this.LabelCountSelected.text = string.Format("x{0}", giftInfo.GiftData.Count);

			// Keeps the quantity within 1..maxCount by disabling the button that would cross a
			// limit, which also stops the repeat loop.
			this.BtnPlus.isEnabled = (giftInfo.GiftData.Count < maxCount);
			this.BtnMinus.isEnabled = (giftInfo.GiftData.Count > 1);
		}

		public void OnTextInit()
		{
			InputChat.value = L.Get("Msg.GiftSendDefault");
			InputLabel.text = L.Get("Msg.GiftSendDefault");
			OnChatChange();
			SendCountTextUpdate();
		}

		/// <summary>
		/// Strips newlines and emoji on every change and shows length over the limit, e.g. "abc"
		/// shows "3/50".
		/// </summary>
		public void OnChatChange()
		{
			InputChat.value = InputChat.value.Replace ("\n", string.Empty);
			InputChat.value = StringHelper.RemoveEmoji (InputChat.value);
			LabelChatLength.text = string.Format("{0}/{1}", InputChat.value.Length, chatMaxLength);
		}

		/// <summary>
		/// Restores the default message when the input was left empty; non-empty text is kept.
		/// </summary>
		public void OnText()
		{
			if (InputChat.value.Length > 0)
			{
				return;
			}
			InputChat.value = L.Get("Msg.GiftSendDefault");
			InputLabel.text = L.Get("Msg.GiftSendDefault");
			OnChatChange();
		}

		public void SendCountTextUpdate()
		{
			if (this.LabelSendCount == null)
			{
				return;
			}

			string sendMaxCountPerDay = Data.SettingData.GetSettingValue("GiftSendMaxCountPerDay");

			// The localized format receives today's sent count and the daily maximum as a string.
			this.LabelSendCount.text = string.Format(L.Get("GiftSend.MaxCount"), User.Instance.GiftSendCountOnToday, sendMaxCountPerDay);
		}
	}
}
