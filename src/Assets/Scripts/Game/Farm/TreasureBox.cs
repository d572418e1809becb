/*
 * Handles a click on a farm treasure box, allowing only one request per activation. Above level
 * zero it opens a choice UI whose two callbacks send the treasure-box action, one as a cancel. At
 * level zero it sends the action straight away. On success it stores the reward, shows the result
 * UI, hides the box and removes it from the terrain. The result UI callback then plays the earn
 * effect and destroys the object, while a failed response re-enables clicking.
 */
using Melvator.Action;
using Melvator.Core.UI;
using Melvator.GameAction.User;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using UnityEngine;

namespace Melvator.Farm
{
  public class TreasureBox : Facility
  {
    private DataInfo reward;
    private int rewardEarnedLevel;

    /// <summary>
    /// Guard against duplicate requests; it is cleared on click and set back only by the failure
    /// callback.
    /// </summary>
    private bool isActivated = true;

    /// <summary>
    /// 클릭 이벤트
    /// </summary>
    void OnClick()
    {
      if (!Tutorial.Tutorial.Instance.IsEnable(this) || Farm.Instance.EditModeMgr.IsOnEditMode())
        return;

      if (!isActivated)
        return;

      isActivated = false;

      var level = Model.Level;
      if (level > 0)
      {
        var boundUI = UIManager.Instance.Open<TreasureBoxUI>();
        if (boundUI != null)
        {
          boundUI.Show(level, new EventDelegate(() => OpenBoxCoroutine(false)), new EventDelegate(() => OpenBoxCoroutine(true)));
        }
      }
      else
      {
        OpenBoxCoroutine(false);
      }
    }

    private void OpenBoxCoroutine(bool isCancel)
    {
      // Saved before the request so the terrain removal after the response uses the position from
      // click time.
      var prevCol = Col;
      var prevRow = Row;
      var action = new GetTreasureBoxAction(User.Instance.Context, isCancel);
      action.GameObject = gameObject;
      var helper = new ActionHelper<Response.ResponseTreasureBox>(action);
      helper.StartCoroutine(response =>
      {
        // Kept in fields because ShowEvent reads them later, from the result UI callback.
        reward = response.Reward;
        rewardEarnedLevel = response.EarnedLevel;

        if (reward != null)
        {
          var resultUI = UIManager.Instance.Open<TreasureBoxResultUI>();
          if (resultUI != null)
          {
            resultUI.Show(reward, obj =>
            {
              ShowEvent(obj);
            });
          }
        }

        // Runs even when no reward came back, but Destroy is only called from ShowEvent.
        gameObject.SetActive(false);
        Farm.Instance.Terrain.RemoveFacility(this.ObjectId, prevCol, prevRow);
        return true;
      },
      response =>
      {
        // The request failed, so the box can be clicked again.
        isActivated = true;
        return false;
      });
    }

    private void ShowEvent(GameObject obj)
    {
      if (reward != null)
      {
        var user = User.Instance;
        switch (reward.ObjectType)
        {
          case ObjectType.Item:
            user.EventEarnItem(obj, reward.DataId, reward.Count);
            break;

          case ObjectType.Cash:
            // Cash is reported as a currency with this fixed ID instead of reward.DataId.
            user.EventEarnCurrency(obj, "10200000", reward.Count, true);
            break;

          case ObjectType.Currency:
            user.EventEarnCurrency(obj, reward.DataId, reward.Count, true);
            break;

          case ObjectType.Exp:
            user.EventEarnExp(obj, reward.Count, rewardEarnedLevel);
            break;

          // No earn effect here, but the object is still destroyed below.
          case ObjectType.Various:
            break;
        }
      }

      Destroy(gameObject);
    }
  }
}
