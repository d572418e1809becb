/*
 * Shows the user's time-limited cash discount offer and lets them buy it. Start fills in the
 * title, cash count, discounted price and the derived original price, then a coroutine updates the
 * remaining time once a second. OnBuy runs the store purchase. Success shows an alert whose
 * callback credits the cash and clears the offer; an already-completed purchase just clears it.
 * Clearing sets the user's offer to null and closes the popup.
 */
using UnityEngine;
using System.Collections;

using Melvator.Action;
using Melvator.Farm;
using Melvator.Response;
using Melvator.Types;
using Melvator.IAP;
using Melvator.Util;
using Melvator.GameAction.Cash;
using Melvator.Data;

namespace Melvator.UI.small
{
    public class CashDiscountUI : UIBase
    {
        public UILabel LabelTitle;
        public UILabel LabelCashCount;
        public UISprite CancelLine;
        public UILabel LabelPriceOriginal;
        public UILabel LabelPrice;
        public UILabel LabelDiscount;
        public GameObject LabelClosed;
        public UILabel LabelTime;
        public UIButton BtnBuy;

        bool isPurchased = false;
        int buyCount = 0;

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        // Use this for initialization
        void Start()
        {
            ProductInfo pi = null;
            var data = User.Instance.CashDiscount;
            if (data == null
                || !ProductManager.Instance.Products.TryGetValue(data.ProductId, out pi)
                || pi == null)
            {
                // No offer, or a product id missing from the product list, clears the offer and
                // closes before any label is set.
                ClearCashDiscount();
                return;
            }
            
            LabelClosed.SetActive(false);

            LabelTitle.text = L.Get(data.TitleKey);
            LabelCashCount.text = data.Count.ToString();
            LabelDiscount.text = string.Format("{0}%", data.Discount);
            LabelPrice.text = PurchaseUIUtils.FormatPrice(pi.Price, pi.PriceStr, pi.IsoCurrencyCode);
            // Works back to the undiscounted price: 3.00 at a 25% discount gives 3.00 * 100 / 75 =
            // 4.00.
            decimal orignalPrice = pi.Price * 100 / (100 - data.Discount);
            LabelPriceOriginal.text = PurchaseUIUtils.FormatPrice(orignalPrice, pi.PriceStr, pi.IsoCurrencyCode);
            CancelLine.width = LabelPriceOriginal.width + 16;

            StartCoroutine(UpdateTime());
        }

        IEnumerator UpdateTime()
        {
            // The loop ends when the offer is cleared or its time runs out; either way the timer
            // and buy button are hidden afterwards.
            while (User.Instance.CashDiscount != null)
            {
                var data = User.Instance.CashDiscount;

                if (data.Remaining <= 0)
                {
                    LabelClosed.SetActive(true);
                    break;
                }

                LabelTime.text = Timer.ToString(data.Remaining);
                yield return new WaitForSeconds(1f);
            }

            LabelTime.gameObject.SetActive(false);
            BtnBuy.gameObject.SetActive(false);
        }

        public void OnBuy()
        {
            if (isPurchased) return;
            var data = User.Instance.CashDiscount;
            // Captured when the user taps so BuyCallback can credit this amount.
            buyCount = data.Count;

            PurchaseUIUtils.TryPurchase(this, data.ProductId, (successResponse) =>
            {
                // Set on success so OnBuy ignores later taps.
                isPurchased = true;
                PurchaseUIUtils.ShowAlertUI(L.Get("Recommend.Bought"), new EventDelegate(BuyCallback));

                // Adbrix 課金ログの送信
                IgaworksUnity.IgaworksUnityWrapper.Adbrix.buy(data.ProductId);
            },
            (errorResponse) =>
            {
                // Already-completed purchases only clear the offer; the handler returns true for
                // this case and false for any other error.
                if (errorResponse.Result == ResultType.AlreadyCompleted)
                {
                    PurchaseUIUtils.ShowAlertUI(L.Get("Recommend.AlreadyBought"), new EventDelegate(ClearCashDiscount));
                    return true;
                }

                return false;
            });
        }

        public void BuyCallback()
        {
            // Credits buyCount to the currency with the fixed id, then clears the offer and
            // closes.
            User.Instance.EventEarnCurrency(this.gameObject, "10200000", buyCount);
            ClearCashDiscount();
        }

        public void ClearCashDiscount()
        {
            User.Instance.CashDiscount = null;
            OnClose();
        }
    }
}
