/*
 * Drives the newbie event window, which walks the player through an ordered list of missions and
 * then one final reward. Start closes the window if the user has no newbie event or if the mission
 * or reward lists built from the constant event table are empty. The first time each user opens
 * it, a story is shown instead. Otherwise it builds one slot per mission and refreshes the
 * countdown label every second. The user's current Step indexes into missions, and it drives every
 * action: item submission, partial completion, shortcuts to the field or board, and claiming the
 * reward. Each server action runs through an ActionHelper coroutine, wrapped in the loading
 * indicator.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class EventNewbieUI : UIBase
    {
        public Transform Portraits;
        public Melvator.UnityUtils.ProgressLabel LabelBalloon;
        public GameObject BtnStory;
        public UILabel LabelTimeLeft;
        public UIScrollView MissionScrollView;
        public UIGrid MissionGrid;
        public GameObject MissionSlotTemplate;
        public List<UISprite> RewardIcons;
        public List<UILabel> RewardLabels;
        public UILabel LabelRewardBtn;
        public UIButton BtnReward;

        /// <summary>
        /// Filled by InitMissions in the same order as missions, so slot i always shows
        /// missions[i].
        /// </summary>
        private List<UI.Slot.EventNewbieSlot> missionSlots;

        private List<Data.QuestMissionData> missions;
        private List<Data.RewardData> rewards;

        /// <summary>
        /// Story key shown on first open; it is also the suffix of the per-user PlayerPrefs flag
        /// that records the story was seen.
        /// </summary>
        private string storyKey = "Story.Newbie.1";

        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Unity runs this as a coroutine; the endless timer loop at the end stops only when this
        /// component is destroyed or disabled.
        /// </summary>
        IEnumerator Start()
        {
            var eventQuest = Farm.User.Instance.EventNewbie;
            if (null == eventQuest)
            {
                Close();
                yield break;
            }

            SetData();

            if (null == missions || 0 >= missions.Count || null == rewards || 0 >= rewards.Count)
            {
                Close();
                yield break;
            }

            // The flag is scoped per user, e.g. user 42 gets "42.Story.Newbie.1", so each account
            // on one device sees the story once.
            string playerPrefKey = string.Format("{0}.{1}", Farm.User.Instance.UserId, storyKey);
            if (!string.IsNullOrEmpty(storyKey) && 0 == PlayerPrefs.GetInt(playerPrefKey, 0))
            {
                // The flag is set before showing the story, so even an interrupted story is not
                // replayed on the next open.
                PlayerPrefs.SetInt(playerPrefKey, 1);
                ShowStory();
            }
            else
            {
                UpdateInfo();

                InitMissions();

                UpdateMissions();

                // Waits one frame before resetting the scroll view, so the reset is applied to the
                // slots just added by InitMissions.
                yield return null;

                MissionScrollView.ResetPosition();

                var obj = Util.StaticObjects.Instance;

                while (true)
                {
                    if (null != LabelTimeLeft)
                    {
                        LabelTimeLeft.text = obj.EventNewbieRemainTimeStr;
                    }

                    yield return new WaitForSeconds(1f);
                }
            }
        }

        /// <summary>
        /// Splits the constant newbie event rows by Type into missions and rewards, each sorted by
        /// Id so list order matches step order.
        /// </summary>
        private void SetData()
        {
            missions = new List<Melvator.Data.QuestMissionData>();
            foreach (var data in Melvator.Data.ConstData.Instance.EventNewbie.FindAll(x => x.Type == Melvator.Data.NewbieDataType.Mission).OrderBy(x => x.Id).ToList())
            {
                missions.Add(new Melvator.Data.QuestMissionData { Type= data.MissionType, ParamId= data.DataId, Count= data.Count });
            }

            rewards = new List<Melvator.Data.RewardData>();
            foreach (var data in Melvator.Data.ConstData.Instance.EventNewbie.FindAll(x => x.Type == Melvator.Data.NewbieDataType.Reward).OrderBy(x => x.Id).ToList())
            {
                rewards.Add(new Melvator.Data.RewardData { Type = data.RewardType, DataId = data.DataId, Count = data.Count });
            }
        }

        /// <summary>
        /// Closes this window, opens the story screen, then pushes a fresh EventNewbieUI. That new
        /// instance finds the PlayerPrefs flag already set and shows the mission list.
        /// </summary>
        public void ShowStory()
        {
            var eventQuest = Farm.User.Instance.EventNewbie;
            if (null == eventQuest)
            {
                return;
            }

            Close();

            UI.Screen.StoryUI storyUI = UIManager.Instance.Open<UI.Screen.StoryUI>();
            if (null != storyUI)
            {
                storyUI.Show(storyKey);
            }

            UIManager.Instance.Push<EventNewbieUI>();
        }

        /// <summary>
        /// Handles submitting items for the current mission. If the user holds any of the required
        /// item, a quantity picker opens; with none, it jumps to the related facility instead.
        /// </summary>
        public void Submit()
        {
            var eventQuest = Farm.User.Instance.EventNewbie;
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

            // Step at or past the mission count means every mission is done, so there is nothing
            // left to submit.
            if (eventQuest.Step >= missions.Count)
            {
                return;
            }

            var mission = missions[eventQuest.Step];

            int left = mission.Count - eventQuest.Count;

            int have = Farm.User.Instance.GetItemCount(mission.ParamId);
            if (0 < have)
            {
                var ui = UIManager.Instance.Open<UI.Medium.EventQuestSubmitSelectUI>();
                if (null != ui)
                {
                    // The default quantity is the amount still needed when the user holds more
                    // than that, otherwise half of what they hold. The cap is the smaller of the
                    // two. E.g. left 10 and have 4 gives default 2 and max 4; left 3 and have 10
                    // gives default 3 and max 3.
                    ui.Show(SubmitSelectCallback, mission.ParamId, (left < have) ? left : have / 2);
                    ui.MaxCount = Mathf.Min(left, have);
                }
            }
            else
            {
                ShortCut(mission.ParamId);
            }
        }

        /// <summary>
        /// A picker result of zero or less is ignored, so nothing is sent to the server.
        /// </summary>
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

            var helper = new Melvator.Action.ActionHelper<Melvator.Response.ResponseBase>(new GameAction.EventQuest.EventNewbieSubmitAction(Farm.User.Instance.Context, itemId, count) { GameObject = gameObject });
            // The success handler reports only the exp and game money earned, through the reward
            // dialog. The currency entry uses the fixed currency id given here.
            yield return helper.StartCoroutine(delegate (Melvator.Response.ResponseBase response)
            {
                UIManager.Instance.HideIndicator();

                UpdateMissions();

                // exp, currency
                List<Melvator.Struct.DataInfo> rewards = new List<Melvator.Struct.DataInfo>();
                rewards.Add(new Melvator.Struct.DataInfo { ObjectType = Melvator.Types.ObjectType.Exp, Count = response.EarnedExp });
                rewards.Add(new Melvator.Struct.DataInfo { ObjectType = Melvator.Types.ObjectType.Currency, DataId = "10100000", Count = response.EarnedGameMoney });

                var ui = UIManager.Instance.Open<UI.Medium.RewardReceiveUI>();
                if (null != ui)
                {
                    ui.Show(rewards, "Title.SubmitReward", "RewardReceive");
                    ui.SetEarnedLevel(response.EarnedLevel);
                }

                return true;
            }, delegate (Melvator.Response.ResponseBase response)
            {
                UIManager.Instance.HideIndicator();

                // A time-limit result means the event ended during submission: the user is alerted
                // and the window closes. Other failure results return false.
                if (response.Result == Melvator.Types.ResultType.ExceedTimeLimit)
                {
                    var ui = UIManager.Instance.Open<UI.small.AlertUI>();
                    if (null != ui)
                    {
                        ui.Show(L.Get("ResultType.ExceedTimeLimit.Text", true));
                    }

                    Close();

                    return true;
                }

                return false;
            }, false);
        }

        /// <summary>
        /// Both overloads close this window before moving the camera, so the event UI does not stay
        /// open over the destination.
        /// </summary>
        private void ShortCut(string paramId)
        {
            Close();

            Util.CommonHelper.MoveToFacility(paramId, true);
        }

        private void ShortCut(Transform target)
        {
            Close();

            Util.CommonHelper.MoveToFacility(target, true);
        }

        /// <summary>
        /// If the current mission's count is not yet reached, this acts as a shortcut: the field
        /// for FieldGather missions, the board for BoardQuestComplete missions, nothing for other
        /// types. Once the count is reached, it asks the server to complete that step.
        /// </summary>
        public void OnComplete()
        {
            var eventQuest = Farm.User.Instance.EventNewbie;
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

            if (eventQuest.Step >= missions.Count)
            {
                return;
            }

            var mission = missions[eventQuest.Step];
            if (eventQuest.Count < mission.Count)
            {
                if (Types.MissionType.FieldGather == mission.Type)
                {
                    ShortCut(Define.FieldId);
                }
                else if (Types.MissionType.BoardQuestComplete == mission.Type)
                {
                    ShortCut(Farm.Farm.Instance.Board.transform);
                }
            }
            else
            {
                StartCoroutine(OnCompleteCoroutine());
            }
        }

        private IEnumerator OnCompleteCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            var helper = new Melvator.Action.ActionHelper<Melvator.Response.ResponseBase>(new Melvator.GameAction.EventQuest.EventNewbiePartlyCompleteAction(Melvator.Farm.User.Instance.Context) { GameObject = gameObject });
            yield return helper.StartCoroutine(delegate (Melvator.Response.ResponseBase response)
            {
                UIManager.Instance.HideIndicator();

                SetPartlyCompleteAndUpdate();

                return true;
            }, delegate (Melvator.Response.ResponseBase response)
            {
                UIManager.Instance.HideIndicator();

                // AlreadyCompleted is treated like success, so the local view still moves on when
                // the server had already advanced the step.
                if (response.Result == Melvator.Types.ResultType.AlreadyCompleted)
                {
                    SetPartlyCompleteAndUpdate();

                    return true;
                }

                return false;
            }, false);
        }

        private void SetPartlyCompleteAndUpdate()
        {
            var ui = UIManager.Instance.Open<UI.small.AlertUI>();
            if (null != ui)
            {
                ui.Show(L.Get("Weekly.PartlyDone", true));
            }

            UpdateMissions();
        }

        /// <summary>
        /// The reward can be claimed only after every mission is passed (Step &gt;= missions.Count)
        /// and before it has been received.
        /// </summary>
        public void GetReward()
        {
            var eventQuest = Farm.User.Instance.EventNewbie;
            if (null == eventQuest || eventQuest.IsCompleted || eventQuest.Step < missions.Count)
            {
                return;
            }

            StartCoroutine(GetRewardCoroutine());
        }

        private IEnumerator GetRewardCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            var helper = new Melvator.Action.ActionHelper<Melvator.Response.ResponseBase>(new GameAction.EventQuest.EventNewbieGetRewardAction(Farm.User.Instance.Context, Melvator.UnityUtils.GameSettings.Locale) { GameObject = gameObject });
            yield return helper.StartCoroutine(delegate (Melvator.Response.ResponseBase response)
            {
                // Marks the event as received locally, so the UpdateMissions call below switches
                // the button to its disabled "Received" state.
                Farm.User.Instance.EventNewbie.IsCompleted = true;

                UI.small.CommonUI.Show(L.Get("Reward.Title.Reward", true), string.Format("{0}\n{1}", L.Get("Label.EventQuestRewardReceived", true), L.Get("Label.CheckGiftBoxLater", true)));

                UpdateMissions();

                return true;
            }, null, false);

            // Runs after the helper finishes in both outcomes, because no failure handler is
            // passed to hide the indicator.
            UIManager.Instance.HideIndicator();
        }

        /// <summary>
        /// Sets up the static part of the window: the description balloon, the portrait, and the
        /// reward row.
        /// </summary>
        private void UpdateInfo()
        {
            var data = Farm.User.Instance.EventNewbie;
            if (null == data)
            {
                return;
            }

            LabelBalloon.Show(L.Get("EventNewbie.Desc", true));

            // Only the portrait child whose name equals the EventNewbieNpc setting is shown;
            // "Eimit" is the fallback name.
            var npc = Data.SettingData.GetSettingValue("EventNewbieNpc", "Eimit");

            for (int i = 0; i < Portraits.childCount; ++i)
            {
                var child = Portraits.GetChild(i);
                child.gameObject.SetActive(child.name.Equals(npc));
            }

            // Iterates over the label slots, not the rewards. Labels beyond the reward count are
            // hidden, and the icon is reused at the same index.
            for (int i = 0; i < RewardLabels.Count; ++i)
            {
                var label = RewardLabels[i];
                var icon = RewardIcons[i];

                if (i >= rewards.Count)
                {
                    label.gameObject.SetActive(false);
                    continue;
                }

                var reward = rewards[i];
                label.text = reward.Count.ToString();

                switch (reward.Type)
                {
                    case Types.ObjectType.Exp:
                        UIHelper.SetSprite(Util.StaticObjects.Instance.UIAtlas, icon, "clover", 0.6f);
                        break;
                    case Types.ObjectType.Facility:
                        UIHelper.SetDecoIcon(icon, reward.DataId, 0.65f);
                        break;
                    case Types.ObjectType.Item:
                        UIHelper.SetItemIcon(icon, reward.DataId, 0.75f);
                        break;
                    case Types.ObjectType.Cash:
                        UIHelper.SetItemIcon(icon, "10200000", 1f);
                        break;
                    case Types.ObjectType.Currency:
                        UIHelper.SetSprite(Util.StaticObjects.Instance.ItemAtlas, icon, reward.DataId, 0.85f);
                        // From the third icon on, a currency of type MelvatorPoint is widened to
                        // 68.
                        if (2 <= i)
                        {
                            Melvator.Data.CurrencyData melvatorPoint;
                            if (Melvator.Data.ConstData.Instance.Currency.TryGetValue(reward.DataId, out melvatorPoint) && Melvator.Types.CurrencyType.MelvatorPoint == melvatorPoint.Type)
                            {
                                icon.width = 68;
                            }
                        }
                        break;
                }

                // The first two icons are always forced to width 38, overriding any size the
                // switch applied.
                if (2 > i)
                {
                    icon.width = 38;
                }
            }
        }

        /// <summary>
        /// Instantiates one slot from MissionSlotTemplate per mission under the grid. The first
        /// failed instantiation or missing EventNewbieSlot component stops the loop, leaving fewer
        /// slots than missions.
        /// </summary>
        private void InitMissions()
        {
            var eventQuest = Farm.User.Instance.EventNewbie;
            if (null == eventQuest)
            {
                return;
            }

            for (int i = 0; i < missions.Count; ++i)
            {
                GameObject obj = NGUITools.AddChild(MissionGrid.gameObject, MissionSlotTemplate);
                if (null == obj)
                {
                    return;
                }

                var slot = obj.GetComponent<UI.Slot.EventNewbieSlot>();
                if (null == slot)
                {
                    return;
                }

                obj.SetActive(true);

            if (null == missionSlots)
            {
                    missionSlots = new List<UI.Slot.EventNewbieSlot>();
                }

                missionSlots.Add(slot);
            }
        }

        /// <summary>
        /// Redraws every slot against the current Step and sets the reward button. It relies on
        /// InitMissions having created missionSlots, and it does nothing when the slot and mission
        /// counts differ.
        /// </summary>
        private void UpdateMissions()
        {
            var eventQuest = Farm.User.Instance.EventNewbie;
            if (null == eventQuest)
            {
                return;
            }

            if (missions.Count != missionSlots.Count)
            {
                return;
            }

            bool isChangeOrder = false;

            int currentIdx = eventQuest.Step;
            for (int i = 0; i < missionSlots.Count; ++i)
            {
                var item = missionSlots[i];
                if (null == item)
                {
                    continue;
                }

                // E.g. with Step 2 of 5: slots 0 and 1 become finished and are moved to the end of
                // the grid, slot 2 is current, and slots 3 and 4 show as upcoming.
                if (currentIdx == i)
                {
                    item.SetCurrent(i, missions[i]);
                }
                else if (currentIdx > i)
                {
                    item.SetPrev(i, missions[i]);
                    // Moving finished slots to the end keeps the current mission first; the grid
                    // must then be repositioned to apply the new sibling order.
                    item.transform.SetAsLastSibling();

                    isChangeOrder = true;
                }
                else
                {
                    item.SetNext(i, missionSlots.Count);
                }
            }

            if (isChangeOrder)
            {
                MissionGrid.Reposition();
            }

            // The button is enabled only in the claimable window: all steps passed and the reward
            // not yet received.
            if (eventQuest.Step >= missions.Count && !eventQuest.IsCompleted)
            {
                LabelRewardBtn.text = L.Get("Btn.Reward", true);
                LabelRewardBtn.effectColor = Util.ConstButtonColor.labelOutlineEnabledYellow;

                BtnReward.isEnabled = true;
            }
            else
            {
                LabelRewardBtn.text = eventQuest.IsCompleted ? L.Get("Received", true) : L.Get("Btn.Reward", true);
                LabelRewardBtn.effectColor = Util.ConstButtonColor.labelOutlineDisabledYellow;

                BtnReward.isEnabled = false;
            }
        }
    }
}
