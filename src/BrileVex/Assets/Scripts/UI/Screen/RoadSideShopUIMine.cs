/*
 * Drives the roadside shop screen for the player's own shop. Load asks the server for the shop
 * list, and LoadData merges the reply into User.Instance.UserShop and points userShopData at that
 * same dictionary. ShowData then builds the slot grid plus any add-slot buttons. A slot tap goes
 * through OnSelectSlot, which gathers sold goods, opens the item picker for an empty slot, or
 * opens the editor for a listed one. Buying a slot with gems goes through OnAddSlot, which can
 * require a confirming second tap and blocks repeat taps while the request runs. OnAddSlotResult
 * then rebuilds the end of the grid.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.UserShop;
using Melvator.Model;
using Melvator.Response;
using Melvator.Tutorial;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Screen
{
    public class RoadSideShopUIMine : RoadsideShopUIHelper
    {
        /// <summary>
        /// Set by the first affordable gem tap when double-tap confirmation is on, so the next tap
        /// actually spends. It is reset after the extend request finishes or when the player lacks
        /// gems.
        /// </summary>
        private bool isCashUsageAlerted;
        /// <summary>
        /// True from the moment an extend request is sent until OnAddSlotResult finishes or the
        /// request fails, so a second paid request cannot start meanwhile.
        /// </summary>
        private bool isAddSlotSelected;

        /// <summary>
        /// Add-slot button objects placed at the end of the grid, or null when that button is not
        /// shown. OnAddSlotResult destroys any non-null one before appending the new slot.
        /// </summary>
        private GameObject slotAddByFollowInGrid;
        private GameObject slotAddByKakaoInviteInGrid;
        private GameObject slotAddInGrid;

        public RoadSideShopUIMine()
        {
        }

        /// <summary>
        /// Binds the helper to its screen and the current user. The starting dictionary is replaced
        /// by User.Instance.UserShop once LoadData runs.
        /// </summary>
        public RoadSideShopUIMine(RoadSideShopUI ui)
        {
            this.ui = ui;
            this.user = User.Instance;
            if (this.userShopData == null)
            {
                this.userShopData = new Dictionary<int, UserShopModel>();
            }
            this.isCashUsageAlerted = false;
            this.isAddSlotSelected = false;

            this.slotAddByFollowInGrid = null;
            this.slotAddByKakaoInviteInGrid = null;
            this.slotAddInGrid = null;
        }

        /// <summary>
        /// After LoadData, userShopData is the same dictionary object as User.Instance.UserShop, so
        /// clearing it here also empties the user's cached shop, not just this helper's reference.
        /// </summary>
        public override void Clear()
        {
            if (this.userShopData != null)
            {
                this.userShopData.Clear();
            }
            this.userShopData = null;
        }

        public override void SetTitle()
        {
            // Uses the user captured by the constructor, so the title carries this player's own
            // name.
            this.ui.LabelTitle.text = L.Format("Title.RoadsideShop", user.Info.Name);
        }

        public override void Load()
        {
            var action = new UserShopListAction(User.Instance.Context, string.Empty)
            {
                GameObject = ui.gameObject
            };
            var loader = new ActionHelper<ResponseUserShopList>(action, false, false);
            
            // The reply is dropped if the screen was hidden while waiting. The order that follows
            // matters: CheckIndicator and ShowData both read the userShopData that LoadData fills.
            loader.StartCoroutine(response =>
            {
                if (!this.ui.gameObject.activeSelf)
                {
                    return true;
                }
                this.ui.buyingUserInfo = response.buyingUserInfo;
                LoadData(response);
                CheckIndicator();
                ShowData();
                Tutorial.Tutorial.Instance.CheckRoadsideShopTutorial();
                return true;
            }, null, false);
        }

        public override void LoadData(ResponseUserShopList response)
        {
            var user = User.Instance;

            // When the reply carries no usable slot count (zero or negative), the count is derived
            // locally from the user so the loop below still covers the owned slots.
            if (response.UserShopSlotCount <= 0)
            {
                response.UserShopSlotCount = Melvator.Util.Helper.TotalUserShopSlot(user);
            }

            if (user.UserShop == null)
            {
                user.UserShop = new Dictionary<int, UserShopModel>(response.UserShopSlotCount);
            }

            var shopData = response.UserShop;
            // Each index from 0 to count-1 gets an entry, and slots absent from the reply become
            // empty placeholders. For example, count 4 with server slots {0,2} keeps 0 and 2 from
            // the reply and makes 1 and 3 empty. Entries at indices past the count are not
            // touched.
            for (var slotIndex = 0; slotIndex < response.UserShopSlotCount; slotIndex++)
            {
                UserShopModel shop = null;
                if (shopData != null && shopData.ContainsKey(slotIndex))
                {
                    shop = shopData[slotIndex];
                }
                else
                {
                    shop = new UserShopModel();
                    shop.MakeEmpty();
                    shop.SlotIndex = slotIndex;
                }
                if (!user.UserShop.ContainsKey(slotIndex))
                {
                    user.UserShop.Add(slotIndex, null);
                }
                user.UserShop[slotIndex] = shop;
            }

            // A single updated slot in the reply overrides whatever the loop wrote at that index.
            if (response.UpdateShopSlot != null)
            {
                user.UserShop[response.UpdateShopSlot.SlotIndex] = response.UpdateShopSlot;
            }

            // Shares the dictionary rather than copying it, so later writes through either
            // reference are seen through both.
            this.userShopData = user.UserShop;

            // Daily counts are merged key by key; keys absent from the reply keep their previous
            // values.
            if (response.RoadsideShopCountPerDay != null)
            {
                if (user.RoadsideShopCountPerDay == null)
                {
                    user.RoadsideShopCountPerDay = new Dictionary<string, int>();
                }
                foreach (var dailyShop in response.RoadsideShopCountPerDay)
                {
                    user.RoadsideShopCountPerDay[dailyShop.Key] = dailyShop.Value;
                }
            }
            // The expansion counters only change when the reply carries a positive value, so a
            // zero from the server never resets local progress.
            if (response.UserShopExpand > 0)
            {
                user.UserShopExpand = response.UserShopExpand;
            }
            if (response.UserShopExpandByFollow > 0)
            {
                user.UserShopExpandByFollow = response.UserShopExpandByFollow;
            }
        }

        /// <summary>
        /// Builds the regular slots, then appends the follow-unlock and gem add-slot buttons, then
        /// starts the screen's display coroutine on CoroutineManager.
        /// </summary>
        private void ShowData()
        {
            ui.ShowDataCommon(userShopData);
            UpdateFollowSlotInfo();
            UpdateAddSlotInfo();
            CoroutineManager.Instance.StartCoroutine(ui.ShowDataCoroutine());
        }

        private void UpdateFollowSlotInfo()
        {
            // 다음에 팔로잉 친구로 확장할 슬롯을 grid 마지막에 보여준다.
            this.slotAddByFollowInGrid = null;
            // Looks up the next follow expansion; for example, UserShopExpandByFollow 2 searches
            // for the entry with Id "3". The button only appears when that entry asks for a
            // positive friend count.
            var nextFollowExpand = User.Instance.UserShopExpandByFollow + 1;
            var data = ConstData.Instance.RoadsideShop.Find(x => x.Id.Equals(nextFollowExpand.ToString()));
            if (data != null && data.FriendsCount > 0)
            {
                this.slotAddByFollowInGrid = NGUITools.AddChild(ui.Grid.gameObject, ui.SlotAddByFollow);
                this.slotAddByFollowInGrid.SetActive(true);

                var button = this.slotAddByFollowInGrid.GetComponent<UIButton>();
                if (button != null)
                {
                    button.onClick.Add(new EventDelegate(OnClickFollowAdd));
                }

                var label = this.slotAddByFollowInGrid.GetComponentInChildren<UILabel>();
                label.text = L.Format("UnlockAtFriend", data.FriendsCount);
            }
        }

        private void UpdateAddSlotInfo()
        {
            // 보석으로 확장하는 슬롯이 있으면 표시해 줌.
            this.slotAddInGrid = null;
            RoadsideShopData nextData;
            // The next gem expansion is UserShopExpand + 1. Its button, labelled with the price,
            // appears only when that entry's Cash is positive, so zero-cost entries never get a
            // purchase button.
            if (ConstData.Instance.RoadsideShop.TryGetValue(User.Instance.UserShopExpand + 1, out nextData))
            {
                if (nextData.Cash > 0)
                {
                    this.slotAddInGrid = NGUITools.AddChild(ui.Grid.gameObject, ui.SlotAdd);
                    this.slotAddInGrid.SetActive(true);

                    var button = this.slotAddInGrid.GetComponent<UIButton>();
                    if (button != null)
                    {
                        button.onClick.Add(new EventDelegate(OnAddSlot));
                    }

                    var label = this.slotAddInGrid.GetComponentInChildren<UILabel>();
                    label.text = nextData.Cash.ToString();
                }
            }
        }

        private void OnClickFollowAdd()
        {
            // Does nothing while the screen reports a slot in progress; otherwise it opens the
            // friends screen and closes this one.
            if (ui.HasProgressingSlot())
            {
                return;
            }

            UIManager.Instance.Open<FriendsUI>();
            ui.Close(false);
        }

        /// <summary>
        /// Multi-step tap handler. Without enough gems it opens the cash shop. With double-tap
        /// confirmation on, the first affordable tap only warns and the second sends the extend
        /// request.
        /// </summary>
        private void OnAddSlot()
        {
            if (ui.HasProgressingSlot())
            {
                return;
            }

            var nextIdex = (User.Instance.UserShopExpand + 1).ToString();
            RoadsideShopData nextData;
            // Rechecks the next expansion and its price at tap time, since UserShopExpand may have
            // changed after the button was built.
            if (!ConstData.Instance.RoadsideShop.TryGetValue(nextIdex, out nextData) || nextData.Cash <= 0)
            {
                return;
            }

            // 보석확인
            if (!User.Instance.CheckCurrency("10200000", nextData.Cash))
            {
                // Not enough gems: sends the player to the cash shop and drops any pending
                // confirmation, so the next attempt warns again.
                CashShopUI.OpenCashShop(null, "roadside_shop_slot_buy");
                isCashUsageAlerted = false;
                return;
            }

            // 보석사용전 확인 알림
            if (GameSettings.IsDoubleClickToUseCash && !isCashUsageAlerted)
            {
                // The first tap only shows a warning next to the gem button; the flag makes the
                // next tap go through.
                FloatingMessage.Create(L.Get("BuyAlert", true), slotAddInGrid);
                isCashUsageAlerted = true;
                return;
            }

            // 슬롯 추가중에는 탭 불가능.
            if (isAddSlotSelected)
            {
                return;
            }
            // Set before sending so that a quick second tap cannot start a second paid request.
            isAddSlotSelected = true;

            var action = new UserShopExtendAction(User.Instance.Context)
            {
                GameObject = this.ui.gameObject,
            };
            var loader = new ActionHelper<ResponseUserShopList>(action, false, false);
            // On success the confirmation resets and the local expand count advances from the
            // reply. The grid is rebuilt only if the screen is still active, and in that case
            // OnAddSlotResult clears isAddSlotSelected at its end.
            loader.StartCoroutine(response =>
            {
                isCashUsageAlerted = false;

                if (response.UserShopExpand > 0)
                {
                    User.Instance.UserShopExpand = response.UserShopExpand;
                }

                if (this.ui.gameObject.activeSelf)
                {
                    this.ui.StartCoroutine(OnAddSlotResult());
                }

                return true;
            }, response =>
            {
                // On failure both flags reset so the player can tap again.
                isCashUsageAlerted = false;
                isAddSlotSelected = false;
                return false;
            }, false);
        }

        /// <summary>
        /// Removes the add buttons, waits a frame, and appends a slot at index equal to the current
        /// slot count (5 existing slots gives index 5). It reuses existing data for that index or
        /// creates an empty model. Then it re-adds whichever buttons still apply and waits another
        /// frame before notifying the screen.
        /// </summary>
        private IEnumerator OnAddSlotResult()
        {
            if (this.slotAddByFollowInGrid != null)
            {
                UnityEngine.Object.Destroy(this.slotAddByFollowInGrid);
            }
            if (this.slotAddByKakaoInviteInGrid != null)
            {
                UnityEngine.Object.Destroy(this.slotAddByKakaoInviteInGrid);
            }
            if (this.slotAddInGrid != null)
            {
                UnityEngine.Object.Destroy(this.slotAddInGrid);
            }
            ui.Grid.Reposition();

            // Destroy takes effect at the end of the frame, so yielding lets the removed buttons
            // leave the grid before the new slot is positioned.
            yield return null;
            var newSlotIdx = ui.userShopSlot.Count;
            if (!userShopData.ContainsKey(newSlotIdx))
            {
                var data = new UserShopModel();
                data.MakeEmpty();
                data.SlotIndex = newSlotIdx;
                userShopData.Add(newSlotIdx, data);
            }

            var slotObj = NGUITools.AddChild(ui.Grid.gameObject, ui.Slot);
            slotObj.SetActive(true);

            var slot = slotObj.GetComponent<RoadSideShopSlot>();
            slot.Init(ui, newSlotIdx);

            slot.UpdateSlot(userShopData[newSlotIdx]);

            if (ui.userShopSlot == null)
            {
                ui.userShopSlot = new List<RoadSideShopSlot>();
            }
            ui.userShopSlot.Add(slot);

            UpdateFollowSlotInfo();
            UpdateAddSlotInfo();
            ui.Grid.Reposition();
            
            yield return null;
            ui.AddSlotTouched();
            isAddSlotSelected = false;
        }

        public void CheckIndicator()
        {
            // 슬롯들 가운데 sold 하나라도 있으면 indicator를 켜준다
            var hasSold = false;
            // Indexes by position, so userShopData must hold keys 0 through Count-1, as LoadData
            // builds it.
            for (int slotIdx = 0; slotIdx < userShopData.Count; slotIdx++)
            {
                if (!userShopData[slotIdx].IsEmpty && userShopData[slotIdx].IsSold)
                {
                    hasSold = true;
                    break;
                }
            }
            var facility = Farm.Farm.Instance.RoadsideShop.GetComponent<UIFacility>();
            facility.SetActiveIndicator(hasSold);
        }

        /// <summary>
        /// Out-of-range indices, or indices with no data, only clear the slot's touched state.
        /// Otherwise the tap is routed by slot state: sold, empty (handled only when not visiting),
        /// or listed.
        /// </summary>
        public override void OnSelectSlot(int slotIdx)
        {
            if (ui.userShopSlot == null
                || slotIdx >= ui.userShopSlot.Count
                || !userShopData.ContainsKey(slotIdx))
            {
                ui.SetSlotTouched(slotIdx, false);
                return;
            }

            var slotObj = ui.userShopSlot[slotIdx].gameObject;
            var shopModel = userShopData[slotIdx];
            if (shopModel.IsSold)
            {
                CoroutineManager.Instance.StartCoroutine(OnGatherAsync(shopModel, slotIdx, slotObj));
            }
            else if (shopModel.IsEmpty)
            {
                if (!User.Instance.IsVisiting)
                {
                    // Clears leftover item, price and advertisement fields so the picker starts
                    // from a blank listing.
                    shopModel.ItemID = null;
                    shopModel.Quantity = 0;
                    shopModel.Price = 0;

                    shopModel.AdvertiseId = 0L;
                    shopModel.AdvertiseExpiredAt = 0;

                    var selectUI = UIManager.Instance.Open<RoadSideShopSelectUI>();
                    if (selectUI != null)
                    {
                        selectUI.Init(ui, slotIdx);
                    }
                }
            }
            else
            {
                var editUI = UIManager.Instance.Open<RoadsideShopEditUI>();
                if (editUI != null)
                {
                    editUI.Init(ui, shopModel, slotIdx);
                }
            }
        }

        /// <summary>
        /// Puts the slot into a loading state and asks the server to collect the sale. On success
        /// it empties the slot locally, redraws it and rechecks the indicator. Both the success and
        /// failure paths clear the loading and touched state.
        /// </summary>
        private IEnumerator OnGatherAsync(UserShopModel selectedData, int slotIdx, GameObject target)
        {
            ui.SetSlotLoading(slotIdx, true);

            var action = new UserShopGatherAction(User.Instance.Context, slotIdx)
            {
                GameObject = ui.gameObject,
            };
            var loader = new ActionHelper<ResponseUserShopList>(action, false, false);

            yield return loader.StartCoroutine(response =>
            {
                ui.SetSlotLoading(slotIdx, false);

                userShopData[slotIdx].MakeEmpty();
                ui.UpdateSlot(slotIdx, userShopData[slotIdx]);
                CheckIndicator();
                this.ui.SetSlotTouched(slotIdx, false);
                return true;
            }, response =>
            {
                ui.SetSlotLoading(slotIdx, false);
                this.ui.SetSlotTouched(slotIdx, false);
                // A missing-data result is treated as handled after a message is shown beside the
                // slot; any other failure returns false.
                if (response.Result == ResultType.NotExistsData)
                {
                    FloatingMessage.Create(L.Get("ResultType.NotExistsData", true), target);
                    return true;
                }
                return false;
            }, false);
        }

        /// <summary>
        /// Writes the slot into both User.Instance.UserShop and userShopData. After LoadData these
        /// are one dictionary, and writing to both keeps them consistent if they are not.
        /// </summary>
        public override void UpdateData(int slotIdx, UserShopModel data)
        {
            if (!User.Instance.UserShop.ContainsKey(slotIdx))
            {
                User.Instance.UserShop.Add(slotIdx, null);
            }
            User.Instance.UserShop[slotIdx] = data;
            this.userShopData[slotIdx] = data;
        }
    }
}
