/*
 * Drives the monthly event quest window, where each slot in the Slots list stands for one monthly
 * mission. Slot i is matched to mission i, and the list position is sent to the server as the
 * mission index. Submit and Reward record that index in missionIdx before their server coroutines
 * run, so the coroutines act on the slot last chosen. After each server response, the user's
 * monthly quest data is replaced with the returned copy and the slots are redrawn from
 * GetCurrentStep. Start also refreshes the countdown label every second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class EventQuestMonthlyUI : UIBase
    {
        public List<UI.Slot.EventQuestMonthlySlot> Slots;
        public UILabel LabelTimeLeft;

        /// <summary>
        /// Shared between the slot handlers and the coroutines; it holds the index of the slot last
        /// chosen, which is the mission index sent to the server.
        /// </summary>
        int missionIdx = 0;

        public override void OnBackBtn()
        {
            Close();
        }

        /// <summary>
        /// Besides closing, this redraws the farm's monthly quest object when one exists, so it
        /// reflects any progress made here.
        /// </summary>
        public void Close()
        {
            UIManager.Instance.Close(this);

            if (null != Farm.Farm.Instance.MonthlyQuestObject)
            {
                Melvator.Farm.Farm.Instance.MonthlyQuestObject.DrawMonthlyQuestObject();
            }
        }

        public void Reward(UI.Slot.EventQuestMonthlySlot target)
        {
            var eventQuest = Farm.User.Instance.EventQuestMonthly;
            if (null == eventQuest)
            {
                var ui = UIManager.Instance.Open<UI.small.AlertUI>();
                if (null != ui)
                {
                    ui.Show(L.Get("ResultType.ExceedTimeLimit.Text", true));
                }

                Close();

                return;
            }

            // IndexOf gives -1 if the slot is not in Slots.
            missionIdx = Slots.IndexOf(target);

            StartCoroutine(GetRewardCoroutine());
        }

        private IEnumerator GetRewardCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            var helper = new Melvator.Action.ActionHelper<Melvator.Response.ResponseQuestList>(new GameAction.EventQuest.EventQuestMonthlyGetRewardAction(Farm.User.Instance.Context, missionIdx, Melvator.UnityUtils.GameSettings.Locale) { GameObject = gameObject });
            yield return helper.StartCoroutine(delegate (Melvator.Response.ResponseQuestList response)
            {
                // The whole monthly quest state is replaced with the server's copy before deciding
                // how to redraw.
                Farm.User.Instance.EventQuestMonthly = response.EventQuestMonthly;
                // all mission complete
                if (Farm.User.Instance.EventQuestMonthly.IsRewardReceivedAll())
                {
                    // When every reward is received, only the claimed slot is switched to the
                    // finished state; otherwise all slots are recomputed.
                    Slots[missionIdx].SetPrev(missionIdx);
                }
                else
                {
                    UpdateMissions();
                }

                UI.small.CommonUI.Show(L.Get("Reward.Title.Reward", true), string.Format("{0}\n{1}", L.Get("Label.EventQuestRewardReceived", true), L.Get("Label.CheckGiftBoxLater", true)));

                return true;
            }, null, false);

            UIManager.Instance.HideIndicator();
        }

        /// <summary>
        /// Opens the quantity picker for the chosen slot's mission, using the same rule as the
        /// newbie event. The default is the amount still needed when the user holds more, otherwise
        /// half of what they hold, and the cap is the smaller of the two.
        /// </summary>
        public void Submit(UI.Slot.EventQuestMonthlySlot target)
        {
            if (null == target)
            {
                return;
            }

            var eventQuest = Farm.User.Instance.EventQuestMonthly;
            if (null == eventQuest)
            {
                var ui = UIManager.Instance.Open<UI.small.AlertUI>();
                if (null != ui)
                {
                    ui.Show(L.Get("ResultType.ExceedTimeLimit.Text", true));
                }

                Close();

                return;
            }

            // The slot's position in Slots indexes both the Missions and the Progress lists, so
            // all three must share the same order.
            int idx = Slots.IndexOf(target);

            var mission = eventQuest.Missions[idx];
            var progress = eventQuest.Progress[idx];

            int left = mission.Count - progress;
            int have = Farm.User.Instance.GetItemCount(mission.ParamId);

            var ui2 = UIManager.Instance.Open<UI.Medium.EventQuestSubmitSelectUI>();
            if (null != ui2)
            {
                ui2.Show(SubmitSelectCallback, mission.ParamId, (left < have) ? left : have / 2);
                ui2.MaxCount = Mathf.Min(left, have);
            }

            // Stored only after the picker opens. SubmitSelectCallback runs later and relies on
            // this value.
            missionIdx = idx;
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
            // Waits one frame before starting the indicator and the request.
            yield return null;

            UIManager.Instance.ShowIndicator();

            var helper = new Melvator.Action.ActionHelper<Melvator.Response.ResponseQuestList>(new GameAction.EventQuest.EventQuestMonthlySubmitAction(Farm.User.Instance.Context, missionIdx, itemId, count) { GameObject = gameObject });
            yield return helper.StartCoroutine(delegate (Melvator.Response.ResponseQuestList response)
            {
                Farm.User.Instance.EventQuestMonthly = response.EventQuestMonthly;
                UpdateMissions();

                // exp, currency
                List<Melvator.Struct.DataInfo> rewards = new List<Melvator.Struct.DataInfo>();
                // Only the exp and game money earned are shown, using the same fixed currency id
                // as the newbie event.
                rewards.Add(new Melvator.Struct.DataInfo { ObjectType = Melvator.Types.ObjectType.Exp, Count = response.EarnedExp });
                rewards.Add(new Melvator.Struct.DataInfo { ObjectType = Melvator.Types.ObjectType.Currency, DataId = "10100000", Count = response.EarnedGameMoney });

                var ui = UIManager.Instance.Open<UI.Medium.RewardReceiveUI>();
                if (null != ui)
                {
                    ui.Show(rewards, "Title.SubmitReward", "RewardReceive");
                    ui.SetEarnedLevel(response.EarnedLevel);
                }

                return true;
            }, null, false);

            UIManager.Instance.HideIndicator();
        }

        IEnumerator Start()
        {
            UpdateMissions();

            // Stops once the label reference is null; otherwise it runs until this component is
            // destroyed or disabled.
            while (null != LabelTimeLeft)
            {
                LabelTimeLeft.text = Melvator.Util.StaticObjects.Instance.EventQuestMonthlyRemainTimeStr;

                yield return new WaitForSeconds(1f);
            }
        }

        private void UpdateMissions()
        {
            var eventQuest = Farm.User.Instance.EventQuestMonthly;
            if (null == eventQuest)
            {
                return;
            }

            // Slots before the current step are drawn as finished, the slot at the step as
            // current, and later slots as upcoming.
            int currentIdx = eventQuest.GetCurrentStep();
            for (int i = 0; i < Slots.Count; ++i)
            {
                var item = Slots[i];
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
                    item.SetNext(i);
                }
            }
        }
    }
}
