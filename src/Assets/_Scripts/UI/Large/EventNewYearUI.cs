/*
 * Shows a new-year collection event: the owned count of each collectible character, and a button
 * to claim the completion reward. Index i of Icon and LabelOwnCount pairs with key i in
 * User.Instance.EventNewYear. OnReward first checks locally that every required index holds at
 * least one, then asks the server. On success it stores the returned counts, redraws the status,
 * adds a facility reward through EarnDeco and opens a reward popup.
 */
using UnityEngine;
using System.Collections.Generic;

using Melvator.UI.Screen;
using Melvator.Farm;
using Melvator.Util;
using Melvator.Network;
using Melvator.Data;
using Melvator.UI.small;
using Melvator.Action;

namespace Melvator.UI.Large
{
    public class EventNewYearUI : UIBase
    {
        public List<UISprite> Icon;
        public List<UILabel> LabelOwnCount;

        public UILabel LabelCompleteCount;

        #region UI Control

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        #endregion

        #region Unity Method

        void Start()
        {
            // 스크립트 구조가 잘못되었습니다(?)
            if (LabelOwnCount == null || LabelOwnCount.Count <= 0 ||
                Icon == null || Icon.Count <= 0 ||
                Icon.Count != LabelOwnCount.Count)
            {
                OnClose();
                return;
            }

            ShowStatus();
        }

        #endregion

        #region Event Method

        void ShowStatus()
        {
            Dictionary<int, int> ownCountDic = User.Instance.EventNewYear;
            for (int i = 0; i < LabelOwnCount.Count; i++)
            {
                // A null dictionary or a missing key counts as 0, and a count of 0 dims the icon
                // to 0.35 alpha.
                int count = (ownCountDic != null && ownCountDic.ContainsKey(i)) ? ownCountDic[i] : 0;

                Icon[i].alpha = (count > 0) ? 1.0f : 0.35f;
                LabelOwnCount[i].text = string.Format("{0}{1}", count, L.Get("Unit.Count", true));
            }
        }

        public void OnReward()
        {
            // The number of required characters comes from the "EventNewYearCharacterCount"
            // setting, with a default of 12. Keys 0 through that number minus 1 are checked,
            // regardless of how many icons the layout has.
            int maxEventCharNum = SettingData.GetSettingValueAsInteger("EventNewYearCharacterCount", 12);
            Dictionary<int, int> ownCountDic = User.Instance.EventNewYear;
            for (int i = 0; i < maxEventCharNum; ++i)
            {
                // The first index that is missing or below one shows the failure alert and stops,
                // so no request is sent.
                if (ownCountDic == null || !ownCountDic.ContainsKey(i) || ownCountDic[i] <= 0)
                {
                    AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
                    if (alertUI != null)
                        alertUI.Show(L.Get("Event.NewYear.Reward.Failed", true));
                    return;
                }
            }

            StartCoroutine(OnRewardCoroutine());
        }

        System.Collections.IEnumerator OnRewardCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            var action = new Melvator.GameAction.Event.NewYearGetRewardAction(User.Instance.Context) { GameObject = gameObject };
            ActionHelper<global::Melvator.Response.ResponseEventNewYear> helper = new ActionHelper<global::Melvator.Response.ResponseEventNewYear>(action, false);
            yield return helper.StartCoroutine((response) =>
            {
                UIManager.Instance.HideIndicator();

                // The server's counts and completion count replace the local ones before the
                // status is redrawn.
                User.Instance.EventNewYear = response.EventNewYear;
                User.Instance.EventNewYearCompleteCount = response.EventNewYearCompleteCount;
                ShowStatus();

                // earn reward reward
                if ((Types.ObjectType)response.Reward.ObjectType == Types.ObjectType.Facility)
                {
                    User.Instance.EarnDeco(response.Reward.DataId, response.Reward.Count);
                }

                List<Struct.DataInfo> rewards = new List<Struct.DataInfo>();
                rewards.Add(response.Reward);

                var rewardUI = UIManager.Instance.Open<Melvator.UI.Medium.RewardReceiveUI>();
                if (rewardUI != null)
                {
                    rewardUI.Show(rewards, "Event.NewYear.Reward.Title", "Event.NewYear.Reward.Text");
                }

                return true;
            }
            , (response) =>
            {
                UIManager.Instance.HideIndicator();
                // A NotEnoughItem result shows the same alert as the local check and returns true.
                // Any other failure returns false to the ActionHelper.
                if (response.Result == Types.ResultType.NotEnoughItem)
                {
                    var alertUI = UIManager.Instance.Open<AlertUI>();
                    if (alertUI != null)
                        alertUI.Show(L.Get("Event.NewYear.Reward.Failed", true));

                    return true;
                }

                return false;
            }
            , false);
        }

        #endregion
    }
}
