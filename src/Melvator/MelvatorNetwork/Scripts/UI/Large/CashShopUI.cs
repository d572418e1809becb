/*
 * Opens the cash shop and sells cash packs through the platform purchase flow. OpenCashShop picks
 * CashShopEventUI or this class, depending on whether the cash shop event is open, and then calls
 * ShowCashShop. ShowCashShop fills the balance label and binds catalog entries to the child slots
 * in order. A slot click starts a purchase whose success credits the slot's amount, updates the
 * label, reports the buy and hands off to the virtual OnPurchaseSuccess.
 */
using UnityEngine;

using Melvator.Farm;
using Melvator.Util;
using Melvator.IAP;
using Melvator.Response;
using Melvator.UI.small;
using Melvator.UI.Slot;
using Melvator.Types;
using Melvator.UnityUtils;
using Melvator.Data;

namespace Melvator.UI.Large {
  public class CashShopUI : UIBase {
    public UILabel labelCashCount;

    public void OnClose() {
      UIManager.Instance.Close(this);
    }
    public static CashShopUI OpenCashShop(UIManager.UICloseCallback callback = null,string label = null) {
      // While purchases are closed, only an alert opens, the callback goes to that alert, and null
      // is returned.
      if (SystemOption.IsPurchaseClosed) {
        var alertUI = UIManager.Instance.Open<global::Melvator.UI.small.AlertUI>(callback);
        if (alertUI != null) {
          alertUI.Show(L.Get("BuyCashBlockedMsg",true));
        }
        return null;
      }

      // Logged on every open that gets past the purchase block, with the caller's label.
      Analytics.Logger.CashUsage.Lack(label);

      CashShopUI cashShopUI;
      if (User.Instance.EventState.IsOpenEvent(Types.EventType.CashShop)) {
        cashShopUI = UIManager.Instance.Open<CashShopEventUI>(callback);
      }
      else {
        cashShopUI = UIManager.Instance.Open<CashShopUI>(callback);
      }

      if (cashShopUI != null) {
        cashShopUI.ShowCashShop();
      }
      return cashShopUI;
    }

    protected virtual void ShowCashShop() {
      // An inactive shop is left unrefreshed.
      if (!gameObject.activeSelf)
        return;
      UpdateCash();
      InitSlot();
    }

    public void UpdateCash() {
      if (null != labelCashCount) {
        labelCashCount.text = User.Instance.Info.Cash.ToString();
      }
    }

    public void InitSlot() {
      var slotList = GetComponentsInChildren<CashShopSlot>();
      int index = 0;

      // Catalog entries go to child slots by position, in enumeration order. Null entries are
      // skipped without using a slot, and the loop stops when the slots run out.
      foreach (var kv in ConstData.Instance.CashShop) {

        var cashData = kv.Value;
        if (cashData == null) {
          continue;
        }

        if (index >= slotList.Length) {
          break;
        }
        var slot = slotList[index];
        if (slot == null) {
          break;
        }

        slot.productId = cashData.ProductId;
        // index is incremented here, so InitSlotEvent gets a one-based value: the first slot
        // stores 0 but passes 1.
        slot.index = index++;

        string price = ProductManager.Instance.GetPriceStr(cashData.ProductId);
        slot.labelPrice.text = price;
        slot.labelCount.text = string.Format("{0}",cashData.Cash);

        slot.labelBonus.gameObject.SetActive(cashData.BonusCash > 0);
        if (cashData.BonusCash > 0) {
          slot.labelBonus.text = string.Format("+{0}",cashData.BonusCash);
        }

        // Total credited on purchase; for example, 100 cash with 10 bonus gives 110.
        slot.amount = (cashData.Cash + cashData.BonusCash);

        InitSlotEvent(slot,cashData,index);
      }
    }

    protected virtual void InitSlotEvent(CashShopSlot slot,CashShopData item,int index) {
      
      // The one-based index selects which slot the CashEvent check applies to.
      var isOpenEvent = User.Instance.EventState.IsOpenEvent(Types.EventType.CashEvent,index);
      if (slot.EventIcon != null)
        slot.EventIcon.SetActive(isOpenEvent);
    }

    public void OnSlotClick(GameObject go) {
      // China builds ignore slot clicks entirely.
      if (SystemOption.IsChinaBuild)
        return;
      if (go == null)
        return;

      CashShopSlot slot = go.GetComponent<CashShopSlot>();
      if (slot == null)
        return;

      // Only success is handled; no failure callback is passed.
      PurchaseUIUtils.TryPurchase(this,slot.productId,successResponse => {
        User.Instance.EventEarnCurrency(slot.gameObject,"10200000",slot.amount,true);

        UpdateCash();

        IgaworksUnity.IgaworksUnityWrapper.Adbrix.buy(slot.productId);

        OnPurchaseSuccess(successResponse,slot);
      },null);
    }

    protected virtual void OnPurchaseSuccess(ResponseBase successResponse,CashShopSlot slot) {

      PurchaseUIUtils.ShowAlertUI(L.Get("Purchase.Complete",true),new EventDelegate(() => {
        // After the alert, the login confirmation opens, and its callback closes the shop.
        PurchaseUIUtils.ShowConfirmLoginUI(new EventDelegate.Callback(this.OnClose));
      }));
    }
  }
}
