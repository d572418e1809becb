using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class NpcQuestJobTests
    {
        private const string Wheat = "20100010";
        private const string Corn = "20100020";
        private const string Money = "10100000";

        [Fact]
        public void VisitorsBasketsAreFilledAndItsRewardCollected()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                // a visitor with two baskets (the repair of its cushion and its arrival: a long way)
                User.Instance.NpcQuest = new List<NpcQuestModel>
                {
                    new NpcQuestModel
                    {
                        Id = 1,
                        StartedAt = Timer.GetTimestamp() - 10,
                        Box = new List<BoxInfo> { new BoxInfo(Wheat, 2), new BoxInfo(Corn, 20) },
                    },
                };

                // the basket's button (the stand-in's farm has no baskets)
                var ui = UIManager.Instance.Open<NpcQuestUI>();
                AddSlots(ui);
                EngineLoop.RunFrames(5);
                Assert.True(UIManager.Instance.IsOpened<NpcQuestUI>());
                NpcQuestSlot slot = ui.Slot[0];
                Assert.True(slot.Open.activeSelf);
                Assert.Equal("x2", slot.Box[0].LabelCount.text);
                Assert.True(slot.Box[0].Check.activeSelf);
                Assert.Equal("x20", slot.Box[1].LabelCount.text);
                Assert.False(slot.Box[1].Check.activeSelf);
                Assert.False(slot.BtnComplete.activeSelf);

                // 6 corn of 20: delivering offers the missing 14 for cash
                slot.Box[1].OnSelectBox();
                Assert.True(ui.Popup.activeSelf);
                Assert.Equal("[FF5753]6[714432]/20", ui.LabelCountPopup.text);
                ui.OnPartlyComplete();
                var buy = UIManager.Instance.Get<BuyResourceUI>();
                Assert.Equal("x14", buy.grid.GetComponentInChildren<UILabel>().text);
                buy.OnClose();
                Assert.False(User.Instance.NpcQuest[0].Box[1].Completed);

                // both baskets delivered (the delivery is the server's; its stand-in answers empty)
                User.Instance.NpcQuest[0].Box.ForEach(x => x.Completed = true);
                ui.Restart(0);
                Assert.True(slot.BtnComplete.activeSelf);
                slot.OnComplete();
                Assert.True(EngineLoop.RunUntil(() => User.Instance.NpcQuest[0].Id == 2, 1000));
                var quest = User.Instance.NpcQuest[0];
                Assert.NotEmpty(quest.Reward);
                EngineLoop.RunFrames(120);
                Assert.True(slot.Wait.activeSelf);

                // the visitor comes back with the rewards at once for cash (30 minutes: 30 cash; the first touch warns)
                int cash = User.Instance.Info.Cash;
                slot.OnInstantCall(slot.LabelCash.gameObject);
                slot.OnInstantCall(slot.LabelCash.gameObject);
                Assert.True(EngineLoop.RunUntil(() => slot.Reward[0].LabelCount.text == "x" + quest.Reward[0].Count, 600));
                Assert.Equal(cash - 30, User.Instance.Info.Cash);
                int money = User.Instance.GetCurrency(Money);
                int gained = quest.Reward.Where(x => x.ObjectType == ObjectType.Currency && x.DataId == Money).Sum(x => x.Count);
                for (int i = 0; i < quest.Reward.Count; i++)
                {
                    slot.Reward[i].OnGetReward();
                }
                Assert.True(EngineLoop.RunUntil(() => quest.Reward.All(x => x.Received), 600));
                Assert.Equal(money + gained, User.Instance.GetCurrency(Money));
                Assert.False(slot.Reward[0].Icon.gameObject.activeSelf);

                // then the visitor's new baskets show
                Assert.True(EngineLoop.RunUntil(() => slot.Box[0].gameObject.activeSelf && slot.Box[0].LabelCount.text == "x" + quest.Box[0].Count, 600));
            }
        }

        // the screen's prefab holds three quest slots with their baskets and rewards (the stand-in's placeholder has none)
        private static void AddSlots(NpcQuestUI ui)
        {
            for (int i = 0; i < 3; i++)
            {
                var slot = NGUITools.AddChild(ui.gameObject).AddComponent<NpcQuestSlot>();
                for (int j = 0; j < 5; j++)
                {
                    slot.Box.Add(NGUITools.AddChild(slot.gameObject).AddComponent<NpcQuestBoxSlot>());
                    slot.Reward.Add(NGUITools.AddChild(slot.gameObject).AddComponent<NpcQuestRewardSlot>());
                }
                ui.Slot.Add(slot);
            }
        }
    }
}
