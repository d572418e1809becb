/*
 * Drives the sell panel inside the item tooltip. Show loads the item and the player's stock, and
 * the plus and minus buttons change the quantity, repeating while held. Each change recomputes
 * price, labels and button states through ChangeValue. OnBtnSell closes the tooltip and may ask
 * for confirmation, then SellCallback sends the sell request with the current item, quantity and
 * price. itemData, itemCount, itemQuantity and itemPrice are the state these steps share, so Show
 * must run before any button handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.User;
using Melvator.Util;
using Melvator.Types;
using Melvator.UI.Screen;
using Melvator.UI.small;

using Melvator.Action;
using Melvator.Response;
using Melvator.Request;

namespace Melvator.UI.FloatingUI
{
  public class FloatingTooltipShop : MonoBehaviour
  {
    #region Field

    private int itemQuantity = 1;

    public UISprite IconItem;
    public UILabel LabelItem;
    public UILabel LabelDesc;

    public UILabel LabelAmountCount;
    public UILabel LabelPriceCount;

    public UIButton BtnSell;
    public UILabel LabelSell;

    public List<UIButton> Btns;

    public UITable PriceTable;

    Color Oncolor = new Color32(55, 130, 00, 255);
    Color Offcolor = new Color32(55, 130, 00, 60);

    #endregion
    /// <summary>
    /// Object the tooltip was opened on, passed to the sell action as its GameObject.
    /// </summary>
    private GameObject StorageUIObject;
    private int index = 0;

    ItemData itemData;
    int itemCount;
    int itemPrice;

    #region Public - Methods

    /// <summary>
    /// Resets quantity to 1 and price and count to 0 before looking up the item; an unknown id
    /// returns with the old labels still shown. Stock is read from the warehouse chosen for this
    /// item id, and ChangeValue then clamps the quantity to it.
    /// </summary>
    public void Show(GameObject obj, string itemId)
    {
      StorageUIObject = obj;
      itemCount = 0;
      itemQuantity = 1;
      itemPrice = 0;

      if (!ConstData.Instance.Item.TryGetValue(itemId, out itemData))
        return;

      string storageId = User.Instance.FindWarehouseId(itemId);

      Dictionary<string, int> storage = User.Instance.Warehouse[storageId].Storage;

      if (null != LabelItem)
        LabelItem.text = L.Item(itemId);

      if (null != LabelDesc)
      {
        string desc = null;
        switch (itemData.Type)
        {
        case ItemType.LivestockProduct:
        case ItemType.StorageExpansionMaterial:
        case ItemType.Logging:
            desc = L.Get(string.Format("Item.{0}.DESC", itemId));
          break;
        case ItemType.Jewel:
        case ItemType.Food:
        case ItemType.Product:
          desc = L.Get(string.Format("ItemType.{0}.Facility.{1}.DESC", itemData.Type.ToString(), itemData.FacilityId));
          break;
        default:
          desc = L.Get(string.Format("ItemType.{0}.DESC", itemData.Type.ToString()));
          break;
        }
        // Newlines are replaced by spaces, keeping the description on one line.
        LabelDesc.text = desc.Replace('\n', ' ');
      }

      UIHelper.SetItemIcon(IconItem, itemId, 0.65f, false);

      storage.TryGetValue(itemId, out itemCount);

      ChangeValue();
    }

    #endregion

    #region Event

    /// <summary>
    /// Prevents a second repeat routine from starting while one runs; releasing the button clears
    /// the flag, which ends the routine's loops.
    /// </summary>
    bool isChangingValue = false;
    public void OnChangeValueRelease()
    {
      isChangingValue = false;
    }

    public void OnChangeValuePress(GameObject btnObj)
    {
      if (!isChangingValue)
        StartCoroutine(ChangeValueRoutine(btnObj));
    }

    /// <summary>
    /// Holding a button applies one step at once, then repeats after 0.2 s and every 0.1 s after
    /// that. Steps 1 to 5 change the quantity by 1, steps 6 to 10 by 5, and later steps by 100. The
    /// loop ends on release or when ChangeValue disables the button at a limit.
    /// </summary>
    IEnumerator ChangeValueRoutine(GameObject btnObj)
    {
      if (null == btnObj)
        yield break;

      isChangingValue = true;

      UIButton btn = btnObj.GetComponent<UIButton>();

      float minInterval = 0.0001f;
      float interval = 0.2f;
      int delta = 1;

      int changeCount = 0;

      while (isChangingValue && btn.isEnabled)
      {
        ChangeValue(btnObj, delta);

        float waitTime = Mathf.Max(interval, minInterval);
        float time = 0;

        while (isChangingValue && time <= waitTime)
        {
          time += Time.deltaTime;

          yield return null;
        }

        ++changeCount;
        interval = 0.1f;
        if (changeCount < 5)
          delta = 1;
        else if (changeCount < 10)
          delta = 5;
        else
          delta = 100;
      }

      isChangingValue = false;
    }

    /// <summary>
    /// Show calls this without a button, so it only re-clamps and refreshes. The quantity stays
    /// between 1 and the owned count, except that owning none makes it 0, which disables selling.
    /// </summary>
    void ChangeValue(GameObject btnObj = null, int delta = 1)
    {
      int count = itemCount;

      if (null != btnObj)
      {
        string btnName = btnObj.name;
        switch (btnName)
        {
        case "AmountBtnMinus":
        case "AmountBtnPlus":
        {
          int value = (btnName == "AmountBtnMinus") ? -delta : delta;
          itemQuantity = Mathf.Clamp(itemQuantity + value, 1, count);
          break;
        }
        default:
          break;
        }
      }
      itemQuantity = Mathf.Min(itemQuantity, count);

      // The unit price is two fifths of GameMoneyMax using integer division: 50 gives 20 and 7
      // gives 2. The total is that price times the quantity.
      int gold = (itemData.GameMoneyMax * 2 / 5);
      itemPrice = gold * itemQuantity;

      if (null != LabelAmountCount)
        LabelAmountCount.text = string.Format("x{0}", itemQuantity);

      if (null != LabelPriceCount)
        LabelPriceCount.text = string.Format("{0}", itemPrice);

      if (null != PriceTable)
        PriceTable.Reposition();

      for (int i = 0; i < Btns.Count; ++i)
      {
        if (null != Btns[i])
          UpdateChangeButton(Btns[i].gameObject, count, ref itemData);
      }

      UpdateBtnSell();
    }

    /// <summary>
    /// Minus is enabled only above 1 and plus only below the owned count; disabling a button also
    /// stops a held button's repeat routine.
    /// </summary>
    void UpdateChangeButton(GameObject btnObj, int ownCount, ref ItemData itemData)
    {
      if (null == btnObj)
        return;

      UIButton btn = btnObj.GetComponent<UIButton>();
      if (null == btn)
        return;

      switch (btnObj.name)
      {
      case "AmountBtnMinus":
        btn.isEnabled = (1 < itemQuantity);
        break;
      case "AmountBtnPlus":
        btn.isEnabled = (itemQuantity < ownCount);
        break;
      }
    }

    void UpdateBtnSell()
    {
      if (null == BtnSell)
        return;

      // The button state is mirrored in the label outline: full alpha when enabled, faded when
      // disabled.
      BtnSell.isEnabled = (itemQuantity != 0);

      Color color = (BtnSell.isEnabled == true) ? Oncolor : Offcolor;

      if (null != LabelSell)
        LabelSell.effectColor = color;
    }

    #endregion

    #region CallBack

    /// <summary>
    /// The tooltip is hidden first. If CheckWillRemain returns false, the last-use prompt from
    /// CommonHelper receives SellCallback. Otherwise the three material types open a confirmation
    /// with name and quantity, and all other types sell at once.
    /// </summary>
    public void OnBtnSell()
    {
      FloatingUI.Instance.tooltip.Hide();

      string lastUseError = null;
      if(User.Instance.CheckWillRemain(itemData.Id, itemQuantity, true, out lastUseError) == false)
      {
        CommonHelper.ShowLastUse(lastUseError, new EventDelegate(SellCallback));
      }
      else
      {
        // 판매 전 한번 더 확인
        if(itemData.Type == ItemType.LandExpansionMaterial || itemData.Type == ItemType.StorageExpansionMaterial || itemData.Type == ItemType.Logging)
        {
          ConfirmUI popup = UIManager.Instance.Open<ConfirmUI>();
          if(popup != null)
          {
            popup.Text = L.Format("Tooltip.Shop.Confirm", L.Item(itemData.Id), itemQuantity);

            popup.okCallback = new EventDelegate(() =>
            {
              SellCallback();
            });
          }
        }
        else
          SellCallback();
      }
    }

    /// <summary>
    /// Starts the sell routine on the FloatingUI singleton, so it does not depend on this component
    /// staying active once the tooltip is hidden.
    /// </summary>
    public void SellCallback()
    {
      FloatingUI.Instance.StartCoroutine(SellCoroutine());
    }

    /// <summary>
    /// Sends the item id, quantity and price last computed by ChangeValue; the second response
    /// handler shows the result as a floating message over this panel.
    /// </summary>
    IEnumerator SellCoroutine()
    {
      var helper = new ActionHelper<ResponseBase>(new FloatingTooltipSellAction(User.Instance.Context, itemData.Id, itemQuantity, itemPrice)
      {
        GameObject = StorageUIObject
      });

      yield return helper.StartCoroutine((response) =>
      {
        return true;
      },
      (response) =>
      {
        FloatingMessage.Create(helper.Response.Result, gameObject);
        return false;
      },
      false);
    }
    #endregion
  }
}
