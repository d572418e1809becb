/*
 * Shows the adventure ranking. On start it asks the server for the full list, fills a recycled
 * scroll list from it and shows the player's own rank in a separate slot. The scroll list starts
 * empty and is sized only after the response arrives, with SetSlot binding each visible row to
 * rankInfo by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Melvator;
using Melvator.Action;
using Melvator.GameAction;
using Melvator.GameAction.Adv;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Slot;
using Melvator.Response;
using Melvator.Message;
using Melvator.Struct;

namespace Melvator.UI.Large
{
  public class AdvRankUI : UIBase
  {
    private const int EffectMargin = 46;

    public AdvRankSlot MyRankSlot;
    public UILabel LabelMyScore;
    public UISprite EffectLabelMyScore;
    public GameObject LabelNoList;
    public GameObject LabelError;

    public ScrollList List;
    private List<AdvRankInfo> rankInfo;

    public void OnClose()
    {
      UIManager.Instance.Close(this, string.Empty);
    }

    IEnumerator Start()
    {
      MyRankSlot.gameObject.SetActive(false);

      List.ConsiderChildrenBounds = false;
      // Starting with zero rows means SetSlot is not called before rankInfo is filled.
      List.Init(0, SetSlot, Vector3.zero);

      yield return null;

      LabelNoList.SetActive(false);
      LabelError.SetActive(false);

      // 전체 랭킹 조회 요청.
      UIManager.Instance.ShowIndicator();

      yield return new ActionHelper<ResponseAdvRank>(
        new AdvFetchRankAction(User.Instance.Context) { GameObject = this.gameObject },
        false,
        false).StartCoroutine(delegate(ResponseAdvRank response)
      {
        UIManager.Instance.HideIndicator();

        rankInfo = response.RankList;

        UserPartInfo user = new UserPartInfo(User.Instance, false);
        AdvRankInfo mine = new AdvRankInfo(response.MyScore, response.MyRank, user);
        MyRankSlot.SetSlot(mine);
        MyRankSlot.gameObject.SetActive(true);

        // The glow behind the score label is sized from the label's width, so a width of 60 gives
        // 60 * 2 + 46 = 166.
        EffectLabelMyScore.height = this.LabelMyScore.width * 2 + EffectMargin;

        // A null or empty list shows the no-list label and leaves the scroll list at zero rows.
        if (null == rankInfo || 0 >= rankInfo.Count)
        {
          LabelNoList.SetActive(true);
        }
        else
        {
          List.UpdateData(rankInfo.Count);
        }

        return true;
      },
      delegate(ResponseAdvRank response)
      {
        UIManager.Instance.HideIndicator();
        LabelError.SetActive(true);
        return false;
      });
    }

    void SetSlot(ScrollListItem item, int index)
    {
      AdvRankSlot rankSlot = item as AdvRankSlot;
      rankSlot.SetSlot(rankInfo[index]);
    }
  }
}
