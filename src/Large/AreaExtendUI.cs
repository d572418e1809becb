/*
 * Confirms expanding the farm into a new area. It shows the materials the next expansion step
 * needs against what the player holds, enables the button only when none falls short, and sends
 * the expand request. Tapping a material offers to buy its shortfall with cash. Every ItemEarn
 * event re-runs Show with the stored area id, so counts and the button refresh after a purchase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Melvator;
using Melvator.GameEvent;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.GameAction.Area;
using Melvator.Response;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;

namespace Melvator.UI.Large
{
  public class AreaExtendUI : UIBase
  {
    public UILabel LabelTitle;
    public UILabel LabelBtn;
    public UILabel LabelExtend;
    public UIButton BtnExtend;
    public GameObject Materials;

    /// <summary>
    /// Set by Show and read by OnExtend; it turns false once any listed material falls short.
    /// </summary>
    private bool extendable;
    private string areaId;
    private int numOfExpand;

    public void OnClose()
    {
      UIManager.Instance.Close(this, string.Empty);
    }

    public void Show(string areaId)
    {
      try
      {
        LabelTitle.text = L.Get("Title.AreaExtend", true);
        this.areaId = areaId;
        // The unlock table is keyed by the expansion number, so with two areas already expanded,
        // row 3 is used.
        numOfExpand = User.Instance.Area.ExpandedAreas.Count + 1;
        FarmAreaUnlockData unlock = ConstData.Instance.FarmAreaUnlock[numOfExpand];
        var needs = unlock.Materials;

        MaterialSlot[] slots = Materials.GetComponentsInChildren<MaterialSlot>();
        extendable = true;
        // Slots are filled up to the material count; the loop hides the first slot past it and
        // stops there.
        for (int i = 0, cnt = slots.Length; i < cnt; i++)
        {
          MaterialSlot slot = slots[i];
          slot.gameObject.SetActive(i < needs.Count);
          if (i >= needs.Count)
          {
            break;
          }

          CountData need = needs[i];
          int amount = User.Instance.GetItemCount(need.DataId);
          slot.Init(need.DataId, amount, need.Count);
          if (amount < need.Count)
          {
            extendable = false;
          }
        }

        LabelExtend.text = L.Get("AreaExtend", true);
        LabelBtn.text = extendable ? L.Get("Btn.Extend", true) : L.Get("Btn.Ok", true);
        // The same green is used with alpha 255 when enabled and 60 when not.
        LabelBtn.effectColor = extendable ? new Color32(55, 130, 0, 255) : new Color32(55, 130, 0, 60);
        BtnExtend.isEnabled = extendable;
      }
      catch (System.Exception)
      {
        // Any exception while reading the tables or slots, such as a missing unlock row, closes
        // the window.
        this.OnClose();
      }
    }

    public void OnExtend()
    {
      // When not extendable, the button reads Ok, so pressing it only closes the window.
      if (!extendable)
      {
        // 재화가 부족하니깐.
        OnClose();
        return;
      }

      StartCoroutine(ExtendAsync());
    }

    private IEnumerator ExtendAsync()
    {
      yield return new ActionHelper<ResponseBase>(
          new AreaExpandAction(User.Instance.Context, areaId) { GameObject = this.gameObject },
          false,
          false).StartCoroutine(delegate(ResponseBase response)
      {
        // The local farm is expanded only after the server accepts; a failure also closes the
        // window.
        Farm.Farm.Instance.AreaManager.ExpandArea(areaId);
        OnClose();
        return true;
      },
      delegate(ResponseBase response)
      {
        OnClose();
        return false;
      });

      yield break;
    }

    public void OnBuyResource(GameObject go)
    {
      UISprite sprite = go.GetComponent<UISprite>();
      if (null != sprite)
      {
        // The sprite name is used as the item id, and the needed count comes from the same unlock
        // row Show used.
        string dataId = sprite.spriteName;
        int currAmount = User.Instance.GetItemCount(dataId);
        int needAmount = 0;
        FarmAreaUnlockData unlock = ConstData.Instance.FarmAreaUnlock[numOfExpand];
        foreach (var need in unlock.Materials)
        {
          if (need.DataId == dataId)
          {
            needAmount = need.Count;
            break;
          }
        }
        ItemData item = ConstData.Instance.Item[dataId];
        // Cash cost is the item's instant price times the shortfall, so a price of 5 with 10
        // needed and 7 owned costs 15.
        var totalCashAmount = item.InstantCash * (needAmount - currAmount);
        
        if (!CashHelper.GetHelper().CheckCash(User.Instance, totalCashAmount))
        {
          CashShopUI.OpenCashShop(callback: null, label: "area_extend_item");
          OnClose();
        }
        else
        {
          BuyResourceUI popup = UIManager.Instance.Open<BuyResourceUI>();
          if (popup != null)
          {
            popup.Show(dataId, needAmount - currAmount, "AreaExtend");
          }
        }
      }
    }

    void Start()
    {
      // The subscription is removed in OnDestroy.
      GameEvent.GameEvent.ItemEarn += OnItemEarn;
    }

    void OnDestroy()
    {
      GameEvent.GameEvent.ItemEarn -= OnItemEarn;
    }

    void OnItemEarn(object sender, ItemEventArgs e)
    {
      // Re-running Show recounts materials and re-evaluates the button after items arrive.
      Show(areaId);
    }

    public void OpenExtendMaterialInfoUI()
    {
      OnClose();
      UIManager.Instance.Open<ExtendMaterialInfoUI>();
    }
  }
}
