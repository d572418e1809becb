/*
 * Fills a shop screen's purchase slots from the game money shop table and handles purchases.
 * OpenGameMoneyShop opens the screen only when the free game money shop option is on, and then
 * fills it. InitSlot pairs table entries with the screen's CashShopSlot children and stores on
 * each slot the product id and amount that OnSlotClick later reads back. A successful purchase
 * reports the earned amount, refreshes the balance label and chains an alert, a login confirmation
 * and the close.
 */
#region

using System.Collections.Generic;
using IgaworksUnity;
using Melvator.Action;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Melvator.Data;
using Melvator.Farm;
using Melvator.IAP;
using Melvator.Response;
using UnityEngine;
using PurchaseUtils = Melvator.IAP.PurchaseUIUtils;
#endregion

namespace Melvator.UI.Large
{
    public class GameMoneyShopUI : UIBase
    {
        public UILabel labelGameMoneyCount;
        
        private void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Returns null when the option is off or UIManager gives no screen; callback is passed
        /// through to Open.
        /// </summary>
        public static GameMoneyShopUI OpenGameMoneyShop(UIManager.UICloseCallback callback = null)
        {
            if (!SystemOption.EnableFreeGameMoneyShop)
                return null;

            GameMoneyShopUI ui = UIManager.Instance.Open<GameMoneyShopUI>(callback);
            if (ui != null)
            {
                ui.ShowGameMoneyShop();
            }
            return ui;
        }

        void ShowGameMoneyShop()
        {
            if (!SystemOption.EnableFreeGameMoneyShop)
                return;

            UpdateGameMoney();
            InitSlot();
        }

        public void UpdateGameMoney()
        {
            if (labelGameMoneyCount != null)
            {
                labelGameMoneyCount.text = User.Instance.Info.GameMoney.ToString();
            }
        }

        void InitSlot()
        {
            // Slots are matched to entries by position, using child order and the table's
            // enumeration order.
            CashShopSlot[] slots = this.GetComponentsInChildren<CashShopSlot>();

            int index = 0;

            foreach (KeyValuePair<string, GameMoneyShopData> data in ConstData.Instance.GameMoneyShop)
            {
                GameMoneyShopData goodInfo = data.Value;
                // Null entries are skipped without using up a slot.
                if (goodInfo == null)
                    continue;

                // Stops once the entries outnumber the slots; slots left over stay as they were.
                if (index >= slots.Length)
                    break;

                CashShopSlot slot = slots[index];

                if (slot == null)
                    break;

                // The event check uses the slot's position, and index increases only after a slot
                // is filled.
                bool isEvent = User.Instance.EventState.IsOpenEvent(Types.EventType.GameMoneyEvent, index);
                if (slot.EventIcon != null)
                {
                    slot.EventIcon.SetActive(isEvent);
                }

                slot.productId = goodInfo.ProductId;
                slot.index = index++;
                slot.labelPrice.text = ProductManager.Instance.GetPriceStr(goodInfo.ProductId);
                slot.labelCount.text = string.Format("{0}", goodInfo.GameMoney);
                slot.labelBonus.gameObject.SetActive(goodInfo.BonusGameMoney > 0);

                if (goodInfo.BonusGameMoney > 0)
                {
                    slot.labelBonus.text = string.Format("+{0}", goodInfo.BonusGameMoney);
                }

                // The credited amount includes the bonus: GameMoney 100 with BonusGameMoney 20
                // shows "100" and "+20" and stores 120.
                slot.amount = goodInfo.GameMoney + goodInfo.BonusGameMoney;
            }
        }

        public void OnSlotClick(GameObject go)
        {
            // Slot clicks are ignored in China builds.
            if (SystemOption.IsChinaBuild)
                return;

            if (go == null)
                return;

            CashShopSlot slot = go.GetComponent<CashShopSlot>();
            if (slot == null)
                return;

            // On success an alert is shown, and dismissing it opens a login confirmation whose
            // callback closes the shop; no failure handler is passed.
            PurchaseUtils.TryPurchase(this, slot.productId, (successResponse) =>
            {
                PurchaseUtils.ShowAlertUI(L.Get("Purchase.Complete"), new EventDelegate(() =>
                {
                    PurchaseUtils.ShowConfirmLoginUI(new EventDelegate.Callback(this.OnClose));
                }));
                // Reports the slot's stored amount as earned, then refreshes the balance label.
                User.Instance.EventEarnCurrency(slot.gameObject, "10100000", slot.amount, true);
                UpdateGameMoney();
                //Adbrix 구매 이벤트
                IgaworksUnity.IgaworksUnityWrapper.Adbrix.buy(slot.productId);

            }, null);
        }
    }
}
