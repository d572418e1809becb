/*
 * Shows the market as a grid with one slot per entry in User.Instance.Market, plus an optional
 * button for buying one more slot, and sends buy-item, buy-slot and refresh requests to the
 * server. Awake reads the slot price list and builds the grid from the cached market. Start then
 * loops once a second to update the timer and refresh-cost labels, and starts RefreshCoroutine
 * when the timer has run out and no slot purchase or refresh is in progress. Slot taps arrive
 * through OnSelectSlot, which sends the button's index to OnBuySlot and any other index to
 * OnBuyItem. These paths share the selection index, the cash-confirmation flag and two in-progress
 * guards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Melvator;
using Melvator.Data;
using Melvator.Model;
using Melvator.Util;
using Melvator.Farm;
using Melvator.Action;
using Melvator.UI.Slot;
using Melvator.UI.Screen;
using Melvator.Response;
using Melvator.Types;
using Melvator.GameAction;
using Melvator.GameAction.Market;
using Melvator.Network;
using Melvator.UnityUtils;

namespace Melvator.UI.Large
{
    public class MarketUI : UIBase {
        public UIGrid Grid;
        public GameObject Slot;
        public UILabel LabelTimer;
        public UILabel LabelRefreshCost;

        /// <summary>
        /// Kept in the same order as the grid, so entry i belongs to User.Instance.Market[i]; when
        /// the buy-slot button is shown it sits last, at index Market.Count.
        /// </summary>
        private List<MarketSlot> slotObj;   // slot object list
        /// <summary>
        /// Entry k is the price of the next slot when k slots are already paid. With "100, 200" and
        /// one paid slot, the button costs 200; with two paid slots, no button is built.
        /// </summary>
        private string[] addSlotPrices;     // add new slot price list

        /// <summary>
        /// Assigned only when RefreshList builds the buy-slot button. Floating messages use it as
        /// their anchor, and it is destroyed when the server reports no slot capacity left.
        /// </summary>
        private GameObject addSlot;

        /// <summary>
        /// -1 means nothing is selected. The buy-item callbacks reset it after a purchase succeeds
        /// or is already done.
        /// </summary>
        private int selectedSlotIdx                     = (-1);
        /// <summary>
        /// One flag serves both OnBuySlot and OnRefreshList. The first tap only shows the alert and
        /// arms the flag; the next tap goes ahead and clears it.
        /// </summary>
        private bool isCashUsageAlerted;                // double tap for cash usage alert
        /// <summary>
        /// Counts buy-slot requests still in flight. While it is above zero, OnBuySlot returns at
        /// once and the timer loop will not auto-refresh.
        /// </summary>
        private int numOfProgressingSlot;
        /// <summary>
        /// Set for the whole of RefreshCoroutine, so the timer loop does not start a second refresh
        /// on top of a running one.
        /// </summary>
        private bool isRefreshing;                      // is refreshing coroutine progressing

        /// <summary>
        /// Recomputed on every timer tick from the remaining time, and sent as-is with the refresh
        /// request.
        /// </summary>
        private int refreshCashAmount;                  //cash Amount (forfeit remains, spot refresh cost)

        /// <summary>
        /// close function ( bind all sprite )
        /// </summary>
        public void Close() {
            UIManager.Instance.Close(this, string.Empty);
        }

        /// <summary>
        /// initiate function
        /// </summary>
        private void Awake() {
            // parse for add slot price list
            string priceList = SettingData.GetSettingValue("MarketSlotPriceList", null);
            // Without a price list the window closes at once and no grid is built.
            if (string.IsNullOrEmpty(priceList)) {
                Close();
                return;
            }
            // Spaces are removed before splitting, so "100, 200" gives "100" and "200".
            addSlotPrices = priceList.Replace(" ", string.Empty).Split(',');
            if (addSlotPrices == null) {
                Close();
                return;
            }
            // refresh using cache data
            RefreshList();
        }
	
        /// <summary>
        /// refresh market list
        /// </summary>
        private void RefreshList() {
            // When there is nothing to show, or the grid or prefab is unassigned, the existing
            // grid is left untouched.
            if (User.Instance.Market == null || User.Instance.Market.Count <= 0 || Grid == null || Slot == null) return;
            // destroy grid children
            while (Grid.transform.childCount > 0) {
                // The loop keeps taking child 0 until the grid reports none, so each destroy call
                // must take the child off the grid right away.
                NGUITools.Destroy(Grid.transform.GetChild(0).gameObject);
            }
            Grid.transform.DetachChildren();

            // destroy slot objects
            if (slotObj == null) {
                slotObj = new List<MarketSlot>();
            }
            // Null entries are skipped; these are slots whose prefab had no MarketSlot component.
            for (int i = 0; i < slotObj.Count; i++) {
                if (slotObj[i] != null) {
                    Destroy(slotObj[i].gameObject);
                }
            }
            slotObj.Clear();

            List<MarketModel> market        = User.Instance.Market;

            // The number of paid slots picks the next price from addSlotPrices.
            int paidSlotCount               = 0;
            for (int i = 0; i < market.Count; i++) {
                if (market[i].IsPaid) {
                    paidSlotCount++;
                }
            }
            int currentAddSlotPrice         = 0;
            // The length check runs before the parse, so the index is never past the end. A price
            // that does not parse hides the button.
            bool shouldShowAddSlotButton    = paidSlotCount < addSlotPrices.Length && int.TryParse(addSlotPrices[paidSlotCount], out currentAddSlotPrice);

            // One extra object is built for the button, after all the market slots.
            int count                       = market.Count;
            if (shouldShowAddSlotButton) {
                count                       += 1;
            }
                    
            // add slot from sale list
            for (int i = 0; i < count; i++) {
                // create game object
                GameObject obj              = NGUITools.AddChild(Grid.gameObject, Slot);
                obj.SetActive(true);
                obj.transform.localScale    = new Vector3(0.8f, 0.8f, 1.0f);

                // set buy slot
                bool isAddSlot              = i == market.Count;
                if (isAddSlot) {
                    this.addSlot            = obj;
                }

                // create market slot and initiate
                MarketSlot newSlot      = obj.GetComponent<MarketSlot>();
                if (newSlot != null) {
                    // Every slot gets the same add-slot price; the isAddSlot flag tells the button
                    // apart from the others.
                    newSlot.Init(this, i, isAddSlot, currentAddSlotPrice);
                }
                // Added even when null, so list indices stay matched with market indices.
                slotObj.Add(newSlot);
            }
            // refresh grid position
            Grid.Reposition();
        }
	
        /// <summary>
        /// co-routine for refresh timer
        /// </summary>
        /// <returns></returns>
        private IEnumerator Start() {
            // Because Start is a coroutine, this loop runs for as long as the component lives. The
            // interval defaults to 14400 when the setting is missing.
            int timeInterval            = SettingData.GetSettingValueAsInteger("MarketRefreshTime", 4 * 60 * 60);
            while(true) {
                long now                = Timer.GetTimestamp();
                long endAt              = User.Instance.MarketRefreshedTime + timeInterval;
                // Turns negative once the refresh is due. For example, refreshed at 1000 with
                // interval 14400 gives endAt 15400, so at now 15000 remains is 400.
                long remains            = endAt - now;

                // timer label
                if (LabelTimer != null) {
                    LabelTimer.text     = L.Format("Pamphlet.Timer", Timer.ToString(remains));
                }

                // ready to refresh label
                if (LabelRefreshCost != null) {
                    float timeFactor    = SettingData.GetSettingValueAsFloat("MarketRefreshFactor", 1.0f);
                    // The cost comes from the remaining time, cast to int and scaled by
                    // MarketRefreshFactor. This is the amount a manual or automatic refresh sends.
                    refreshCashAmount   = Calculator.TimeToCashValue((int)remains, true, timeFactor);
                    LabelRefreshCost.text   = refreshCashAmount.ToString();
                }

                // check refresh time & check making our proceed
                if (remains <= 0
                    && numOfProgressingSlot <= 0
                    && isRefreshing == false) {
                    // Yielding on the nested coroutine pauses the timer loop until the refresh
                    // ends. A successful refresh moves MarketRefreshedTime forward, so remains is
                    // positive again.
                    yield return StartCoroutine(RefreshCoroutine());
                } else {
                    yield return new WaitForSeconds(1.0f);
                }
            }
        }
	
        /// <summary>
        /// communicate with server to refresh market
        /// </summary>
        /// <returns></returns>
        private IEnumerator RefreshCoroutine() {
            // Set before anything else so the timer loop's check sees it straight away.
            isRefreshing                = true;
            UIManager.Instance.ShowIndicator();

            // Carries the refreshCashAmount from the most recent timer tick.
            ActionHelper<ResponseMarketList> helper     = new ActionHelper<ResponseMarketList>(
                new MarketRefreshAction(User.Instance.Context, refreshCashAmount) { GameObject = this.gameObject }
                , false, false
                    );

            yield return helper.StartCoroutine(
                delegate(ResponseMarketList response) {
                    // On success the market list and refresh time are replaced from the response,
                    // and the grid is rebuilt from the new list.
                    User.Instance.Market                    = response.MarketList;
                    User.Instance.MarketRefreshedTime       = response.MarketRefreshedTime;

                    RefreshList();
                    return true;
                },
                null,
                false
                    );

            // Runs once the helper's coroutine has ended, which clears the indicator and the guard
            // for the timer loop.
            UIManager.Instance.HideIndicator();
            isRefreshing                = false;
        }
	
        /// <summary>
        /// called when clicking item in market
        /// </summary>
        /// <param name="slotIdx"></param>
        public void OnSelectSlot(int slotIdx) {
            // Kept in a field because the server callbacks and the retry read it later.
            selectedSlotIdx             = slotIdx;
            if (selectedSlotIdx == User.Instance.Market.Count) {
                OnBuySlot();
            } else {
                OnBuyItem();
            }
        }
	
        /// <summary>
        /// try to buy item in market
        /// </summary>
        private void OnBuyItem() {
            // Taps on an item already bought are ignored and send no request.
            MarketModel slot                                = User.Instance.Market[selectedSlotIdx];
            if (slot.IsPurchased) {
                return;
            }

            // The request names the item by its index in the market list.
            MarketBuyItemAction action                      = new MarketBuyItemAction(User.Instance.Context, selectedSlotIdx);
            action.GameObject                               = this.gameObject;

            ActionHelper<ResponseBase> helper               = new ActionHelper<ResponseBase>(action, false, false);

            helper.StartCoroutine(
                delegate(ResponseBase response) {
                    // Marks the local model as bought and re-initializes only that slot, as a
                    // normal slot with price 0.
                    slot.IsPurchased                        = true;
                    // rebuild slots (reset backgroudn color)
                    slotObj[selectedSlotIdx].Init(this, selectedSlotIdx, false, 0);
                    selectedSlotIdx                         = (-1);
                    return true;
                },
                delegate(ResponseBase response) {
                    // When game money is short, the buy-resource screen opens with the shortfall.
                    // For example, price 500 and 320 money gives need 180. selectedSlotIdx stays
                    // set, so the OnBuyItem retry targets the same slot.
                    if (response.Result == ResultType.NotEnoughGameMoney) {
                        UI.small.BuyResourceUI ui           = UIManager.Instance.Open<UI.small.BuyResourceUI>();
                        if (ui != null) {
                            int need                        = slot.Price - (int)User.Instance.Info.GameMoney;
                            ui.Show("10100000", need, "market_buyItem");
                            ui.SetInfo(OnBuyItem);
                        }
                        return true;
                    } else if (response.Result == ResultType.AlreadyCompleted) {
                        // An item the server says is already bought gets the same local update as
                        // a success, plus a message.
                        FloatingMessage.Create(L.Get("Recommend.AlreadyBought", true), slotObj[selectedSlotIdx].gameObject);
                        slot.IsPurchased                    = true;
                        // rebuild slots (reset backgroudn color)
                        slotObj[selectedSlotIdx].Init(this, selectedSlotIdx, false, 0);
                        selectedSlotIdx                     = (-1);
                        return true;
                    }
                    // Returning false leaves all other failure results unhandled by this callback.
                    return false;
                },
                false   // Silence
                );
        }
	
        /// <summary>
        /// try to buy new slot (cash spending)
        /// </summary>
        private void OnBuySlot() {
            // Only one slot purchase can be in flight at a time.
            if (numOfProgressingSlot > 0) return;

            if (User.Instance.Market == null || User.Instance.Market.Count <= 0) return;
            // Uses the same paid-slot count and price rule as RefreshList, so the price charged
            // matches the one on the button.
            int paidSlotCount           = 0;
            for (int i = 0; i < User.Instance.Market.Count; i++) {
                if (User.Instance.Market[i].IsPaid) {
                    paidSlotCount++;
                }
            }
            if (paidSlotCount >= addSlotPrices.Length) return;
            int slotPrice               = 0;
            if (!int.TryParse(addSlotPrices[paidSlotCount], out slotPrice)) {
                return;
            }
            
            // check currency
            if (User.Instance.CheckCurrency("10200000", slotPrice) == false) {
                CashShopUI.OpenCashShop(null, "market_buySlot");
                isCashUsageAlerted      = false;
                return;
            }

            // (one time double tab patch)
            if (GameSettings.IsDoubleClickToUseCash && !isCashUsageAlerted) {
                FloatingMessage.Create(L.Get("BuyAlert", true), this.addSlot);
                isCashUsageAlerted      = true;
                return;
            } else {
                isCashUsageAlerted      = false;
            }

            // buy slot
            int slotIdx                 = slotObj.Count-1;
            // Raised before the request; both the success and failure callbacks lower it again.
            numOfProgressingSlot++;
            SetSlotLoading(slotIdx, true);
            MarketBuySlotAction action  = new MarketBuySlotAction(User.Instance.Context);
            action.GameObject           = this.gameObject;
            ActionHelper<ResponseMarket> helper    = new ActionHelper<ResponseMarket>(action, false, false);

            helper.StartCoroutine(
                delegate(ResponseMarket response) {
                    // add slot
                    User.Instance.Market.Add(response.MarketSlot);
                    // rebuild slots (slot & add button position)
                    RefreshList();
                    numOfProgressingSlot--;
                    // After the rebuild, this index holds the new market slot rather than the
                    // button.
                    SetSlotLoading(slotIdx, false);
                    return true;
                },
                delegate(ResponseMarket response) {
                    numOfProgressingSlot--;
                    SetSlotLoading(slotIdx, false);
                    // A no-capacity reply is treated as the slot already being bought, so the
                    // button is removed.
                    if (response.Result == Types.ResultType.NotEnoughSlotCapacity) {
                        // alert already bought (cause bug of calcu)
                        if (addSlot != null) {
                            FloatingMessage.Create(L.Get("Recommend.AlreadyBought", true), addSlot);
                            Destroy(addSlot);
                            addSlot     = null;
                        }
                        return true;
                    }
                    return false; 
                },
                false   // Silence
                );
        }
	
        /// <summary>
        /// called when clickling refresh button.
        /// </summary>
        /// <param name="btn"></param>
        public void OnRefreshList(GameObject btn) {
            // Uses the same two-tap confirmation as OnBuySlot, sharing the same flag.
            if (GameSettings.IsDoubleClickToUseCash && !isCashUsageAlerted) {
                FloatingMessage.Create(L.Get("BuyAlert", true), btn);
                isCashUsageAlerted = true;
                return;
            } else {
                isCashUsageAlerted = false;
            }
            // A manual refresh sends the cost shown by the latest timer tick.
            StartCoroutine(RefreshCoroutine());
        }
	
        /// <summary>
        /// set slot loading state
        /// </summary>
        /// <param name="slotIdx"></param>
        /// <param name="flag"></param>
        private void SetSlotLoading(int slotIdx, bool flag) {
            // Out-of-range indices are ignored, for example after the grid was rebuilt with fewer
            // objects.
            if (slotObj == null || slotObj.Count <= slotIdx) return;
            MarketSlot slot             = slotObj[slotIdx];
            if (slot.LoadingSpin != null) {
                slot.LoadingSpin.SetActive(flag);
            }
        }

        public void OnGuide() {
            UIManager.Instance.Open<MarketGuideUI>();
        }
    }
}
