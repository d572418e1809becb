/*
 * Waiting screen shown while the airship is away on an adventure. It lists the distinct items the
 * next quest will ask for, counts down the shared remaining time each second along with the cash
 * price to skip it, and lets the player pay to bring the airship back early. When the countdown
 * reaches zero every UI is closed; a successful dash calls the airship back and closes only this
 * screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Melvator;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Session;
using Melvator.Action;
using Melvator.GameAction.Adv;
using Melvator.Message;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.Util;

namespace Melvator.UI.Large
{
  public class AdvWaitUI : UIBase
  {
    public UIGrid GridNextItem;
    public List<UISprite> NextItems;
    public UILabel LabelRemainTime;
    public UILabel LabelCashPrice;
    public UILabel LabelInstantComplete;
    public GameObject BtnDash;
    public GameObject LabelBtnComplete;
    public GameObject LabelBtnInComplete;

    public void OnClose()
    {
      UIManager.Instance.Close(this, string.Empty);
    }

    IEnumerator Start()
    {
      AdvInfo quest = User.Instance.AdvQuest;
      // The previous quest counts as a success when it paid completion points or a special reward,
      // and that choice picks one of the two button labels.
      bool isPrevQuestSuccess = (quest.RewardQPComplete > 0 || quest.RewardSpecialComplete != null);
      LabelBtnComplete.SetActive(isPrevQuestSuccess);
      LabelBtnInComplete.SetActive(!isPrevQuestSuccess);

      List<string> items = new List<string>();

      // Collects distinct item ids in first-seen order, so orders A, B, A, C give A, B, C; ids
      // beyond the number of sprites are not shown, and unused sprites are hidden.
      for (int i = 0; i < quest.Orders.Count; i++)
      {
        if (!items.Contains(quest.Orders[i].DataId))
          items.Add(quest.Orders[i].DataId);
      }

      for (int i = 0; i < NextItems.Count; i++)
      {
        NextItems[i].gameObject.SetActive(i < items.Count);
        if (i < items.Count)
        {
          UIHelper.SetItemIcon(NextItems[i], items[i]);
        }
      }

      GridNextItem.Reposition();

      yield return null;

      while (StaticObjects.Instance.AdvRemainTime > 0)
      {
        var remainTime = StaticObjects.Instance.AdvRemainTime;
        LabelRemainTime.text = Timer.ToString(remainTime);
        // The skip price comes from the seconds left; a price of zero swaps the cash label for the
        // instant-complete label.
        int cashAmount = Calculator.TimeToCashValue((int)remainTime);
        LabelCashPrice.gameObject.SetActive(cashAmount > 0);
        LabelInstantComplete.gameObject.SetActive(!(cashAmount > 0));
        if (cashAmount > 0)
        {
          LabelCashPrice.text = cashAmount.ToString();
        }
        yield return new WaitForSeconds(1f);
      }

      UIManager.Instance.CloseAll();
    }

    public void RefreshBg(UITweener tween)
    {
      // NOTE: 심심해서 모래언덕 배경 좌우로 돌고있음.
      if (null == tween)
      {
        return;
      }

      // Each time the tween ends, a start point at or left of x 420 is moved 1470 to the right, so
      // 400 becomes 1870, and the duration doubles each time this happens; the background then
      // jumps to the start and replays.
      TweenPosition tp = tween as TweenPosition;
      Vector3 pos = tp.from;
      if (pos.x <= 420)
      {
        tp.from = new Vector3(pos.x + 1470, pos.y, pos.z);
        tp.duration *= 2;
      }

      Transform tf = tween.gameObject.transform;
      tf.localPosition = new Vector3(tp.from.x, tf.localPosition.y, tf.localPosition.z);
      tp.ResetToBeginning();
      tp.PlayForward();
    }

    public void OnDash()
    {
      if (Farm.Farm.Instance.AdvManager.AdvAirship.IsMoving)
      {
        var popup = UIManager.Instance.Open<Melvator.UI.small.AlertUI>();
        if (null != popup)
        {
          popup.Show(L.Get("Adv.Wait.Leave", true));
        }

        return;
      }

      AdvDashUI popup2 = UIManager.Instance.Open<AdvDashUI>();
      if (popup2 != null)
      {
        popup2.Show(new EventDelegate(OnDashCallback));
      }

      // The quest list is refreshed whether or not the popup opened.
      FarmUI.Instance.questList.UpdateAdv();
    }

    private void OnDashCallback()
    {
      StaticObjects.Instance.IsAdvDoingAction = true;
      StartCoroutine(OnDashCoroutine());
    }

    private IEnumerator OnDashCoroutine()
    {
      UIManager.Instance.ShowIndicator();
      long now = Timer.GetTimestamp();
      // Seconds sent to the server are the quest's StartedAt minus now, so 1000 and 940 give 60.
      int remains = (int)(User.Instance.AdvQuest.StartedAt - now);
      yield return new ActionHelper<ResponseAdvQuest>(
        new AdvInstanceCallAction(User.Instance.Context, remains) { GameObject = this.gameObject },
        false,
        false).StartCoroutine(delegate(ResponseAdvQuest response)
      {
        StaticObjects.Instance.IsAdvDoingAction = false;
        UIManager.Instance.HideIndicator();

        Farm.Farm.Instance.AdvManager.AdvAirship.Come();
        OnClose();

        return true;
      },
      delegate(ResponseAdvQuest response)
      {
        StaticObjects.Instance.IsAdvDoingAction = false;
        UIManager.Instance.HideIndicator();

        return false;
      });
    }
  }
}
