using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class EventQuestJobTests
    {
        private const string Money = "10100000";
        private const string Wheat = "20100010";

        [Fact]
        public void NewbieMissionIsClosedAndItsRewardTaken()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                User.Instance.EarnExp(60); // the player grows to level 3, where the newbie event starts
                Assert.NotNull(User.Instance.EventNewbie);

                // the first opening goes through the event's story (Story.Newbie.1, which the data lacks: it ends at once)
                FarmUI.Instance.OpenNewbieQuest();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.Get<EventNewbieUI>() != null && !UIManager.Instance.IsOpened<StoryUI>(), 100));
                var ui = UIManager.Instance.Get<EventNewbieUI>();
                EngineLoop.RunFrames(2);

                // the mission (gather ten wheat) isn't done: its button leads to a field
                ui.OnComplete();
                Assert.False(UIManager.Instance.IsOpened<EventNewbieUI>());
                Assert.Equal(0, User.Instance.EventNewbie.Step);

                User.Instance.CheckMission(MissionType.FieldGather, Wheat, 10); // ten wheat are gathered
                FarmUI.Instance.OpenNewbieQuest();
                ui = UIManager.Instance.Get<EventNewbieUI>();
                EngineLoop.RunFrames(2);
                Assert.False(ui.BtnReward.isEnabled);
                ui.OnComplete();
                Assert.True(EngineLoop.RunUntil(() => User.Instance.EventNewbie.Step == 1, 1000));
                Assert.True(UIManager.Instance.IsOpened<AlertUI>());
                Assert.False(ui.BtnReward.isEnabled);

                // the second mission takes three corn, at most what is still needed
                User.Instance.EarnItem("20100020", 5, true); // five more corn in the barn
                int corn = User.Instance.GetItemCount("20100020");
                ui.Submit();
                var select = UIManager.Instance.Get<EventQuestSubmitSelectUI>();
                Assert.Equal(3, select.MaxCount);
                select.CurrentCount = 3;
                select.OnOK();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<RewardReceiveUI>(), 1000));
                Assert.Equal(corn - 3, User.Instance.GetItemCount("20100020"));
                ui.OnComplete();
                Assert.True(EngineLoop.RunUntil(() => User.Instance.EventNewbie.Step == 2, 1000));
                Assert.True(ui.BtnReward.isEnabled);

                // every mission is done: the reward goes to the gift box, which is the server's
                ui.GetReward();
                Assert.True(EngineLoop.RunUntil(() => User.Instance.EventNewbie.IsCompleted, 1000));
                Assert.True(UIManager.Instance.IsOpened<CommonUI>());
                Assert.False(ui.BtnReward.isEnabled);
            }
        }

        [Fact]
        public void MonthlyMissionIsSubmittedAndItsRewardTaken()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                // the month's event quest, which the server hands out: three wheat to submit
                var quest = new EventQuestMonthlyInfo(1, 1) { EndAt = Timer.GetTimestamp() + 86400 };
                quest.Missions.Add(new QuestMissionData { Type = MissionType.EventQuestSubmit, ParamId = Wheat, Count = 3 });
                quest.Rewards.Add(new List<RewardData> { new RewardData { Type = ObjectType.Currency, DataId = Money, Count = 100 } });
                quest.Progress.Add(0);
                User.Instance.EventQuestMonthly = quest;
                GiveSlots();

                // the mailbox opens the quest; the player picks how many to submit, at most what is still needed
                var mailbox = Farm.Farm.Instance.MonthlyQuestObject.gameObject;
                mailbox.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var ui = UIManager.Instance.Get<EventQuestMonthlyUI>();
                Assert.NotNull(ui);
                EngineLoop.RunFrames(2);
                Assert.False(ui.Slots[0].BtnReward.gameObject.activeSelf);
                int money = User.Instance.GetCurrency(Money);
                ui.Submit(ui.Slots[0]);
                var select = UIManager.Instance.Get<EventQuestSubmitSelectUI>();
                Assert.NotNull(select);
                Assert.Equal(3, select.MaxCount);
                select.CurrentCount = 5;
                Assert.Equal(3, select.CurrentCount);
                select.OnOK();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<RewardReceiveUI>(), 100));
                Assert.Equal("9", UIManager.Instance.Get<RewardReceiveUI>().LabelCount[1].text);
                Assert.Equal(7, User.Instance.GetItemCount(Wheat));
                Assert.Equal(3, User.Instance.EventQuestMonthly.Progress[0]);
                Assert.Equal(money + 9, User.Instance.GetCurrency(Money)); // wheat's GameMoneyDefault is 3
                Assert.True(ui.Slots[0].BtnReward.gameObject.activeSelf);

                // the reward goes to the gift box, which is the server's
                ui.Reward(ui.Slots[0]);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.EventQuestMonthly.IsRewardReceivedAll(), 1000));
                Assert.True(UIManager.Instance.IsOpened<CommonUI>());

                // all done: the mailbox only says so
                UIManager.Instance.CloseAll();
                mailbox.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.False(UIManager.Instance.IsOpened<EventQuestMonthlyUI>());
            }
        }

        // The monthly quest screen's prefab holds a slot for each mission, the reward screen's its reward cells.
        private static void GiveSlots()
        {
            var prefab = Assets.Load<GameObject>("UI/Prefab/UI/EventQuestMonthlyUI.prefab");
            var slot = new GameObject("Mission0");
            slot.transform.SetParent(prefab.transform, false);
            prefab.GetComponent<EventQuestMonthlyUI>().Slots.Add(slot.AddComponent<EventQuestMonthlySlot>());

            prefab = Assets.Load<GameObject>("UI/Prefab/UI/RewardReceiveUI.prefab");
            var reward = prefab.GetComponent<RewardReceiveUI>();
            for (int i = 0; i < 2; i++)
            {
                var cell = new GameObject("Reward" + i);
                cell.transform.SetParent(prefab.transform, false);
                reward.Bg.Add(cell.AddComponent<UISprite>());
                reward.ItemIcon.Add(NGUITools.AddChild(cell).AddComponent<UISprite>());
                reward.LabelCount.Add(NGUITools.AddChild(cell).AddComponent<UILabel>());
            }
        }
    }
}
