/*
 * Shows the player's gift box as a scrolling list and lets them accept one gift or all of them
 * through server actions. Start copies User.Instance.GiftBoxList once, sorts it, and splits the
 * ids into all, user and service lists. selectedList points at whichever list the active tab
 * chose, and InitSlot indexes into it for each visible row. Accepting checks warehouse capacity
 * locally first, then the server action's success callback merges returned gift entries into
 * User.Instance.GiftBoxList and refreshes the list, the counter and the Get All buttons. The id
 * lists are never rebuilt, so accepted gifts stay in place and are drawn as received.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

using LanneRo.Convert;

using Melvator.Action;
using Melvator.Action.Facility;
using Melvator.Action.Quest;
using Melvator.Action.Sky;
using Melvator.AnimationEvent;
using Melvator.AnimationEvent.Explore;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Farm.Expedition;
using Melvator.GameAction;
using Melvator.GameAction.Diary;
using Melvator.GameAction.Facility;
using Melvator.GameAction.GiftBox;
using Melvator.GameAction.LevelStore;
using Melvator.GameAction.Plant;
using Melvator.GameAction.PostBox;
using Melvator.GameAction.Quest;
using Melvator.GameAction.RandomBox;
using Melvator.GameAction.Sky;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.MessageBox;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.Job;
using Melvator.Struct;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI.Slot;

namespace Melvator.UI.Large
{
public class GiftBoxUI : UIBase
{
	public UILabel labelCount;
    public GameObject BtnGetAll;
    public GameObject BtnGetAllDisabled;
    public List<GameObject> tabs;
    public ScrollList scrollList;

    public GameObject Container;
    public UILabel LabelNoGift;

    /// <summary>
    /// Unreceived gifts across the whole box, excluding random boxes; GetAllAsync subtracts the
    /// fresh count from this one to report how many gifts were just received.
    /// </summary>
    int notReceivedGifts = 0;

    List<long> selectedList;	// SelectedTabList referal index
    /// <summary>
    /// Built once in Start from the sorted snapshot; any gift whose GiftType is not User, Npc
    /// included, goes into serviceGifts.
    /// </summary>
    List<long> allGifts;
    List<long> userGifts;
    List<long> serviceGifts;



    public void OnClose()
    {
        UIManager.Instance.Close(this);
    }

    // Use this for initialization
    void Start()
    {
        // Starts with zero rows; UpdateList later sets the real count, and InitSlot fills each
        // row.
        scrollList.Init(0, InitSlot);
        EnableAllButton(false);

        var list = User.Instance.GiftBoxList.ToList();

        // Unreceived gifts sort before received ones; among unreceived, random boxes come first;
        // inside each group the newer CreatedAt comes first. Example: unreceived gifts created at
        // 100 and 200 order as 200, then 100.
        list.Sort((x, y) =>
            {
                if(x.Key == y.Key)
                    return 0;

                if((x.Value.IsReceived && y.Value.IsReceived)
                || (!x.Value.IsReceived && !y.Value.IsReceived))
                {
                    if(!x.Value.IsReceived && !y.Value.IsReceived)
                    {
                        var xMainType = x.Value.GiftData.DataId.GetMainType();
                        var yMainType = y.Value.GiftData.DataId.GetMainType();

                        if(xMainType == MainType.RandomBox && yMainType != MainType.RandomBox)
                            return -1;

                        if(xMainType != MainType.RandomBox && yMainType == MainType.RandomBox)
                            return 1;
                    }

                    if(x.Value.CreatedAt <= y.Value.CreatedAt)
                        return 1;
                    else
                        return -1;
                }

                if(x.Value.IsReceived && !y.Value.IsReceived)
                    return 1;

                return -1;
            });

        allGifts = new List<long>();
        foreach(var pair in list)
            allGifts.Add(pair.Key);

        // Must follow the sort so the button state matches the box before any tab is shown.
        notReceivedGifts = GetNotReceivedGifts();
        EnableAllButton(notReceivedGifts > 0);

        userGifts = new List<long>();
        serviceGifts = new List<long>();
        foreach(var key in allGifts)
        {
            var giftType = User.Instance.GiftBoxList[key].GiftType;
            if(giftType == Struct.GiftType.User)
                userGifts.Add(key);
            else
                serviceGifts.Add(key);
        }
            

        // The All tab is the initial selection, matching the first entry of the tab order in
        // OnClickTab.
        selectedList = allGifts;
        UpdateList();
    }

    void UpdateList()
    {	

        // Row count is pushed before the empty check, so an empty tab also clears any rows left
        // from the previous tab.
        if(selectedList != null)
            scrollList.UpdateData(selectedList.Count, false);

        if(selectedList == null || selectedList.Count == 0)
        {
            Container.SetActive(false);
            LabelNoGift.gameObject.SetActive(true);
            return;
        }
        else
        {
            Container.SetActive(true);
            LabelNoGift.gameObject.SetActive(false);
        }

        
		// Unlike GetNotReceivedGifts, this count includes random boxes and covers only the
		// selected tab.
		Int32 notReceivedGiftBoxCount = 0;
        foreach(var key in selectedList)
        {
            if(User.Instance.GiftBoxList[key].IsReceived == false)
                notReceivedGiftBoxCount += 1;
        }
        labelCount.text = L.Format("GiftBoxCount", notReceivedGiftBoxCount);
    }

    public void OnClickTab(GameObject go)
    {
        UIToggle toggle = go.GetComponent<UIToggle>();
        // Toggles call this both when switching on and off; only the newly selected tab is
        // handled.
        if(!toggle.value)
            return;

        // The position of a tab object in tabs picks the list: 0 all, 1 user, 2 service.
        List<long>[] listTab = { allGifts, userGifts, serviceGifts};      // The Tab Order
        int index = tabs.IndexOf(go);
        
        if(index < 0)
            return;

        selectedList = listTab[index];
        UpdateList();
    }

    public void OnClickGetAll()
    {
        StartCoroutine(GetAllAsync());
    }

    /// <summary>
    /// The indicator is shown before the capacity check, so that failure path has to hide it again.
    /// </summary>
    IEnumerator GetAllAsync()
    {
        UIManager.Instance.ShowIndicator();

        var user = User.Instance;

        // Check Capacity
        var itemIds = new List<string>();
        var counts = new List<int>();
        foreach(var giftbox in user.GiftBoxList.Values)
        {
            if(giftbox.IsReceived)
                continue;

            var giftData = giftbox.GiftData;
            ItemData itemData;
            // Items whose ConstData type is Product skip the capacity check, as do non-Item gifts.
            var isSpecialItem = !string.IsNullOrEmpty(giftData.DataId) && ConstData.Instance.Item.TryGetValue(giftData.DataId, out itemData) && itemData.Type == ItemType.Product;
            if(!isSpecialItem && giftData.ObjectType == ObjectType.Item)
            {
                itemIds.Add(giftData.DataId);
                counts.Add(giftData.Count);
            }
        }

        var capacityFullWarehouseId = string.Empty;
        // All pending item gifts are checked together; capacityFullWarehouseId names the warehouse
        // that would overflow.
        if(!user.CheckEarnItemList(itemIds, counts, out capacityFullWarehouseId))
        {
            CommonHelper.ShowStorageExpansion(capacityFullWarehouseId);
            UIManager.Instance.HideIndicator();
            yield break;
        }


        var helper = new ActionHelper<ResponseGiftBoxList>(new GiftBoxAcceptAllAction(User.Instance.Context) { GameObject = this.gameObject }, useWaitCursor: false, useAlert: false);

        yield return helper.StartCoroutine(
            (ResponseGiftBoxList response) =>
            {
                // override local data
                if(user.GiftBoxList != null)
                {
                    // Runs before the response entries are merged, so it walks the local received
                    // state from before the accept; only Facility, Item, Currency and Cash gifts
                    // are credited here.
                    foreach(var giftbox in user.GiftBoxList.Values)
                    {
                        if(giftbox.IsReceived)
                            continue;

                        var giftData = giftbox.GiftData;
                        switch(giftData.ObjectType)
                        {
                            case ObjectType.Facility:
                                user.EarnDeco(giftData.DataId, giftData.Count);
                                break;

                            case ObjectType.Item:
                                user.EventEarnItem(this.gameObject, giftData.DataId, giftData.Count);
                                break;

                            case ObjectType.Currency:
                            case ObjectType.Cash:
                                {
                                    // Cash gifts are credited under the fixed id "10200000"
                                    // instead of their own DataId.
                                    var currencyType = giftData.ObjectType == ObjectType.Cash ? "10200000" : giftData.DataId;
                                    user.EventEarnCurrency(this.gameObject, currencyType, giftData.Count);
                                }
                                break;
                        }
                    }
                }

                // Returned entries overwrite local ones by gift id, so the refreshed list draws
                // them with the server's state.
                if(response.UpdateGiftBox != null)
                {
                    if(user.GiftBoxList == null)
                        user.GiftBoxList = new Dictionary<long, GiftInfo>();

                    foreach(var pair in response.UpdateGiftBox)
                        user.GiftBoxList[pair.Key] = pair.Value;
                }


                UIManager.Instance.HideIndicator();

                // With no selection the callback stops after hiding the indicator, skipping the
                // happy-seconds update, the list refresh and the result alert.
                if(selectedList == null)
                    return true;

                if(response.AddHappySecondCount > 0)
                {
                    User.Instance.HappySecondsRemainCountOnToday += response.AddHappySecondCount;
                    User.Instance.HappySecondsAddCountOnToday += response.AddHappySecondCount;
                }

                UpdateList();

                // Example: 5 unreceived before and 1 after shows 4 received, and the button stays
                // enabled.
                var current = GetNotReceivedGifts();
                AlertUI ui = UIManager.Instance.Open<AlertUI>();
                ui.Show(L.Format("ReceiveGifts", notReceivedGifts - current));
                notReceivedGifts = current;
                EnableAllButton(notReceivedGifts > 0);

				return true;
            },
            (ResponseGiftBoxList response) =>
            {
                UIManager.Instance.HideIndicator();
                // Only the NotEnoughItem result gets a "NoGifts" alert here and returns true;
                // every other failure returns false.
                if(helper.Response.Result == ResultType.NotEnoughItem)
                {
                    AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
                    if(alertUI != null)
                        alertUI.Show(L.Get("NoGifts"));
                    return true;
                }
                return false;
            }
        );
    }

    /// <summary>
    /// Random boxes are left out, so a box holding only unopened random boxes disables Get All.
    /// </summary>
    public int GetNotReceivedGifts()
    {
        Int32 notReceivedGiftBoxCount = 0;
        foreach(var value in User.Instance.GiftBoxList)
        {
            if(value.Value.IsReceived == true)
			{
				continue;
			}
			else if(value.Value.GiftData.DataId.GetMainType() == MainType.RandomBox)
			{
				continue;
			}
			else
			{
				notReceivedGiftBoxCount += 1;
			}
        }
        return notReceivedGiftBoxCount;
    }

    public void OnClickGet(GameObject go)
    {
        GiftBoxSlot slot = go.GetComponent<GiftBoxSlot>();

        // slot.Index is the row's position in selectedList, the same index InitSlot received.
        long giftId = selectedList[slot.Index];
        var info = User.Instance.GiftBoxList[giftId];
        if(info.IsReceived == true)
            return;

        StartCoroutine(GetAsync(giftId, info));
    }

    /// <summary>
    /// Re-checks that the gift still exists and is unreceived, since GiftBoxList may have changed
    /// after the click.
    /// </summary>
    IEnumerator GetAsync(long giftId, GiftInfo info)
    {
        var user = User.Instance;
        if(!user.GiftBoxList.ContainsKey(giftId))
        {
            AlertUI ui = UIManager.Instance.Open<AlertUI>();
            if(ui != null)
                ui.Show(L.Get("NoGifts"));
            yield break;
        }

        var gift = user.GiftBoxList[giftId];
        if(gift.IsReceived)
        {
            AlertUI ui = UIManager.Instance.Open<AlertUI>();
            if(ui != null)
                ui.Show(L.Get("NoGifts"));
            yield break;
        }

        // Check Capacity
        var giftData = gift.GiftData;
        ItemData itemData;
        var isSpecialItem = !string.IsNullOrEmpty(giftData.DataId) && ConstData.Instance.Item.TryGetValue(giftData.DataId, out itemData) && itemData.Type == ItemType.Product;
        // Only Item gifts whose ConstData type is not Product are checked for warehouse space; no
        // indicator is shown yet, so none is hidden on that path.
        if(giftData.ObjectType == ObjectType.Item)
        {
            var capacityFullWarehouseId = string.Empty;
            if(!isSpecialItem && !user.CheckEarnItem(giftData.DataId, giftData.Count, out capacityFullWarehouseId, true))
            {
                CommonHelper.ShowStorageExpansion(capacityFullWarehouseId);
                yield break;
            }
        }


        UIManager.Instance.ShowIndicator();

        var helper = new ActionHelper<ResponseGiftBoxList>(new GiftBoxAcceptAction(User.Instance.Context, giftId) { GameObject = this.gameObject }, useWaitCursor: false, useAlert: false);

        // Packet
        yield return helper.StartCoroutine(
            (ResponseGiftBoxList response) =>
            {
				DataInfo dataInfo = null;
				bool isRandomBoxGift = false;
				// If several entries come back, dataInfo and isRandomBoxGift reflect the last one,
				// and that is the single reward shown.
				if (response.UpdateGiftBox != null) 
				{
					if(user.GiftBoxList == null)
						user.GiftBoxList = new Dictionary<long, GiftInfo>();

					foreach(var pair in response.UpdateGiftBox)
					{
						user.GiftBoxList[pair.Key] = pair.Value;

                        var data = pair.Value.GiftData;
						// A random box gift shows its rolled contents from RandomBoxData when the
						// response has an entry for that gift id; otherwise the gift's own data is
						// shown.
						isRandomBoxGift = data.DataId.GetMainType() == MainType.RandomBox && response.RandomBoxData != null && response.RandomBoxData.ContainsKey(pair.Key);
						if (isRandomBoxGift)
                    	{
                    		dataInfo = response.RandomBoxData[pair.Key];
                    	}
                    	else
                    	{
                    		dataInfo = data;
                    	}
						// Only Facility rewards are credited locally here.
						if(dataInfo.ObjectType == ObjectType.Facility)
						{
							Melvator.Farm.User.Instance.EarnDeco(dataInfo.DataId, dataInfo.Count);
						}
					}
				}

				var dataInfoList = new List<DataInfo>();
				dataInfoList.Add(dataInfo);

				// Random boxes use their own title and text keys and add the pollen effect.
				var title = isRandomBoxGift ? "Reward.Title.RandomBox" : "Reward.Title.Gift";
				var text = isRandomBoxGift ? "Reward.Text.RandomBox" : "GiftReceive";

				var ui = UIManager.Instance.Open<RewardReceiveUI>();
				if (ui != null)
				{
					ui.Show(dataInfoList, title, text);
					if(isRandomBoxGift)
					{
						ui.ShowPollenEffect();
					}
				}
	            UIManager.Instance.HideIndicator();
	            
	            UpdateList();


                notReceivedGifts = GetNotReceivedGifts();
                EnableAllButton(notReceivedGifts > 0);

	            if(response.AddHappySecondCount > 0)
	            {
	                User.Instance.HappySecondsRemainCountOnToday += response.AddHappySecondCount;
	                User.Instance.HappySecondsAddCountOnToday += response.AddHappySecondCount;
	            }

				return true;
			},
            (ResponseGiftBoxList response) =>
            {
                UIManager.Instance.HideIndicator();

                // NotExistsData and AlreadyCompleted both show the "NoGifts" alert and return
                // true; other results return false.
                if(helper.Response.Result == ResultType.NotExistsData
                || helper.Response.Result == ResultType.AlreadyCompleted)
                {
                    AlertUI alertUI = UIManager.Instance.Open<AlertUI>();

					if (alertUI != null)
						alertUI.Show(L.Get("NoGifts"));

                    return true;
                }

                return false;
            }
        );
    }

    /// <summary>
    /// Builds "[sender] namexcount"; an Npc sender name is a localisation key, other senders are
    /// shown as stored. Facility gifts take their name from L.Facility, everything else from
    /// L.Item.
    /// </summary>
    string GetTitleText(ref GiftInfo gift)
    {
        var sb = new StringBuilder();
        if(!string.IsNullOrEmpty(gift.Name))
        {
            if(gift.GiftType == Struct.GiftType.Npc)
            {
                sb.AppendFormat("[{0}]", L.Get(gift.Name));
            }
            else{
                sb.AppendFormat("[{0}]", gift.Name);
            }
        }

        if(gift == null || gift.GiftData == null)
            return sb.ToString();

        var name = gift.GiftData.ObjectType == ObjectType.Facility ? L.Facility(gift.GiftData.DataId) : L.Item(gift.GiftData.DataId);
        sb.AppendFormat(" {0}x{1}", name, gift.GiftData.Count);
        return sb.ToString();
    }

    /// <summary>
    /// Called by scrollList for each visible row; index is a position in selectedList, not a gift
    /// id.
    /// </summary>
    void InitSlot(ScrollListItem item, int index)
    {
        GiftBoxSlot slot = item as GiftBoxSlot;
        long giftId = selectedList[index];


        GiftInfo info = User.Instance.GiftBoxList[giftId];

        var data = info.GiftData;
        // Facility gifts use the deco icon at scale 0.9; other gifts use the item icon, with Cash
        // shown under "10200000" and Exp under "clover".
        if(data.ObjectType == ObjectType.Facility)
        {
            UIHelper.SetDecoIcon(slot.Icon, data.DataId, 0.9f, false);
        }
        else
        {
            var itemID = data.DataId;
            if(data.ObjectType == ObjectType.Cash)
            {
                itemID = "10200000";
            }
            if(data.ObjectType == ObjectType.Exp)
            {
                itemID = "clover";
            }
            if(itemID == null){
                Debug.LogErrorFormat("data.DataId == null {0} {1}", data.ToJSON(), index);
            }
            else
            {
                // Scale is 1 unless a rule below matches; Item gifts are checked first, so item
                // type wins over the id and subtype checks.
                var iconScale = 1f;
                if(data.ObjectType == ObjectType.Item)
                    iconScale = 0.8f;
                else if(itemID.Equals("10700000"))
                    iconScale = 0.66f;
                else if(itemID.GetSubType() == SubType.RandomBox_WhiteDay)
                    iconScale = 0.56f;
                else if(itemID.GetSubType() == SubType.RandomBox_Green)
                    iconScale = 0.65f;
                else if(itemID.GetSubType() == SubType.RandomBox_Halloween)
                    iconScale = 0.8f;

                UIHelper.SetItemIcon(slot.Icon, itemID, iconScale);
            }

        }

        slot.LabelName.text = GetTitleText(ref info);
        if(info.GiftType == Struct.GiftType.Npc)
        {
            slot.LabelDesc.text = L.Get(info.Message);
        }
        else
        {
             slot.LabelDesc.text = info.Message;

        }
        if(info == null || data == null)
        {
            slot.LabelGet.text = L.Get("Btn.Ok");
        }
        else if(data.DataId.GetMainType() == MainType.RandomBox)
        {
            slot.LabelGet.text = L.Get("Btn.Open");
        }
        else
        {
            slot.LabelGet.text = L.Get("Btn.Get");
        }

        slot.LabelReceived.text = L.Get("Received");
        
        long now = Timer.GetTimestamp();
        // Age in seconds, clamped to zero when CreatedAt is ahead of the local clock. Example:
        // created at 1000, now 1090 gives 90.
        int timeSpanSec = (int)(now - info.CreatedAt);
        if(timeSpanSec < 0) timeSpanSec = 0;

        slot.LabelTime.text = string.Format("{0} {1}", Timer.ToString((long)timeSpanSec), L.Get("Ago"));

        slot.IsReceived = info.IsReceived;
        // The separator is hidden on the last row; with 5 rows only index 4 has none.
        slot.Dotted.gameObject.SetActive(index != selectedList.Count - 1);

		
		slot.Init(info);
    }

    static System.Comparison<KeyValuePair<long, GiftInfo>> bcp;

    /// <summary>
    /// Shows exactly one of the active and disabled Get All buttons.
    /// </summary>
    void EnableAllButton(bool value)
    {
        BtnGetAll.SetActive(value);
		BtnGetAllDisabled.SetActive(!value);
    }

	
}
}
