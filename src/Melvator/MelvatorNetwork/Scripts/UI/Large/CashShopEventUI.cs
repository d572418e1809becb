/*
 * Extends the cash shop with an event panel showing a bonus ticket count, a required count read
 * from settings, the event's remaining time and a reward button. The reward button turns on once
 * enough tickets are held. ShowCashShop calls the base refresh and then fills the panel. Purchases
 * that earn tickets and claimed rewards both end by calling it again, so the panel shows the new
 * balance. RequestBonusReward sends a claim action and shows the items the server returns, and the
 * info button stays disabled until the opening scale tween reports it has finished.
 */
using UnityEngine;
using System.Collections;

using Melvator.Farm;
using Melvator.Util;
using Melvator.IAP;
using Melvator.Response;
using Melvator.UI.small;
using Melvator.UI.Slot;
using Melvator.Types;
using Melvator.UnityUtils;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Struct;
using Melvator.Data;
using IgaworksUnity;
namespace Melvator.UI.Large {
  public class CashShopEventUI:CashShopUI {
    public GameObject CashShopEventWidget;
    public UILabel LabelEventDesc;
    public UILabel LabelBonusTicketCount;
    public UILabel LabelCashShopEventTime;
    public UILabel LabelBonusTicketRequireCount;
    public UIButton BtnBonusTicketReward;
    public GameObject EffectRewardBtn;
    public UIButton BtnInfo;
    public UILabel LabelReward;

    int CashShopEventRequireCount;

    protected void Awake() {
      // Falls back to 0 when the setting is missing.
      this.CashShopEventRequireCount = SettingData.GetSettingValueAsInteger("CashShopEventRequireCount",0);
      this.BtnInfo.isEnabled = false;
    }


    protected override void OnPurchaseSuccess(ResponseBase successResponse,CashShopSlot slot) {
      // A purchase that earned tickets shows a ticket reward popup in place of the base
      // purchase-complete alert and login prompt.
      if (successResponse.EventEarnedCashShopBonusTicket > 0) {
        PurchaseUIUtils.ShowRewardReceiveUI(new DataInfo {
          ObjectType = Types.ObjectType.Currency,
            DataId = "10800000",
            Count = successResponse.EventEarnedCashShopBonusTicket
        },"Event.CashShop.Bonus.Title","Event.CashShop.Bonus.Text");

        // Refreshes the balance labels, slots and event panel after the grant.
        this.ShowCashShop();
      }
      else {
        base.OnPurchaseSuccess(successResponse,slot);
      }
    }

    protected override void ShowCashShop() {
      base.ShowCashShop();
      if (this.CashShopEventWidget != null) {
        // The whole panel hides while the event is closed, and the labels below are then left as
        // they were.
        var active = User.Instance.EventState.IsOpenEvent(Types.EventType.CashShop);
        this.CashShopEventWidget.SetActive(active);
        if (active) {
          if (this.LabelBonusTicketCount != null)
            this.LabelBonusTicketCount.text = User.Instance.Info.CashShopBonusTicket.ToString();
          if (this.LabelBonusTicketRequireCount != null)
            this.LabelBonusTicketRequireCount.text = string.Format(L.Get("Event.CashShop.BonusTicket.RequireCount",true),this.CashShopEventRequireCount);
          if (this.LabelEventDesc != null)
            this.LabelEventDesc.text = string.Format(L.Get("Event.CashShop.Desc",true),
              L.Item(SettingData.GetSettingValue("CashShopEventRewardId",null)));
          var eventStatus = User.Instance.EventState.GetOpenEvent(Types.EventType.CashShop);
          // Remaining time is end minus now; for example, an EndAt of 1000 with a current
          // timestamp of 400 passes 600 to Timer.ToString.
          if (this.LabelCashShopEventTime != null)
            this.LabelCashShopEventTime.text = Timer.ToString(eventStatus.EndAt - Timer.GetTimestamp());
          // Uses the same currency id as the popup in OnPurchaseSuccess, compared against the
          // required count. The result drives the button, the glow effect and the label outline
          // together.
          var isEnoughBonusTicket = User.Instance.CheckCurrency("10800000",this.CashShopEventRequireCount);
          if (this.BtnBonusTicketReward != null)
            this.BtnBonusTicketReward.isEnabled = isEnoughBonusTicket;
          if (this.EffectRewardBtn != null)
            this.EffectRewardBtn.SetActive(isEnoughBonusTicket);

          if (this.LabelReward != null)
            this.LabelReward.effectColor = isEnoughBonusTicket ? RewardBtnLabelEnabledOutlineColor : RewardBtnLabelDisabledOutlineColor;
        }
      }
    }

    /// <summary>
    /// Outline colors for the reward label when the button is enabled and when it is disabled.
    /// </summary>
    static readonly Color RewardBtnLabelEnabledOutlineColor = new Color(0.73333335f,0.36078432f,0.0f);
    static readonly Color RewardBtnLabelDisabledOutlineColor = new Color(0.90588236f,0.70980394f,0.52156866f);

    protected override void InitSlotEvent(CashShopSlot slot,CashShopData item,int index) {
      base.InitSlotEvent(slot,item,index);
      // Runs after the base so the event icon is set first; the ticket count is written only on
      // slots that have an event panel.
      if (slot.CashShopEventPanel != null && slot.LabelBonusTicketCount != null)
        slot.LabelBonusTicketCount.text = item.BonusTicket.ToString();
    }

    public void RequestBonusReward() {
      StartCoroutine(RewardCoroutine());
    }

    IEnumerator RewardCoroutine() {
      UIManager.Instance.ShowIndicator();
      var helper = new ActionHelper<ResponseBase>(
        new Melvator.GameAction.Event.CashShopGetRewardAction(User.Instance.Context,GameSettings.Locale) { GameObject = gameObject }
      );

      yield return helper.StartCoroutine(response => {
        UIManager.Instance.HideIndicator();
        List<DataInfo> rewardList = new List<DataInfo>();
        // Only the items the response lists under EventEarnedItem are shown.
        rewardList.AddRange(response.EventEarnedItem);
        var ui = UIManager.Instance.Open<global::Melvator.UI.Medium.RewardReceiveUI>();

        if (ui != null) {
          ui.Show(rewardList,"Event.CashShop.Reward.Title","Event.CashShop.Reward.Text");
        }
        this.ShowCashShop();
        return true;
      },response => {
        UIManager.Instance.HideIndicator();
        // NotEnoughItem gets its own alert and returns true; any other failure returns false.
        if (response.Result == ResultType.NotEnoughItem) {
          var ui = UIManager.Instance.Open<global::Melvator.UI.small.AlertUI>();
          if (ui != null) {
            ui.Show(L.Get("Event.NewYear.Reward.Failed",true));
          }
          return true;
        }
        return false;
      });
    }

    public void OnInfo() {
      // Closes this shop before opening SpecialBonusUI.
      OnClose();
      UIManager.Instance.Open<SpecialBonusUI>();
    }

    public void OnShowTweenScaleFinished() {
      // Re-enables the button disabled in Awake; nothing else in this class enables it.
      this.BtnInfo.isEnabled = true;
    }


  }

}
