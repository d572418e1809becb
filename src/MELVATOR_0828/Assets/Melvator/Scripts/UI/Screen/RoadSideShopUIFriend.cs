/*
 * Runs the shop screen when another player's, an NPC's or a fake user's roadside shop is open. It
 * loads the slot data, shows it through RoadSideShopUI and performs purchases. The daily per-owner
 * purchase limit is tracked locally in remainBuyCount: a unit is taken when a purchase starts and
 * given back on each abandoned or failed attempt. The stored count in
 * User.Instance.RoadsideShopCountPerDay only goes up on success. Each purchase path ends by
 * clearing the slot's busy flag in the UI. When GameMoney falls short, the chosen slot is
 * remembered so the money-purchase callback can resume the same buy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

using Melvator.Farm;

using Melvator.Action;
using Melvator.Util;
using Melvator.Data;
using Melvator.Sound;
using Melvator.UI.Medium; // BuyGameMoneyUI
using Melvator.Response; // ResponseUserShopList
using Melvator.GameAction.UserShop;
using Melvator.Types; // ResultType
using Melvator.Model;

namespace Melvator.UI.Screen
{
    public class RoadSideShopUIFriend : RoadsideShopUIHelper
    {
        /// <summary>
        /// Remembered in OnSelectSlot so BuyWithCash, called later by the money screen, buys the
        /// same slot with the same data.
        /// </summary>
        private GameObject slotObj;
        private UserShopModel selectedData;
        private int slotIdx = -1;
        /// <summary>
        /// Daily purchase limit read from settings, with 3 as the fallback. remainBuyCount is what
        /// is left of it for the current shop owner.
        /// </summary>
        private int roadsideShopMaxCountPerDay = 0;
        private int remainBuyCount = 0;
        private string visitingUserId = string.Empty;

        public RoadSideShopUIFriend() { }
        /// <summary>
        /// Example: a limit of 3 and a stored count of 1 for this owner leaves remainBuyCount at 2.
        /// The optional data seeds userShopData under its own SlotIndex, and the fake-user branch
        /// of Load displays it.
        /// </summary>
        public RoadSideShopUIFriend(RoadSideShopUI ui, UserShopModel data = null)
        {
            this.ui = ui;
            this.user = User.Instance.VisitingUser;
            visitingUserId = user.UserId;
            if (userShopData == null)
                userShopData = new Dictionary<int, UserShopModel>();
            if (data != null)
            {
                userShopData.Add(data.SlotIndex, data);
            }

            roadsideShopMaxCountPerDay = SettingData.GetSettingValueAsInteger("RoadsideShopMaxCountPerDay", 3);
            remainBuyCount = roadsideShopMaxCountPerDay;
            if (User.Instance.RoadsideShopCountPerDay != null &&
                User.Instance.RoadsideShopCountPerDay.ContainsKey(user.UserId))
            {
                remainBuyCount -= User.Instance.RoadsideShopCountPerDay[user.UserId];
            }
            
        }

        /// <summary>
        /// After LoadData, userShopData is the same dictionary as User.Instance.VisitingUserShop,
        /// so clearing it here empties that one too.
        /// </summary>
        public override void Clear()
        {
            if (userShopData != null)
                userShopData.Clear();
            userShopData = null;
        }

        public override void SetTitle()
        {
            ui.LabelTitle.text = L.Format("Title.RoadsideShop", user.Info.Name);
        }

        /// <summary>
        /// Three data sources. NPC visits read the cached NpcRoadsideShop. Fake users show the data
        /// given to the constructor. Real users request the list from the server.
        /// </summary>
        public override void Load()
        {
            User user = User.Instance;
            if (user.IsVisitingNpc)
            {
                string uid = user.VisitingUserId;
                userShopData = new Dictionary<int, UserShopModel>();
                if (user.NpcRoadsideShop.ContainsKey(uid))
                {
                    int i = 0;
                    // NPC models are keyed by their position in the cached collection, not by
                    // their own SlotIndex.
                    foreach (UserShopModel model in user.NpcRoadsideShop[uid])
                    {
                        userShopData[i++] = model;
                    }
                }

                // With no cached NPC data, three empty slots are shown instead of an empty grid.
                if (userShopData.Count <= 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        userShopData[i] = new UserShopModel();
                        userShopData[i].MakeEmpty();
                    }
                }

                ShowData();
            }
            else if (user.IsFakeUser)
            {

                ui.ShowDataCommon(userShopData);
                CoroutineManager.Instance.StartCoroutine(ui.ShowDataCoroutine());
            }
            else
            {
                UserShopListAction action = new UserShopListAction(User.Instance.Context, User.Instance.VisitingUserId);
                action.GameObject = ui.gameObject;
                var ActionHelper = new ActionHelper<ResponseUserShopList>(action);
                ActionHelper.StartCoroutine<ResponseUserShopList>((response) =>
                {
                    // If the screen was closed while the request was pending, the response is not
                    // applied.
                    if (ui.gameObject.activeSelf)
                    {
                        LoadData(response);
                        CheckIndicator();
                        ShowData();
                    }

                    return true;
                });
            }
        }

        /// <summary>
        /// Stores one model for each slot index from 0 to UserShopSlotCount-1, filling gaps with
        /// empty models, then lays UpdateShopSlot over its own index. Per-day counts are merged key
        /// by key, not replaced. The NPC shop cache is replaced only when the response carries one.
        /// </summary>
        public override void LoadData(ResponseUserShopList response)
        {
            User user = User.Instance;
            Dictionary<int, UserShopModel> responseData = response.UserShop;
            for (int i = 0; i < response.UserShopSlotCount; i++)
            {
                UserShopModel model = null;
                if (responseData != null && responseData.ContainsKey(i))
                {
                    model = responseData[i];
                }
                else
                {
                    model = new UserShopModel();
                    model.MakeEmpty();
                    model.SlotIndex = i;
                }

                if (!user.VisitingUserShop.ContainsKey(i))
                {
                    user.VisitingUserShop.Add(i, null);
                }

                user.VisitingUserShop[i] = model;
            }

            if (response.UpdateShopSlot != null)
            {
                user.VisitingUserShop[response.UpdateShopSlot.SlotIndex] = response.UpdateShopSlot;
            }

            // userShopData now shares its dictionary with VisitingUserShop, so later writes here
            // also change the user's state.
            userShopData = user.VisitingUserShop;
            if (response.RoadsideShopCountPerDay != null)
            {
                if (user.RoadsideShopCountPerDay == null)
                    user.RoadsideShopCountPerDay = new Dictionary<string, int>();

                foreach (var item in response.RoadsideShopCountPerDay)
                {
                    user.RoadsideShopCountPerDay[item.Key] = item.Value;
                }
            }

            if (response.npcshop != null)
                user.NpcRoadsideShop = response.npcshop;
        }

        private void ShowData()
        {
            ui.ShowDataCommon(userShopData);
            if (ui.buyCountObject != null)
                ui.buyCountObject.SetActive(User.Instance.IsVisiting && !User.Instance.IsVisitingNpc);     //NPC 에게 방문 할 때는 숨김
            UpdateBuyCount();

            CoroutineManager.Instance.StartCoroutine(ui.ShowDataCoroutine());
        }

        /// <summary>
        /// The farm facility's indicator stays lit while at least one slot holds an unsold item.
        /// Reads keys 0 to Count-1, like ShowDataCommon.
        /// </summary>
        public void CheckIndicator()
        {
             bool hasData = false;
             for (int i = 0; i < userShopData.Count; i++)
             {
                 if (!userShopData[i].IsEmpty && !userShopData[i].IsSold)
                 {
                     hasData = true;
                     break;
                 }
             }
             UIFacility uiFacility = Farm.Farm.Instance.RoadsideShop.GetComponent<UIFacility>();
             uiFacility.SetActiveIndicator(hasData);
        }

        /// <summary>
        /// Each rejection below clears the busy flag set by RoadSideShopUI.OnSelectSlot. A slot is
        /// rejected when it is missing, sold, empty, or locked above the player's level.
        /// </summary>
        public override void OnSelectSlot(int slotIdx)
        {
            if (!userShopData.ContainsKey(slotIdx) || ui.userShopSlot == null || slotIdx >= ui.userShopSlot.Count)
            {
                ui.SetSlotTouched(slotIdx, false);
                return;
            }

            GameObject obj = ui.userShopSlot[slotIdx].gameObject;
            UserShopModel data = userShopData[slotIdx];
            if (data.IsSold || data.IsEmpty)
            {
                ui.SetSlotTouched(slotIdx, false);
                return;
            }

            ItemData item = ConstData.Instance.Item[data.ItemID];
            if ((int)User.Instance.Info.Level < item.UnlockLevel)
            {
                ui.SetSlotTouched(slotIdx, false);
                return;
            }


            // NPC shops skip the daily limit. For other owners, one unit is reserved here and
            // handed back on each later exit that abandons the purchase.
            if (!User.Instance.IsVisitingNpc)
            {
                if (remainBuyCount <= 0)
                {
                    FloatingMessage.Create(L.Format("RoadsideShop.Buy.Max", roadsideShopMaxCountPerDay));
                    ui.SetSlotTouched(slotIdx, false);
                    return;
                }
                else
                {
                    remainBuyCount--;
                }
            }

            string entity = string.Empty;
            // If the bought quantity would not fit in storage, the storage expansion prompt opens
            // for the entity that is full.
            if (!User.Instance.CheckEarnItem(data.ItemID, (int)data.Quantity, out entity, false))
            {
                CommonHelper.ShowStorageExpansion(entity);

                remainBuyCount++;
                ui.SetSlotTouched(slotIdx, false);
                return;
            }

            slotObj = obj;
            selectedData = data;
            this.slotIdx = slotIdx;

            // Example: a price of 500 with 320 on hand gives lackMoney 180, which the money screen
            // offers to cover. The slot is released and the unit handed back right away;
            // BuyWithCash takes both again when the money screen reports success.
            if (!User.Instance.CheckCurrency("10100000", (int)data.Price))
            {
                int lackMoney = (int)data.Price - (int)User.Instance.Info.GameMoney;
                Dictionary<string, int> reward = new Dictionary<string, int>();
                reward.Add("10100000", lackMoney);

                BuyGameMoneyUI moneyUI = UIManager.Instance.Open<BuyGameMoneyUI>();
                if (moneyUI != null)
                {
                    moneyUI.SetSuccessCallback(BuyWithCash, lackMoney);
                    moneyUI.SetNoAction();
                    moneyUI.Show(reward, "RoadsideShop.Buy");
                }

                remainBuyCount++;
                ui.SetSlotTouched(slotIdx, false);
                return;
            }
            else
            {
                Buy(data, slotIdx);
            }
        }

        private void Buy(UserShopModel selectedData, int slotIdx)
        {
            CoroutineManager.Instance.StartCoroutine(BuyAsync(ui, slotObj, slotIdx, selectedData));
        }
        /// <summary>
        /// Re-locks the remembered slot and reserves a unit again. It then buys with the remembered
        /// object and data, passing lackMoney to the request.
        /// </summary>
        private void BuyWithCash(int lackMoney)
        {
            ui.SetSlotTouched(slotIdx, true);
            remainBuyCount--;
            CoroutineManager.Instance.StartCoroutine(BuyAsync(ui, slotObj, slotIdx, selectedData, lackMoney));
        }
        /// <summary>
        /// Shows the slot's spinner while the request is pending. On success, an NPC response
        /// replaces the NPC shop cache; otherwise the visited owner's daily count goes up by one
        /// and the counter label is refreshed.
        /// </summary>
        private IEnumerator BuyAsync(RoadSideShopUI ui, GameObject target, int slotIdx, UserShopModel selectedData, int lackMoney = 0)
        {

            ui.SetSlotLoading(slotIdx, true);
            var loader = new ActionHelper<ResponseUserShopList>(
                new UserShopBuyAction(User.Instance.Context, user.UserId, slotIdx, selectedData, lackMoney) { GameObject = target }, false);
            yield return loader.StartCoroutine<ResponseUserShopList>(
                (response) =>
                {
                    if (response.npcshop != null)
                    {
                        User.Instance.NpcRoadsideShop = response.npcshop;
                    }
                    else
                    {
                        if (User.Instance.RoadsideShopCountPerDay == null)
                            User.Instance.RoadsideShopCountPerDay = new Dictionary<string, int>();
                        if (!User.Instance.RoadsideShopCountPerDay.ContainsKey(visitingUserId))
                            User.Instance.RoadsideShopCountPerDay.Add(visitingUserId, 0);
                        User.Instance.RoadsideShopCountPerDay[visitingUserId]++;

                        UpdateBuyCount();
                    }

                    ui.SetSlotLoading(slotIdx, false);
                    // Marks the slot as bought by this player. ui.UpdateSlot passes the model back
                    // through UpdateData and redraws it.
                    userShopData[slotIdx].BuyerUserId = (ObscuredString)User.Instance.UserId;
                    ui.UpdateSlot(slotIdx, userShopData[slotIdx]);
                    CheckIndicator();
                    ui.SetSlotTouched(slotIdx, false);

                    SoundManager.Instance.PlaySound("spend_currency.ogg", SoundType.E_EFFECT_TYPE);

                    ItemData data = null;
                    if (ConstData.Instance.Item.TryGetValue(selectedData.ItemID, out data))
                    {
                        // Buying a storage or land expansion material also triggers the farm's app
                        // review dialog attempt.
                        if (data.Type == ItemType.StorageExpansionMaterial ||
                            data.Type == ItemType.LandExpansionMaterial)
                        {
                            Farm.Farm.Instance.TryToShowAppReviewDialogForKakao();
                        }
                    }
                    return true;
                },
                (response) =>
                {
                    // Failure path: the reserved unit is handed back and the slot released before
                    // the result is examined. Recognized results show a message and return true.
                    // Any other result returns false, leaving it unhandled here.
                    remainBuyCount++;

                    ui.SetSlotLoading(slotIdx, false);
                    ui.SetSlotTouched(slotIdx, false);

                    if (response.Result == ResultType.NotEnoughGameMoney || response.Result == ResultType.FullStorage)
                    {
                        string message = string.Format("ResultType.{0}", response.Result.ToString());
                        FloatingMessage.Create(L.Get(message));
                        return true;
                    }
                    else if (response.Result == ResultType.AlreadyCompleted)
                    {
                        // AlreadyCompleted marks the slot as bought and NotExistsData empties it,
                        // so the slot matches the server before the sold message is shown.
                        userShopData[slotIdx].BuyerUserId = (ObscuredString)User.Instance.UserId;
                        ui.UpdateSlot(slotIdx, userShopData[slotIdx]);
                        FloatingMessage.Create(L.Get("Msg.AlreadySold"), target);
                        return true;
                    }
                    else if (response.Result == ResultType.NotExistsData)
                    {
                        userShopData[slotIdx].MakeEmpty();
                        ui.UpdateSlot(slotIdx, userShopData[slotIdx]);
                        FloatingMessage.Create(L.Get("Msg.AlreadySold"), target);
                        return true;
                    }
                    else if(response.Result == ResultType.ExceedCountLimit)
                    {
                        FloatingMessage.Create(L.Format("RoadsideShop.Buy.Max", roadsideShopMaxCountPerDay));
                        return true;
                    }
                    return false;
                }, false);
        }

        /// <summary>
        /// Shows how many purchases were made from this owner today against the limit, for example
        /// "1/3". The count is 0 when no entry exists yet.
        /// </summary>
        private void UpdateBuyCount()
        {
            if (ui.buyCountObject == null)
                return;

            int count = 0;
            if (User.Instance.RoadsideShopCountPerDay != null &&
                User.Instance.RoadsideShopCountPerDay.ContainsKey(user.UserId))
            {
                count = User.Instance.RoadsideShopCountPerDay[user.UserId];
            }

            ui.buyCount.text = string.Format("{0}/{1}", count, roadsideShopMaxCountPerDay);
        }

        /// <summary>
        /// Does nothing for an index missing from VisitingUserShop; otherwise it replaces the model
        /// in userShopData.
        /// </summary>
        public override void UpdateData(int slotIdx, UserShopModel data)
        {
            if (!User.Instance.VisitingUserShop.ContainsKey(slotIdx))
                return;
            userShopData[slotIdx] = data;
        }
    }
}
