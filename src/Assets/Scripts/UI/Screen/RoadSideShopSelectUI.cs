/*
 * Lets the player pick warehouse goods to list in one roadside shop slot, set quantity and price
 * within item limits, and choose whether to advertise. Init must supply the owning shop screen and
 * slot index before Close or a sale runs. Start builds the shared UserShopSlotData and decides
 * whether a free ad is available from the last advertise time. Tab clicks fill dataList and the
 * capacity bar, and item clicks seed the listing. Held change buttons then adjust it, and OnEntry
 * runs stock and last-item checks before EntryAsync validates and sends the sell action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.GameAction.UserShop;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.UI.Slot;
using Melvator.Util;
using Melvator.Sound;
using Melvator.Response;
using Melvator.UnityUtils;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// 直売アイテム選択画面
    /// </summary>
    public class RoadSideShopSelectUI : UIBase
    {
        
        #region coroutine
        /// <summary>
        /// StartCoroutine and StopCoroutine both take this name, because a coroutine started by
        /// string can only be stopped by the same string.
        /// </summary>
        private const string CoroutineUpdateAdvertiseRemainTime = "UpdateAdvertiseRemainTime";
        #endregion
        
        #region 定義

        /// <summary>
        /// タイトル
        /// </summary>
        public UILabel LabelTitle;
        
        /// <summary>
        /// デフォルトタブ
        /// </summary>
        public GameObject DefaultTab;

        /// <summary>
        /// 容量用のスライダー
        /// </summary>
        public UISlider Slider;
        
        /// <summary>
        /// 容量計算ラベル
        /// </summary>
        public UILabel LabelCapacity;
        
        /// <summary>
        /// ScrollListの定義
        /// </summary>
        public ScrollList List;
        
        /// <summary>
        /// Btns変更ボタンのリスト
        /// </summary>
        public List<UIButton> Btns;
        
        /// <summary>
        /// Amount数値調整ラベル
        /// </summary>
        public UILabel LabelAmount;
        
        /// <summary>
        /// アイテムアイコンのスプライト
        /// </summary>
        public UISprite IconItem;
        
        /// <summary>
        /// アイテムの数量
        /// </summary>
        public UILabel LabelAmountCount;
        
        /// <summary>
        /// アイテムの価格
        /// </summary>
        public UILabel LabelPrice;
        
        /// <summary>
        /// アイテム価格のラベル
        /// </summary>
        public UILabel LabelPriceCount;
        
        /// <summary>
        /// ラベル
        /// </summary>
        public UILabel LabelAdvertise;
        
        /// <summary>
        /// 残り時間用のラベル
        /// </summary>
        public UILabel LabelAdRemainTime;
        
        /// <summary>
        /// 広告料金のラベル
        /// </summary>
        public UILabel LabelAdCash;
        
        /// <summary>
        /// 即時完了のラベル
        /// </summary>
        public UILabel LabelInstantComplete;
        
        /// <summary>
        /// 広告ボタンのチェック
        /// </summary>
        public UISprite IconAdvertiseCheck;
        
        /// <summary>
        /// 広告ボタンのキャッシュ
        /// </summary>
        public GameObject BtnAdvertiseCash;
        public GameObject BtnAdvertise;
        public UIButton BtnEntry;
        public UILabel LabelBtnEntry;
        public UILabel labelSelectMsg;
        public GameObject amountContainer;
        public GameObject priceContainer;
        /// <summary>
        /// Oncolor and Offcolor are the same green at alpha 255 and 60; UpdateEntryButton picks one
        /// for the entry label's effect colour depending on whether entry is enabled.
        /// </summary>
        private Color Oncolor = new Color32(55, 130, 00, 255);
        private Color Offcolor = new Color32(55, 130, 00, 60);
        #endregion

        /// <summary>
        /// Owning shop screen, set by Init; Close calls it to release the touched slot, and a
        /// successful sale uses it to play the slot animation.
        /// </summary>
        private RoadSideShopUI ui;
        /// <summary>
        /// Slot position in the shop, sent with the sell action and used for the touched state and
        /// animation.
        /// </summary>
        private int index;
        /// <summary>
        /// The listing being built: item id, owned count, quantity, price and advertise flag. It is
        /// null until Start passes its first yield, so ChangeValue, UpdateChangeButton and
        /// UpdateEntryButton return early before then.
        /// </summary>
        private UserShopSlotData data;
        /// <summary>
        /// Master record of the selected item, whose unit prices set the price limits; EntryAsync
        /// reloads it before validating.
        /// </summary>
        private ItemData itemData;
        /// <summary>
        /// Last accepted tab, so that clicking the already-active tab does not rebuild the list.
        /// </summary>
        private GameObject CurrentTab = null;
        /// <summary>
        /// Filtered and sorted rows; a scroll-list row index is an index into this list.
        /// </summary>
        public List<DataInfo> dataList;
        /// <summary>
        /// True while a change button is held; release clears it to end the hold loop, and
        /// OnChangeValuePress checks it so only one loop runs.
        /// </summary>
        private bool isChangingValue = false;
        /// <summary>
        /// With double-click-to-spend on, the first paid-ad tap only shows a warning and sets this,
        /// and the next tap spends.
        /// </summary>
        private bool isCashUsageAlerted;
        private string vegetableIdNoRemain;
        /// <summary>
        /// Tracks whether the first last-use dialog has been answered, so CallEntryAsync shows the
        /// confirmation before selling.
        /// </summary>
        private bool isShownLastVegetableMsg;
        /// <summary>
        /// Set while a paid-ad request is in flight so repeated taps return early; both response
        /// callbacks clear it.
        /// </summary>
        private bool advertiseByCashClickCheck;

        /// <summary>
        /// バックボタンを処理する
        /// </summary>
        public override void OnBackBtn()
        {
            Close();
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        public void Close()
        {
            // Clears the slot's touched state before closing, which needs Init to have set ui.
            ui.SetSlotTouched(index, false);
            UIManager.Instance.Close(this);
        }
        
        #region 商品一覧

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="index"></param>
        public void Init(RoadSideShopUI ui, int index)
        {
            this.ui = ui;
            this.index = index;
        }

        /// <summary>
        /// 開始時の初期化
        /// </summary>
        private IEnumerator Start()
        {
            // Starts the list with zero rows; rows appear once a tab fills dataList.
            this.List.Init(0, this.SetItemSlot);

            yield return null;

            DefaultTab.GetComponent<UIToggle>().value = true;

            // A fresh listing has no item id, so UpdateEntryButton below leaves entry disabled.
            this.data = new UserShopSlotData();

            LabelTitle.text = L.Get("Title.Sale");
            LabelBtnEntry.text = L.Get("Btn.Entry");
            LabelAmount.text = L.Get("Amount");
            LabelPrice.text = L.Get("Price");
            if(null != labelSelectMsg){
                labelSelectMsg.gameObject.SetActive(true);
            }
            if(null != amountContainer){
                amountContainer.SetActive(false);
            }
            if(null != priceContainer){
                priceContainer.SetActive(false);
            }
            // Change buttons stay disabled until an item is chosen.
            foreach (UIButton btn in Btns)
                btn.isEnabled = false;
            IconItem.gameObject.SetActive(false);

            UpdateEntryButton();

            // 広告
            int adTimeLimit = SettingData.GetSettingValueAsInteger("RoadSideShopAdvertiseTimeLimit", 5 * 60);
            // The ad is on cooldown when an ad was made before (non-zero time) and fewer than
            // adTimeLimit seconds have passed; for example, with the 300-second default and an ad
            // 100 seconds ago, it is on cooldown with 200 seconds left.
            bool cannotAdvertise = User.Instance.Info.LastAdvertiseAt > 0 && Timer.GetTimestamp() - User.Instance.Info.LastAdvertiseAt < adTimeLimit;
            BtnAdvertise.SetActive(!cannotAdvertise);
            BtnAdvertiseCash.SetActive(cannotAdvertise);
            // When a free ad is available it is selected by default; on cooldown the listing
            // starts without an ad.
            this.data.IsAdvertise = !cannotAdvertise;
            if (cannotAdvertise)
            {
                LabelAdvertise.text = L.Get("Label.FreeAdIn");
                // The countdown ticks once per second until the cooldown ends or a paid shortening
                // stops it.
                StartCoroutine(CoroutineUpdateAdvertiseRemainTime);
            }
            else
            {
                LabelAdvertise.text = L.Get("Label.FreeAd");
                LabelAdRemainTime.text = string.Empty;
            }
        }

        /// <summary>
        /// 【コルーチン】広告の残り時間を更新する
        /// </summary>
        /// <returns></returns>
        private IEnumerator UpdateAdvertiseRemainTime()
        {
            while (true)
            {
                long lastAdTime = User.Instance.Info.LastAdvertiseAt;
                int adTimeLimit = SettingData.GetSettingValueAsInteger("RoadSideShopAdvertiseTimeLimit", 5 * 60);
                // Recomputed on every tick from the stored time; for example, a limit of 300 and
                // 250 elapsed seconds gives 50 remaining.
                long remainTime = adTimeLimit - (Timer.GetTimestamp() - lastAdTime);
                // On expiry the free-ad button returns, but data.IsAdvertise is not changed, so
                // the ad stays off until OnAdvertiseClick toggles it.
                if (remainTime <= 0)
                {
                    BtnAdvertise.SetActive(true);
                    BtnAdvertiseCash.SetActive(false);
                    LabelAdvertise.text = L.Get("Label.FreeAd");
                    LabelAdRemainTime.text = string.Empty;
                    break;
                }

                LabelAdRemainTime.text = Timer.ToString(remainTime);
                // Price of skipping the remaining time; when it is zero, the instant-complete
                // label replaces the price.
                int cash = Calculator.TimeToCashValue((int)remainTime);
                LabelAdCash.gameObject.SetActive(cash > 0);
                LabelInstantComplete.gameObject.SetActive(cash <= 0);
                if (cash > 0)
                    LabelAdCash.text = cash.ToString();

                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// 広告ボタンを押す
        /// </summary>
        public void OnAdvertiseClick()
        {
            data.IsAdvertise = !data.IsAdvertise;
            // The check icon is fully visible or hidden to match the flag.
            IconAdvertiseCheck.alpha = data.IsAdvertise ? 1 : 0;
        }

        /// <summary>
        /// 広告の待ち時間を有償で短縮する
        /// </summary>
        public void OnAdvertiseByCash()
        {
            if (advertiseByCashClickCheck)
            {
                return;
            }
            
            long lastAdTime = User.Instance.Info.LastAdvertiseAt;
            int adTimeLimit = SettingData.GetSettingValueAsInteger("RoadSideShopAdvertiseTimeLimit", 5 * 60);
            // Same remaining-time formula as the countdown, so the charged cash matches the
            // displayed price.
            long remainTime = adTimeLimit - (Timer.GetTimestamp() - lastAdTime);
            int cash = Calculator.TimeToCashValue((int)remainTime);
            // With double-click-to-spend on, the first tap with a non-zero cost only warns and
            // arms isCashUsageAlerted.
            if (cash > 0 && GameSettings.IsDoubleClickToUseCash && !isCashUsageAlerted)
            {
                FloatingMessage.Create(L.Get("BuyAlert"), BtnAdvertiseCash);
                isCashUsageAlerted = true;
                return;
            }

            // When the player lacks enough of that currency for the cost, the cash shop opens
            // instead and the warning is re-armed.
            if (!User.Instance.CheckCurrency("10200000", cash))
            {
                CashShopUI.OpenCashShop(null, "roadside_shop_ad_buy");
                isCashUsageAlerted = false;
                return;
            }

            UIManager.Instance.ShowIndicator();
            // The guard is set before the request starts, so taps during the round trip do
            // nothing.
            advertiseByCashClickCheck = true;
            StartCoroutine(OnAdvertiseByCashAsync((int) remainTime));
        }

        private IEnumerator OnAdvertiseByCashAsync(int remainTime)
        {
            // Sends the remaining seconds with the shorten-time action; the response carries the
            // new last advertise time.
            ActionHelper<ResponseUserShopList> loader = new ActionHelper<ResponseUserShopList>(new UserShopShortenTimeAction(User.Instance.Context, -1, remainTime){ GameObject = gameObject }, false, false);
            yield return loader.StartCoroutine
            (
                (response) =>
                {
                    // On success the server's time replaces the local one, and the countdown is
                    // stopped so it cannot switch the buttons back.
                    User.Instance.Info.LastAdvertiseAt = response.UserLastAdvertiseAt;
                    // コルーチン終了
                    StopCoroutine(CoroutineUpdateAdvertiseRemainTime);
                    
                    // UIの表示が追いついてないので対応
                    data.IsAdvertise = true;
                    // The ad is turned on directly and the free-ad state is shown without waiting
                    // for the countdown.
                    IconAdvertiseCheck.alpha = 1;
                    BtnAdvertise.SetActive(true);
                    BtnAdvertiseCash.SetActive(false);
                    LabelAdvertise.text = L.Get("Label.FreeAd");
                    LabelAdRemainTime.text = string.Empty;
                    
                    isCashUsageAlerted = false;
                    advertiseByCashClickCheck = false;
                    UIManager.Instance.HideIndicator();
                    
                    return true;
                }
                ,
                (response) =>
                {
                    // On failure both guards are reset so the player can try again.
                    isCashUsageAlerted = false;
                    advertiseByCashClickCheck = false;
                    UIManager.Instance.HideIndicator();
                    
                    return false;
                }
            );
        }
        
        /// <summary>
        /// タブボタンを押した時の処理
        /// </summary>
        public void OnTabClicked(GameObject selectedTab)
        {
            // Ignores the event for a tab being switched off, and any click the tutorial does not
            // allow.
            if (!selectedTab.GetComponent<UIToggle>().value || !Melvator.Tutorial.Tutorial.Instance.IsEnable(this)) return;

            if (CurrentTab == selectedTab) return;

            CurrentTab = selectedTab;

            // The tab's GameObject name is used as the warehouse id for both the list and the
            // capacity bar.
            this.UpdateItemList(selectedTab.name);
            this.UpdateProgress(selectedTab.name);
        }

        /// <summary>
        /// 一覧を更新する
        /// </summary>
        /// <param name="warehouseId"></param>
        private void UpdateItemList(string warehouseId)
        {
            // An unknown warehouse or missing storage leaves the current list as it is.
            if (!User.Instance.Warehouse.ContainsKey(warehouseId)) return;

            Dictionary<string, int> warehouse = User.Instance.Warehouse[warehouseId].Storage;
            if (warehouse == null) return;

            if (this.dataList == null) dataList = new List<DataInfo>();
            else dataList.Clear();
            foreach (KeyValuePair<string, int> pair in warehouse)
            {
                // Empty stacks are not offered for sale.
                if (pair.Value <= 0)
                {
                    continue;
                }
                // Jewel items are left out unless their id starts with this prefix.
                if (ConstData.Instance.Item[pair.Key].Type == ItemType.Jewel && !pair.Key.StartsWith("20601"))
                {
                    continue;
                }
                dataList.Add(new DataInfo()
                {
                    DataId = pair.Key,
                    Count = pair.Value
                });
            }
            // Descending by owned count, so counts 3, 12, 7 show as 12, 7, 3; List.Sort is
            // unstable, so ties can appear in any order.
            this.dataList.Sort((x, y) =>
            {
                if (x.Count < y.Count) return 1;
                if (x.Count == y.Count) return 0;
                return -1;
            });
            // The scroll list gets only the row count and fills each row through SetItemSlot.
            this.List.UpdateData(dataList.Count);
        }

        /// <summary>
        /// 表記用のデータを一覧に入れる
        /// </summary>
        private void SetItemSlot(ScrollListItem item, int index)
        {
            StartCoroutine(SetItemSlotCoroutine(item, index));
        }

        private IEnumerator SetItemSlotCoroutine(ScrollListItem item, int index)
        {
            // Fills the row one frame later, reading dataList at that time by row index.
            yield return null;
            RoadSideItemSlot slot = item as RoadSideItemSlot;
            // The row must be a RoadSideItemSlot; the cast yields null for any other row type.
            slot.SetItemSlot(index, dataList[index], 0.5f);
        }
        #endregion

        #region 商品追加

        /// <summary>
        /// アイテムを押した時の処理
        /// </summary>
        public void OnClickItem(GameObject obj)
        {
            if(null != labelSelectMsg){
                labelSelectMsg.gameObject.SetActive(false);
            }
            if(null != amountContainer){
                amountContainer.SetActive(true);
            }
            if(null != priceContainer){
                priceContainer.SetActive(true);
            }
            RoadSideItemSlot itemSlot = obj.GetComponent<RoadSideItemSlot>();
            // The slot's Index points back into dataList.
            string dataId = dataList[itemSlot.Index].DataId;
            int count = dataList[itemSlot.Index].Count;

            data.ItemId = dataId;
            data.OwnCount = count;

            IconItem.gameObject.SetActive(true);
            UIHelper.SetItemIcon(IconItem, dataId, 0.8f, false);

            // Default quantity is half of what is owned, kept within 1 to 10; owning 1 gives 1, 7
            // gives 3 and 50 gives 10.
            data.Quantity = Mathf.Clamp(count / 2, 1, 10);
            itemData = ConstData.Instance.Item[dataId];
            // Default price is quantity times the default unit price; for example, 3 × 20 gives
            // 60.
            data.Price = data.Quantity * itemData.GameMoneyDefault;

            LabelAmountCount.text = string.Format("x{0}", data.Quantity);
            LabelPriceCount.text = string.Format("x{0}", data.Price);

            // Enables or disables each change button for the new quantity and price.
            foreach (UIButton t in Btns)
                UpdateChangeButton(t.gameObject, count, ref itemData);
            
            UpdateEntryButton();
        }

        /// <summary>
        /// 容量のバーを更新する
        /// </summary>
        /// <param name="warehouseId"></param>
        private void UpdateProgress(string warehouseId)
        {
            // Capacity comes from the current farm user's warehouse, while the list uses
            // User.Instance.Warehouse; nothing is shown without a slider.
            if (!User.Instance.CurrentFarmUser.Warehouse.ContainsKey(warehouseId) || Slider == null) return;

           
            //現時点で倉庫に収容してあるアイテムの数量
            int count = User.Instance.CurrentFarmUser.Warehouse[warehouseId].GetTotalCount();
            //倉庫のレベル
            int level = User.Instance.CurrentFarmUser.Warehouse[warehouseId].Level;

            
             //拡張された数量．データに設定がない場合0固定
            int expandLevel = 0;
            if (User.Instance.CurrentFarmUser.WarehouseExpand.ContainsKey(warehouseId))
                expandLevel = User.Instance.CurrentFarmUser.WarehouseExpand[warehouseId];


            // The capacity row is matched by facility id and the warehouse's level; this local
            // data hides the listing field within this method.
            WarehouseSettingData data = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == warehouseId && x.Level == level);

            //倉庫に収容できる数量
            int max = data.Capacity + expandLevel;

            
            // Float division gives the fill ratio; for example, 150 stored of 200 gives 0.75.
            float rate = (float)(count / (float)max);
            // Tweens the slider to the new ratio over 1.2 seconds with a bounce ease.
            HOTween.To(Slider, 1.2f, "value", rate, false, EaseType.EaseOutBounce, 0f);
            LabelCapacity.text = string.Format("{0}/{1}", count, max);
        }

        /// <summary>
        /// 値を変える，キャンセルした時
        /// </summary>
        public void OnChangeValueRelease()
        {
            isChangingValue = false;
        }

        /// <summary>
        /// 値を変える，押し始めた時
        /// </summary>
        /// <param name="btnObj">対象のボタン</param>
        public void OnChangeValuePress(GameObject btnObj)
        {
            // A second press while one loop is running is ignored.
            if (isChangingValue) return;
            StartCoroutine(ChangeValueRoutine(btnObj));
        }

        //価格変更
        private IEnumerator ChangeValueRoutine(GameObject btnObj)
        {
            if (null == btnObj)
            {
                yield break;
            }

            isChangingValue = true;
            UIButton btn = btnObj.GetComponent<UIButton>();
            
            //変更間隔
            float minInterval = 0.0001f;
            // After the first change the loop waits 0.2 seconds, then 0.1 seconds between later
            // repeats; minInterval only floors the wait.
            float interval = 0.2f;

            int delta = 1;
            int changeCount = 0;
            // The loop ends on release, or when ChangeValue disables this button at a limit.
            while(isChangingValue && btn.isEnabled)
            {
                ChangeValue(btnObj, delta);
                float waitTime = Mathf.Max(interval, minInterval);
                float time = 0;

                // Polls the release flag every frame, so letting go stops the loop without waiting
                // out the interval.
                while(isChangingValue && time <= waitTime)
                {
                    time += Time.deltaTime;
                    yield return null;
                }
                changeCount++;
                interval = 0.1f;
                // Acceleration: the first five changes step by 1, the next five by 5, and every
                // later change by 100.
                if(5 > changeCount)
                {
                    delta = 1;
                }
                else if(10 > changeCount)
                {
                    delta = 5;
                }
                else
                {
                    delta = 100;
                }
            }
            // Also clears the flag when the loop ended because the button became disabled.
            isChangingValue = false;
        }

        /// <summary>
        /// 値を変更する
        /// </summary>
        /// <param name="btnObj"></param>
        /// <param name="delta"></param>
        private void ChangeValue(GameObject btnObj, int delta = 1)
        {
            if(null == btnObj ||
               string.IsNullOrEmpty(btnObj.name) ||
                null == data) return;

            // 現状のアイテム情報を確認
            if (itemData == null && !ConstData.Instance.Item.TryGetValue(data.ItemId, out itemData))
            {
                return;
            }
            // The owned count caps the quantity together with the fixed maximum of 10.
            int ownCount = data.OwnCount;
            
            switch (btnObj.name)
            {
                case "AmountBtnMinus":
                case "AmountBtnPlus":
                    {
                        // A minus button negates the step.
                        int sum = btnObj.name == "AmountBtnMinus" ? -delta : delta;
                        // The quantity stays within 1 and min(10, owned); owning 4 at quantity 3,
                        // a step of 5 gives 4.
                        data.Quantity = Mathf.Clamp(data.Quantity + sum, 1, Mathf.Min(10, ownCount));
                        int currentPrice = itemData.GameMoneyDefault;
                        // Moving the amount also moves the price by the step times the default
                        // unit price, clamped to the quantity times the min and max unit price;
                        // with unit prices 10, 20 and 40, quantity 3→4 moves the price from 60 to
                        // 80, inside 40–160.
                        data.Price = Mathf.Clamp(data.Price + (sum * currentPrice), (data.Quantity * itemData.GameMoneyMin), (data.Quantity * itemData.GameMoneyMax));
                        break;
                    }
                case "PriceBtnMinus":
                case "PriceBtnPlus":
                    {
                        int sum = btnObj.name == "PriceBtnMinus" ? -delta : delta;
                        // A price step changes the total money directly, clamped to the same
                        // quantity-scaled range.
                        data.Price = Mathf.Clamp(data.Price + sum, (data.Quantity * itemData.GameMoneyMin), (data.Quantity * itemData.GameMoneyMax));
                        break;
                    }
            }

            if (LabelAmountCount != null)
            {
                LabelAmountCount.text = string.Format("x{0}", data.Quantity);
            }

            if (LabelPriceCount != null)
            {
                LabelPriceCount.text = string.Format("x{0}", data.Price);
            }

            // Re-evaluates every change button, which is how a held button becomes disabled at its
            // limit and ends the hold loop.
            foreach (UIButton t in Btns)
            {
                if (t != null)
                {
                    this.UpdateChangeButton(t.gameObject, ownCount, ref itemData);
                }
            }

            UpdateEntryButton();
        }

        /// <summary>
        /// 増減ボタンの状態を調整する
        /// </summary>
        /// <param name="btnObj"></param>
        /// <param name="ownCount"></param>
        private void UpdateChangeButton(GameObject btnObj, int ownCount, ref ItemData itemData)
        {
            if (null == btnObj ||
                null == data) return;

            UIButton btn = btnObj.GetComponent<UIButton>();
            if (btn == null) return;

            // Each button stays enabled only while its value can still move: amount minus above 1,
            // amount plus below min(10, owned), and the price buttons inside the quantity times
            // the unit min and max; the long cast keeps those products from overflowing int.
            switch (btnObj.name)
            {
                case "AmountBtnMinus":
                    btn.isEnabled = data.Quantity > 1;
                    break;
                case "AmountBtnPlus":
                    btn.isEnabled = data.Quantity < Mathf.Min(10, ownCount);
                    break;
                case "PriceBtnMinus":
                    btn.isEnabled = data.Price > ((long)data.Quantity * itemData.GameMoneyMin);
                    break;
                case "PriceBtnPlus":
                    btn.isEnabled = data.Price < ((long) data.Quantity * itemData.GameMoneyMax);
                    break;
            }
        }

        /// <summary>
        /// 決定ボタンの状態を調整する
        /// </summary>
        private void UpdateEntryButton()
        {
            if (BtnEntry == null
                || data == null) return;

            // Entry is possible once an item has been chosen.
            BtnEntry.isEnabled = !string.IsNullOrEmpty(data.ItemId);

            Color color = BtnEntry.isEnabled ? Oncolor : Offcolor;
            if (LabelBtnEntry != null)
            {
                LabelBtnEntry.effectColor = color;
            }
        }

        //　決定ボタンのイベント
        public void OnEntry()
        {
            StopCoroutine("ChangeValueRoutine");

            // When the player no longer has the chosen quantity, a message is shown and nothing is
            // sent.
            if (!User.Instance.CheckSpendItem(data.ItemId, data.Quantity))
            {
                FloatingMessage.Create(L.Get("ResultType.NotEnoughItem"), BtnEntry.gameObject);
                return;
            }
            
            vegetableIdNoRemain = string.Empty;
            // When the sale would use up the last of an item, a last-use dialog is shown with
            // CallEntryAsync as its callback.
            if (!User.Instance.CheckWillRemain(data.ItemId, data.Quantity, true, out vegetableIdNoRemain))
            {
                // Reset so the first callback shows the confirmation dialog rather than selling.
                isShownLastVegetableMsg = false;
                CommonHelper.ShowLastUse(vegetableIdNoRemain, new EventDelegate(CallEntryAsync));
                return;
            }

            StartCoroutine(EntryAsync());
        }

        public void CallEntryAsync()
        {
            // Two steps: the first callback opens the confirmation dialog with the same callback,
            // and the second starts the sale.
            if (!isShownLastVegetableMsg)
            {
                isShownLastVegetableMsg = true;
                CommonHelper.ShowLastUseConfirmed(vegetableIdNoRemain, new EventDelegate(CallEntryAsync));
                return;
            }

            StartCoroutine(EntryAsync());
        }

        public IEnumerator EntryAsync()
        {
            // Checks the listing again before sending: a known item, quantity 1–10, and price
            // within the quantity times the unit min and max; any failure shows an invalid-input
            // alert.
            if (this.data == null
                || !ConstData.Instance.Item.TryGetValue(data.ItemId, out itemData)
                || data.Quantity < 1 || data.Quantity > 10
                || data.Price < (data.Quantity * itemData.GameMoneyMin)
                || data.Price > (data.Quantity * itemData.GameMoneyMax))
            {
                AlertUI ui = UIManager.Instance.Open<AlertUI>();
                if (ui != null)
                {
                    ui.Show(L.Get("ResultType.Invalid"));
                }
                yield break;
            }

            UIManager.Instance.ShowIndicator();

            // Sells the chosen quantity at the total price in this slot, with the advertise flag.
            ActionHelper<ResponseUserShopList> helper = new ActionHelper<ResponseUserShopList>(new UserShopSellAction(User.Instance.Context, index, data.ItemId, data.Quantity, data.Price, data.IsAdvertise){ GameObject = gameObject }, false, false);
            yield return helper.StartCoroutine
            (
                (response) =>
                {
                    // The last advertise time only ever moves forward.
                    if (response.UserLastAdvertiseAt > User.Instance.Info.LastAdvertiseAt)
                    {
                        User.Instance.Info.LastAdvertiseAt = response.UserLastAdvertiseAt;
                    }
                    // Closes this screen, then plays the slot animation with the updated slot from
                    // the response.
                    if (this.ui != null)
                    {
                        Close();
                        this.ui.ShopSellAnimation(index, response.UpdateShopSlot);
                    }
                    UIManager.Instance.HideIndicator();
                    SoundManager.Instance.PlaySound("roadsideshop_goods.ogg", SoundType.E_EFFECT_TYPE);

                    return true;
                }
                 ,
                (response) =>
                {
                    // On failure only the indicator is hidden, and the screen stays open for
                    // another try.
                    UIManager.Instance.HideIndicator(); ;
                    return false;
                }
            );
        }
        #endregion
    }
}
