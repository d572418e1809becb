using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.EventQuest;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.UI.Large
{
    /// <summary>
    /// The weekly event quest: its story, its missions done one after the other (submit items, or complete a mission
    /// once its progress is reached), the final reward and the time left. Sends the weekly event quest actions.
    /// </summary>
    public class EventQuestWeeklyUI : UIBase
    {
        public Transform Portraits;
        public GameObject BtnStory;
        public UILabel LabelTimeLeft;
        public UIScrollView MissionScrollView;
        public UIGrid MissionGrid;
        public GameObject MissionSlotTemplate;
        public List<UISprite> RewardIcons;
        public List<UILabel> RewardLabels;
        public UILabel LabelRewardBtn;
        public UIButton BtnReward;

        private List<EventQuestWeeklySlot> missionSlots = new List<EventQuestWeeklySlot>();
        private int missionIdx = 0;

        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        IEnumerator Start()
        {
            EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
            if (null == info || null == info.Missions)
            {
                Close();
                yield break;
            }

            BtnStory.SetActive(info.Story != null && info.Story.Count > 0);

            string playerPrefKey = string.Format("{0}.EventQuestWeekly.{1}", User.Instance.UserId, info.Id);
            if (info.Story != null && info.Story.Count > 0 && 0 == PlayerPrefs.GetInt(playerPrefKey, 0))
            {
                PlayerPrefs.SetInt(playerPrefKey, 1);
                ShowStory();
                yield break;
            }

            UpdateInfo();
            InitMissions();
            UpdateMissions();

            yield return null;

            MissionScrollView.ResetPosition();

            while (null != User.Instance.EventQuestWeekly)
            {
                LabelTimeLeft.text = StaticObjects.Instance.EventQuestWeeklyRemainTimeStr;

                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Plays the weekly story, then comes back to this screen.
        /// </summary>
        public void ShowStory()
        {
            EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
            if (null == info || null == info.Story || 0 >= info.Story.Count)
            {
                return;
            }

            Close();

            StoryUI storyUI = UIManager.Instance.Open<StoryUI>();
            if (null != storyUI)
            {
                storyUI.Story = info.GetStoryDict();
                storyUI.Show(info.Story[0].Id);
            }

            UIManager.Instance.Push<EventQuestWeeklyUI>();
        }

        #region Submit

        /// <summary>
        /// Submit button of the current mission: pick how many items to hand in.
        /// </summary>
        public void Submit()
        {
            EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
            if (null == info)
            {
                ShowExpired();
                return;
            }

            int idx = info.GetCurrentStep();
            if (idx >= info.Missions.Count)
            {
                return;
            }

            QuestMissionData mission = info.Missions[idx];
            int left = mission.Count - info.GetProgress(idx);
            int have = User.Instance.GetItemCount(mission.ParamId);

            missionIdx = idx;

            if (0 < have)
            {
                var ui = UIManager.Instance.Open<EventQuestSubmitSelectUI>();
                if (null != ui)
                {
                    ui.Show(SubmitSelectCallback, mission.ParamId, (left < have) ? left : have / 2);
                    ui.MaxCount = Mathf.Min(left, have);
                }
            }
            else
            {
                Close();
                CommonHelper.MoveToFacility(mission.ParamId, true);
            }
        }

        private void SubmitSelectCallback(string itemId, int count)
        {
            if (0 >= count)
            {
                return;
            }

            StartCoroutine(SubmitCoroutine(itemId, count));
        }

        private IEnumerator SubmitCoroutine(string itemId, int count)
        {
            UIManager.Instance.ShowIndicator();

            var helper = new Melvator.Action.ActionHelper<ResponseQuestList>(new EventQuestWeeklySubmitAction(User.Instance.Context, missionIdx, itemId, count) { GameObject = gameObject });
            yield return helper.StartCoroutine(delegate (ResponseQuestList response)
            {
                UIManager.Instance.HideIndicator();

                ApplyResponse(response);
                UpdateMissions();

                List<DataInfo> rewards = new List<DataInfo>();
                if (response.EarnedExp > 0)
                {
                    rewards.Add(new DataInfo { ObjectType = ObjectType.Exp, Count = response.EarnedExp });
                }
                if (response.EarnedGameMoney > 0)
                {
                    rewards.Add(new DataInfo { ObjectType = ObjectType.Currency, DataId = "10100000", Count = response.EarnedGameMoney });
                }

                if (rewards.Count > 0)
                {
                    var ui = UIManager.Instance.Open<RewardReceiveUI>();
                    if (null != ui)
                    {
                        ui.Show(rewards, "Title.SubmitReward", "RewardReceive");
                        ui.SetEarnedLevel(response.EarnedLevel);
                    }
                }

                return true;
            }, delegate (ResponseQuestList response)
            {
                UIManager.Instance.HideIndicator();

                if (response.Result == ResultType.ExceedTimeLimit)
                {
                    ShowExpired();
                    return true;
                }

                return false;
            }, false);
        }

        #endregion

        #region Complete

        /// <summary>
        /// Complete button of the current mission, once its progress is reached.
        /// </summary>
        public void OnComplete()
        {
            EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
            if (null == info)
            {
                ShowExpired();
                return;
            }

            int idx = info.GetCurrentStep();
            if (idx >= info.Missions.Count || !info.IsComplete(idx))
            {
                return;
            }

            missionIdx = idx;
            StartCoroutine(OnCompleteCoroutine());
        }

        private IEnumerator OnCompleteCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            var helper = new Melvator.Action.ActionHelper<ResponseQuestList>(new EventQuestWeeklyPartlyCompleteAction(User.Instance.Context, missionIdx) { GameObject = gameObject });
            yield return helper.StartCoroutine(delegate (ResponseQuestList response)
            {
                UIManager.Instance.HideIndicator();

                ApplyResponse(response);
                SetPartlyCompleteAndUpdate();

                return true;
            }, delegate (ResponseQuestList response)
            {
                UIManager.Instance.HideIndicator();

                if (response.Result == ResultType.AlreadyCompleted)
                {
                    EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
                    if (null != info)
                    {
                        info.TrySetComplete(missionIdx);
                    }
                    SetPartlyCompleteAndUpdate();

                    return true;
                }

                if (response.Result == ResultType.ExceedTimeLimit)
                {
                    ShowExpired();
                    return true;
                }

                return false;
            }, false);
        }

        private void SetPartlyCompleteAndUpdate()
        {
            var ui = UIManager.Instance.Open<AlertUI>();
            if (null != ui)
            {
                ui.Show(L.Get("Weekly.PartlyDone", true));
            }

            UpdateMissions();
        }

        #endregion

        #region Reward

        /// <summary>
        /// Reward button, once every mission is completed.
        /// </summary>
        public void GetReward()
        {
            EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
            if (null == info || info.RewardReceived || info.GetCurrentStep() < info.Missions.Count)
            {
                return;
            }

            StartCoroutine(GetRewardCoroutine());
        }

        private IEnumerator GetRewardCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            var helper = new Melvator.Action.ActionHelper<ResponseQuestList>(new EventQuestWeeklyGetRewardAction(User.Instance.Context, GameSettings.Locale) { GameObject = gameObject });
            yield return helper.StartCoroutine(delegate (ResponseQuestList response)
            {
                ApplyResponse(response);
                if (null != User.Instance.EventQuestWeekly)
                {
                    User.Instance.EventQuestWeekly.RewardReceived = true;
                }

                CommonUI.Show(L.Get("Reward.Title.Reward", true), string.Format("{0}\n{1}", L.Get("Label.EventQuestRewardReceived", true), L.Get("Label.CheckGiftBoxLater", true)));

                UpdateMissions();
                FarmUI.Instance.SetWeeklyEvent();

                return true;
            }, null, false);

            UIManager.Instance.HideIndicator();
        }

        #endregion

        private void ApplyResponse(ResponseQuestList response)
        {
            if (null != response && null != response.EventQuestWeekly)
            {
                User.Instance.EventQuestWeekly = response.EventQuestWeekly;
            }
        }

        private void ShowExpired()
        {
            var ui = UIManager.Instance.Open<AlertUI>();
            if (null != ui)
            {
                ui.Show(L.Get("ResultType.ExceedTimeLimit.Text", true));
            }

            Close();
        }

        private void UpdateInfo()
        {
            EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
            if (null == info)
            {
                return;
            }

            for (int i = 0; i < Portraits.childCount; ++i)
            {
                Transform child = Portraits.GetChild(i);
                child.gameObject.SetActive(child.name.Equals(info.Npc));
            }

            for (int i = 0; i < RewardLabels.Count && i < RewardIcons.Count; ++i)
            {
                UILabel label = RewardLabels[i];
                UISprite icon = RewardIcons[i];

                bool used = info.Rewards != null && i < info.Rewards.Count;
                label.gameObject.SetActive(used);
                icon.gameObject.SetActive(used);
                if (!used)
                {
                    continue;
                }

                RewardData reward = info.Rewards[i];
                label.text = reward.Count.ToString();

                switch (reward.Type)
                {
                    case ObjectType.Exp:
                        UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, icon, "clover", 0.6f);
                        break;
                    case ObjectType.Facility:
                        UIHelper.SetDecoIcon(icon, reward.DataId, 0.65f);
                        break;
                    case ObjectType.Item:
                        UIHelper.SetItemIcon(icon, reward.DataId, 0.75f);
                        break;
                    case ObjectType.Cash:
                        UIHelper.SetItemIcon(icon, "10200000", 1f);
                        break;
                    case ObjectType.Currency:
                        UIHelper.SetSprite(StaticObjects.Instance.ItemAtlas, icon, reward.DataId, 0.85f);
                        break;
                }
            }
        }

        private void InitMissions()
        {
            EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
            if (null == info)
            {
                return;
            }

            for (int i = 0; i < info.Missions.Count; ++i)
            {
                GameObject obj = NGUITools.AddChild(MissionGrid.gameObject, MissionSlotTemplate);
                if (null == obj)
                {
                    return;
                }

                var slot = obj.GetComponent<EventQuestWeeklySlot>();
                if (null == slot)
                {
                    continue;
                }

                obj.SetActive(true);

                if (null != slot.BtnSubmit)
                {
                    EventDelegate.Add(slot.BtnSubmit.onClick, Submit);
                }
                if (null != slot.BtnComplete)
                {
                    EventDelegate.Add(slot.BtnComplete.onClick, OnComplete);
                }

                missionSlots.Add(slot);
            }

            MissionGrid.Reposition();
        }

        private void UpdateMissions()
        {
            EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
            if (null == info)
            {
                return;
            }

            int currentIdx = info.GetCurrentStep();
            for (int i = 0; i < missionSlots.Count; ++i)
            {
                var item = missionSlots[i];
                if (null == item)
                {
                    continue;
                }

                if (currentIdx == i)
                {
                    item.SetCurrent(i);
                }
                else if (currentIdx > i)
                {
                    item.SetPrev(i);
                }
                else
                {
                    item.SetNext(i, missionSlots.Count);
                }
            }

            bool canReward = currentIdx >= info.Missions.Count && !info.RewardReceived;
            LabelRewardBtn.text = info.RewardReceived ? L.Get("Received", true) : L.Get("Btn.Reward", true);
            LabelRewardBtn.effectColor = canReward ? ConstButtonColor.labelOutlineEnabledYellow : ConstButtonColor.labelOutlineDisabledYellow;
            BtnReward.isEnabled = canReward;
        }
    }
}
