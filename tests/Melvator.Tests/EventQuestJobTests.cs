using System.Collections.Generic;
using System.Linq;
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
                Assert.True(EngineLoop.RunUntil(() => FarmUI.Instance.EventNewbie.activeSelf, 1000)); // the next polling shows its button

                // the first opening goes through the event's story (Story.Newbie.1, which the data lacks: it ends at once)
                TestFarm.Press(FarmUI.Instance.EventNewbie);
                EngineLoop.RunFrames(1);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.Get<EventNewbieUI>() != null && !UIManager.Instance.IsOpened<StoryUI>(), 100));
                var ui = UIManager.Instance.Get<EventNewbieUI>();
                EngineLoop.RunFrames(2);

                // the mission (gather ten wheat) isn't done: its button leads to a field
                TestFarm.Press(Current(ui).BtnComplete.gameObject);
                Assert.False(UIManager.Instance.IsOpened<EventNewbieUI>());
                Assert.Equal(0, User.Instance.EventNewbie.Step);

                User.Instance.CheckMission(MissionType.FieldGather, Wheat, 10); // ten wheat are gathered
                TestFarm.Press(FarmUI.Instance.EventNewbie);
                ui = UIManager.Instance.Get<EventNewbieUI>();
                EngineLoop.RunFrames(2);
                Assert.False(ui.BtnReward.isEnabled);
                TestFarm.Press(Current(ui).BtnComplete.gameObject);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.EventNewbie.Step == 1, 1000));
                Assert.True(UIManager.Instance.IsOpened<AlertUI>());
                Assert.False(ui.BtnReward.isEnabled);

                // the second mission takes three corn, at most what is still needed
                User.Instance.EarnItem("20100020", 5, true); // five more corn in the barn
                int corn = User.Instance.GetItemCount("20100020");
                TestFarm.Press(Current(ui).BtnSubmit.gameObject);
                var select = UIManager.Instance.Get<EventQuestSubmitSelectUI>();
                Assert.Equal(3, select.MaxCount);
                TestFarm.Hold(select.BtnMinus.gameObject, () => select.CurrentCount == 1);
                TestFarm.Hold(select.BtnPlus.gameObject, () => select.CurrentCount == 3);
                TestFarm.Press(select.transform.Find("BtnOK").gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<RewardReceiveUI>(), 1000));
                Assert.Equal(corn - 3, User.Instance.GetItemCount("20100020"));
                TestFarm.Press(UIManager.Instance.Get<RewardReceiveUI>().LabelBtn.transform.parent.gameObject);
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<RewardReceiveUI>(), 100));
                Assert.True(EngineLoop.RunUntil(() => User.Instance.EventNewbie.Step == 2, 1000));
                Assert.True(ui.BtnReward.isEnabled);

                // every mission is done: the reward goes to the gift box, which is the server's
                TestFarm.Press(ui.BtnReward.gameObject);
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

                // the mailbox opens the quest: its first mission is the current one, the others wait; the player picks
                // how many to submit, at most what is still needed
                var mailbox = Farm.Farm.Instance.MonthlyQuestObject.gameObject;
                mailbox.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var ui = UIManager.Instance.Get<EventQuestMonthlyUI>();
                Assert.NotNull(ui);
                EngineLoop.RunFrames(2);
                Assert.Equal(3, ui.Slots.Count);
                Assert.False(ui.Slots[0].BtnReward.gameObject.activeSelf);
                Assert.True(ui.Slots[0].BtnSubmit.isEnabled);
                Assert.Equal("100", ui.Slots[0].RewardLabels[0].text);
                Assert.False(ui.Slots[1].BtnSubmit.isEnabled);
                int money = User.Instance.GetCurrency(Money);
                TestFarm.Press(ui.Slots[0].BtnSubmit.gameObject);
                var select = UIManager.Instance.Get<EventQuestSubmitSelectUI>();
                Assert.NotNull(select);
                Assert.Equal(3, select.MaxCount);
                TestFarm.Hold(select.BtnMinus.gameObject, () => select.CurrentCount == 1);
                TestFarm.Hold(select.BtnPlus.gameObject, () => !select.BtnPlus.isEnabled); // held on, it stops at what is needed
                Assert.Equal(3, select.CurrentCount);
                TestFarm.Press(select.transform.Find("BtnOK").gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<RewardReceiveUI>(), 100));
                Assert.Equal("9", UIManager.Instance.Get<RewardReceiveUI>().LabelCount[1].text);
                Assert.Equal(7, User.Instance.GetItemCount(Wheat));
                Assert.Equal(3, User.Instance.EventQuestMonthly.Progress[0]);
                Assert.Equal(money + 9, User.Instance.GetCurrency(Money)); // wheat's GameMoneyDefault is 3
                Assert.True(ui.Slots[0].BtnReward.gameObject.activeSelf);
                TestFarm.Press(UIManager.Instance.Get<RewardReceiveUI>().LabelBtn.transform.parent.gameObject);

                // the reward goes to the gift box, which is the server's
                TestFarm.Press(ui.Slots[0].BtnReward.gameObject);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.EventQuestMonthly.IsRewardReceivedAll(), 1000));
                Assert.True(UIManager.Instance.IsOpened<CommonUI>());

                // all done: the mailbox only says so
                UIManager.Instance.CloseAll();
                mailbox.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.False(UIManager.Instance.IsOpened<EventQuestMonthlyUI>());
            }
        }

        // the slot of the mission that is on, whose button completes or hands it in
        private static EventNewbieSlot Current(EventNewbieUI ui)
        {
            return ui.MissionGrid.GetComponentsInChildren<EventNewbieSlot>().Single(x => !x.LockObj.activeSelf && !x.Clear.activeSelf);
        }
    }
}
