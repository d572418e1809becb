/*
 * Drives the adventure quest window for one quest mode. It fills and refreshes MainUI, and sends
 * help, partial-complete, complete and rescan requests to the server through ActionHelper
 * coroutines. Each request path sets StaticObjects.Instance.IsAdvDoingAction to true before its
 * coroutine starts and clears it once the response is handled, while UIManager's indicator is
 * shown for the same span. Successful responses replace User.Instance.AdvQuest, or single orders
 * in it and in the inherited info field, so the two stay in step. A per-second timer started in
 * onStart closes the window once the shared remaining time reaches zero.
 */
using Melvator;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Session;
using Melvator.Action;
using Melvator.GameAction;
using Melvator.GameAction.Adv;
using Melvator.Message;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.small;
using Melvator.UI.Screen;
using Melvator.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI.Large
{
  public class AdvMainUIHelperMine : AdvMainUIHelper
  {
    public AdvMainUIHelperMine(AdvMainUI ui, AdvInfo info)
            : base(ui, info)
    {
        }

    public override void onStart()
    {
        MainUI.SetBtnActive(true);
        MainUI.SetContainerRewardGuideLabel(true);
        MainUI.InitItems();
        MainUI.CheckCompleteStatus();
        // The timer coroutine runs on MainUI, so it stops when that component's GameObject is
        // destroyed.
        MainUI.StartCoroutine(QuestTimerCoroutine());
        Farm.Farm.Instance.AdvManager.SetIndicator(false);
    }

    /// <summary>
    /// Pushes the remaining time into the window once per second; if AdvRemainTime is already zero
    /// on entry, the loop body never runs and the window closes at once.
    /// </summary>
    private IEnumerator QuestTimerCoroutine()
    {
        while (Melvator.Util.StaticObjects.Instance.AdvRemainTime > 0)
        {
            MainUI.UpdateTime(Melvator.Util.StaticObjects.Instance.AdvRemainTime);
            yield return new WaitForSeconds(1f);
        }

        MainUI.OnClose();
        yield break;
    }

    /// <summary>
    /// Picks one of three panel states for the tapped order: a slot a friend already filled shows
    /// the helper's info, a completed own slot only hides the guide label, and an open slot shows
    /// its reward details and rechecks whether help can be asked.
    /// </summary>
    public override void onSelect(int index, bool isHelpCompleted)
    {
      AdvQuestPartInfo part = info.Orders[index];
      if (isHelpCompleted)
      {
        MainUI.InitContainerReward();
        MainUI.SetContainerRewardHelpedInfo(part, index);
      }
      else
      {
        if (part.IsCompleted)
        {
          MainUI.SetContainerRewardGuideLabel(false);
        }
        else
        {
          MainUI.SetContainerRewardEachInfo(index, part);
          MainUI.CheckHelpStatus();
        }
      }
    }

    public override void onHelp(int selectedIndex)
    {
      // A slot that already has help is ignored; otherwise the busy flag is raised before the
      // request starts, and both callbacks in HelpCoroutine lower it.
      if (info.IsHelpedSlot(selectedIndex))
        return;

      StaticObjects.Instance.IsAdvDoingAction = true;
      CoroutineManager.Instance.StartCoroutine(HelpCoroutine(selectedIndex));
    }

    IEnumerator HelpCoroutine(int index)
    {
      UIManager.Instance.ShowIndicator();
      // The server gets the quest id and slot joined by a colon, so AdvId 7 and slot 2 give "7:2";
      // PartlyCompleteCoroutine builds the same string to find the matching received help request.
      string helpParamValue = string.Format("{0}:{1}", info.AdvId, index);
      yield return new ActionHelper<ResponseAdvQuest>(new AdvHelpRequestAction(User.Instance.Context, helpParamValue) { GameObject = MainUI.gameObject }, false, false).StartCoroutine(delegate(ResponseAdvQuest response)
      {
        // The whole quest from the response replaces both the user's copy and this helper's info,
        // so later slot lookups see the helped state.
        User.Instance.AdvQuest = response.AdvQuest;
        this.info = User.Instance.AdvQuest;
        this.MainUI.SetSlotHelp(index);
        index = -1;

        MainUI.SetContainerRewardGuideLabel(true);
        StaticObjects.Instance.IsAdvDoingAction = false;
        UIManager.Instance.HideIndicator();
        return true;
      },
      delegate(ResponseAdvQuest response)
      {
        StaticObjects.Instance.IsAdvDoingAction = false;
        UIManager.Instance.HideIndicator();
        // A timed-out quest closes the window and counts as handled; any other failure returns
        // false.
        if (response.Result == ResultType.ExceedTimeLimit)
        {
          MainUI.OnClose();
          return true;
        }

        return false;
      });
    }

    public override void onComplete()
    {
      // While the airship is still moving, only an alert is shown and nothing is sent.
      if (Farm.Farm.Instance.AdvManager.AdvAirship.IsMoving)
      {
        UIManager.Instance.Open<AlertUI>().Show(L.Get("Adv.Wait.Come", true));
        return;
      }

      // Counts finished orders to choose the action: none finished offers a rescan, all finished
      // starts completion, and a partial count such as 2 of 3 falls through both branches and does
      // nothing.
      int completed = 0;
      for (int i = 0; i < info.Orders.Count; i++)
      {
        if (info.Orders[i].IsCompleted)
        {
          ++completed;
        }
      }

      if (completed <= 0)
      {
        CommonUI.Show(L.Get("Adv.Rescan.Title", true), L.Get("Adv.Rescan.Text", true), new EventDelegate(RescanCallback));
      }
      else if (completed >= info.Orders.Count)
      {
        StaticObjects.Instance.IsAdvDoingAction = true;
        CoroutineManager.Instance.StartCoroutine(CompleteCoroutine());
      }
    }

    /// <summary>
    /// Entry point for finishing the selected order with the given materials; BuyResourceUI is also
    /// handed this method after a shortfall, so a retry runs through the same path.
    /// </summary>
    public override void onPartlyCompleteCallback(Dictionary<string, int> material)
    {
      StaticObjects.Instance.IsAdvDoingAction = true;
      CoroutineManager.Instance.StartCoroutine(PartlyCompleteCoroutine(material));
    }

    private IEnumerator PartlyCompleteCoroutine(Dictionary<string, int> material)
    {
      UIManager.Instance.ShowIndicator();
      // The slot index is read once before the request, so both callbacks keep using it even if
      // the selection changes while waiting; the friend uid is always sent empty.
      int selectedIndex = MainUI.SelectedIndex;
      string friendUid = string.Empty;
      yield return new ActionHelper<ResponseAdvQuest>(
        new AdvPartlyCompleteAction(User.Instance.Context, selectedIndex, friendUid, info.AdvId, material) { GameObject = MainUI.gameObject },
        false,
        false).StartCoroutine(delegate(ResponseAdvQuest response)
      {
        // The index is bounds-checked against the response's order list before that order is
        // marked complete and copied into both the user's quest and info.
        if (response.AdvQuest != null && response.AdvQuest.Orders != null
        && 0 <= selectedIndex && selectedIndex < response.AdvQuest.Orders.Count && response.AdvQuest.Orders[selectedIndex] != null)
        {
          response.AdvQuest.Orders[selectedIndex].IsCompleted = true;
          response.AdvQuest.Orders[selectedIndex].HelpedUserInfo = response.UserInfo;
          User.Instance.AdvQuest.Orders[selectedIndex] = response.AdvQuest.Orders[selectedIndex];
          info.Orders[selectedIndex] = response.AdvQuest.Orders[selectedIndex];
        }

        // When the order was not already completed, any adventure help request carrying the same
        // "advId:slot" value gets the current user's id.
        if (response.IsAlreadyCompleted)
        {
          FloatingMessage.Create(L.Get("Adv.AlreadyCompleted", true), MainUI.gameObject);
        }
        else if (User.Instance.ReceivedHelpRequests != null)
        {
          string helpParamValue = string.Format("{0}:{1}", info.AdvId, selectedIndex);
          var target = User.Instance.ReceivedHelpRequests.Find(x => x.HelpRequestType == HelpRequestType.Adventure && x.HelpParamValue == helpParamValue);
          if (target != null)
          {
            target.UserId = User.Instance.UserId;
          }
        }

        // The third argument is true only when the server did not report the order as already
        // done, so an already-finished order is shown without that flag.
        MainUI.SetSlotInfo(selectedIndex, true, !response.IsAlreadyCompleted);
        MainUI.CheckCompleteStatus();
        MainUI.SetContainerRewardGuideLabel(true);
        return true;
      },
      delegate(ResponseAdvQuest response)
      {
        if (response.Result == ResultType.NotEnoughItem)
        {
          // On NotEnoughItem the shortfall is the order count minus what the user holds, so 10
          // needed and 4 owned gives 6, and a purchase popup is opened for that single item.
          var part = info.Orders[selectedIndex];
          Dictionary<string, int> list = new Dictionary<string, int>();
          list.Add(part.DataId, part.Count - User.Instance.GetItemCount(part.DataId));
          if (null != UIManager.Instance)
          {
            BuyResourceUI popup = UIManager.Instance.Open<BuyResourceUI>();
            if (popup != null)
            {
              popup.SetInfoWithoutAction(list, onPartlyCompleteCallback, null);
              popup.Show(list, string.Empty, string.Empty);
            }
          }

          return true;
        }
        else if (response.Result == ResultType.AlreadyCompleted || response.Result == ResultType.ExpiredPeriod)
        {
          FloatingMessage.Create(L.Get("Adv.AlreadyCompleted", true), MainUI.gameObject);

          // AlreadyCompleted with a valid order in the response takes the server's copy;
          // ExpiredPeriod marks the local order complete instead. In both cases the slot is then
          // shown as done, with false as its third argument.
          if (response.Result == ResultType.AlreadyCompleted &&
            response.AdvQuest != null && response.AdvQuest.Orders != null
          && 0 <= selectedIndex && selectedIndex < response.AdvQuest.Orders.Count && response.AdvQuest.Orders[selectedIndex] != null)
          {
            response.AdvQuest.Orders[selectedIndex].IsCompleted = true;
            response.AdvQuest.Orders[selectedIndex].HelpedUserInfo = response.UserInfo;
            info.Orders[selectedIndex] = response.AdvQuest.Orders[selectedIndex];
            User.Instance.AdvQuest.Orders[selectedIndex] = response.AdvQuest.Orders[selectedIndex];
            MainUI.CheckCompleteStatus();
          }
          else if (response.Result == ResultType.ExpiredPeriod)
          {
            info.Orders[selectedIndex].IsCompleted = true;
            info.Orders[selectedIndex].HelpedUserInfo = response.UserInfo;
          }

          MainUI.SetSlotInfo(selectedIndex, true, false);
          MainUI.SetContainerRewardGuideLabel(true);
          return true;
        }

        return false;
      });

      // Here the busy flag and indicator are cleared after the request coroutine ends, rather than
      // inside the callbacks as in HelpCoroutine.
      StaticObjects.Instance.IsAdvDoingAction = false;
      UIManager.Instance.HideIndicator();
      yield break;
    }

    private IEnumerator CompleteCoroutine()
    {
      UIManager.Instance.ShowIndicator();

      // Reward figures are read from the current quest before the request, because the success
      // callback replaces User.Instance.AdvQuest with the server's new state.
      string melvatorObjectId = MainUI.SelectedMelvator;
      AdvInfo quest = User.Instance.AdvQuest;
      MainUI.SetRewardInfo(quest.RewardExp, quest.RewardGameMoney, quest.RewardMelvatorPoint, new CountData { DataId = quest.RewardSpecial.DataId, Count = quest.RewardSpecial.Count }, quest.RewardMelvatorPointId);

      // Whether any slot got friend help is also decided before the request, for the review prompt
      // shown after a successful completion.
      bool isHelped = false;
      for (int j = 0; j < info.Orders.Count; j++)
      {
        if (info.IsHelpedSlot(j))
          isHelped = true;
      }

      yield return new ActionHelper<ResponseAdvQuest>(
        new AdvCompleteAction(User.Instance.Context, melvatorObjectId) { GameObject = MainUI.gameObject },
        false,
        false).StartCoroutine(delegate(ResponseAdvQuest response)
      {
        User.Instance.AdvQuest = response.AdvQuest;
        // The chosen entry in Qltons is replaced only when an id was chosen, the user owns it and
        // the server returned new data; only then are its exp, energy and reward shown.
        if (!string.IsNullOrEmpty(melvatorObjectId) && User.Instance.Qltons.ContainsKey(melvatorObjectId) && response.Melvator != null)
        {
          User.Instance.Qltons[melvatorObjectId] = response.Melvator;
          MainUI.SetMelvatorRewardInfo(response.Exp, response.Energy, response.Reward);
        }

        MainUI.SetEarnedLevel(response.EarnedLevel);

        MainUI.PlayTweenComplete(true);

        if (isHelped)
        {
              // 앱 추천 (카카오)
              Farm.Farm.Instance.TryToShowAppReviewDialogForKakao();
        }

        return true;
      },
      delegate(ResponseAdvQuest response)
      {
        // NotExistsModel shows an alert, ExceedTimeLimit closes the window, and both count as
        // handled; anything else returns false.
        if (response.Result == ResultType.NotExistsModel)
        {
          var popup = UIManager.Instance.Open<AlertUI>();
          if (popup != null)
          {
            popup.Show(L.Get("Need.Melvator.Home", true));
          }

          return true;
        }
        else if (response.Result == ResultType.ExceedTimeLimit)
        {
          MainUI.OnClose();
          return true;
        }

        return false;
      });

      StaticObjects.Instance.IsAdvDoingAction = false;
      UIManager.Instance.HideIndicator();
    }

    public void RescanCallback()
    {
        // Called from the rescan confirmation dialog that onComplete opens when no order is done.
        StaticObjects.Instance.IsAdvDoingAction = true;
        CoroutineManager.Instance.StartCoroutine(RescanCoroutine());
    }

    private IEnumerator RescanCoroutine()
    {
        UIManager.Instance.ShowIndicator();
        yield return new ActionHelper<ResponseAdvQuest>(
        new AdvAbortAction(User.Instance.Context) { GameObject = MainUI.gameObject }, 
        false, 
        false).StartCoroutine(delegate(ResponseAdvQuest response)
        {
            // The abort response's quest replaces the current one, and PlayTweenComplete runs with
            // false, unlike the true passed after a real completion.
            User.Instance.AdvQuest = response.AdvQuest;
            MainUI.PlayTweenComplete(false);
            StaticObjects.Instance.IsAdvDoingAction = false;
            UIManager.Instance.HideIndicator();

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
