using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class NpcQuestJobTests
    {
        private const string Money = "10100000";

        [Fact]
        public void VisitorsBoxesAreDeliveredAndItsRewardCollected()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var visitor = Farm.Farm.Instance.NpcQuestManager.BasketControllers[0];

                // the first visitor's cushion is broken: its repair is offered (free at level 1) and takes a minute,
                // or no time for cash
                TestFarm.Touch(visitor.gameObject);
                var ui = UIManager.Instance.Get<NpcQuestUI>();
                Assert.NotNull(ui);
                EngineLoop.RunFrames(2);
                NpcQuestSlot slot = ui.Slot[0];
                Assert.True(slot.Unlocked.activeSelf);
                Assert.True(ui.Slot[1].Locked.activeSelf);
                TestFarm.Press(slot.BtnRepair);
                TestFarm.Press(UIManager.Instance.Get<ConfirmUI>().btnOk.gameObject);
                Assert.True(EngineLoop.RunUntil(() => slot.Repairing.activeSelf, 100));
                EngineLoop.RunFrames(2);
                Assert.True(visitor.BrokenCushion.activeSelf);
                int cash = User.Instance.Info.Cash;
                var instantCall = slot.LabelInstantRepair.transform.parent.gameObject;
                TestFarm.Press(instantCall);
                TestFarm.Press(instantCall);

                // the visitor walks in and puts down its boxes
                var quest = User.Instance.NpcQuest[0];
                Assert.True(EngineLoop.RunUntil(() => slot.Box[0].gameObject.activeSelf && slot.Box[0].LabelCount.text == "x" + quest.Box[0].Count, 600));
                Assert.True(cash > User.Instance.Info.Cash);
                Assert.True(visitor.FixedCushion.activeSelf);
                Assert.True(EngineLoop.RunUntil(() => visitor.Baskets[0].gameObject.activeSelf && !visitor.IsMoving, 600));
                Assert.True(visitor.Npc.activeSelf);

                // each box is delivered (the missing items bought for gems; the delivery is the server's)
                User.Instance.Info.FreeCash += 500; // gems bought in the shop
                for (int i = 0; i < quest.Box.Count; i++)
                {
                    TestFarm.Press(slot.Box[i].gameObject);
                    Assert.True(ui.Popup.activeSelf);
                    TestFarm.Press(ui.Popup.transform.Find("BtnDeliver").gameObject);
                    var buy = UIManager.Instance.Get<BuyResourceUI>();
                    if (buy != null)
                    {
                        TestFarm.Press(buy.buyMaterialBtn.gameObject);
                    }
                    Assert.True(EngineLoop.RunUntil(() => quest.Box[i].Completed, 600));
                    EngineLoop.RunFrames(2);
                }

                // all delivered: the visitor leaves with them and comes back with its rewards
                Assert.True(slot.BtnComplete.activeSelf);
                TestFarm.Press(slot.BtnComplete);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.NpcQuest[0].Id == 2, 1000));
                quest = User.Instance.NpcQuest[0];
                Assert.NotEmpty(quest.Reward);
                Assert.True(EngineLoop.RunUntil(() => slot.Wait.activeSelf && !visitor.IsMoving, 1000));
                Assert.False(visitor.Npc.activeSelf);
                var instantWait = slot.LabelCash.transform.parent.gameObject;
                TestFarm.Press(instantWait);
                TestFarm.Press(instantWait);
                Assert.True(EngineLoop.RunUntil(() => slot.Reward[0].gameObject.activeSelf && slot.Reward[0].LabelCount.text == "x" + quest.Reward[0].Count, 600));
                Assert.True(EngineLoop.RunUntil(() => visitor.Npc.activeSelf && !visitor.IsMoving, 600));

                // the rewards are taken one by one; then the visitor's new boxes show
                int money = User.Instance.GetCurrency(Money);
                int gained = quest.Reward.Where(x => x.ObjectType == ObjectType.Currency && x.DataId == Money).Sum(x => x.Count);
                for (int i = 0; i < quest.Reward.Count; i++)
                {
                    TestFarm.Press(slot.Reward[i].gameObject);
                    Assert.True(EngineLoop.RunUntil(() => quest.Reward[i].Received, 600));
                }
                Assert.Equal(money + gained, User.Instance.GetCurrency(Money));
                Assert.True(EngineLoop.RunUntil(() => slot.Box[0].gameObject.activeSelf && slot.Box[0].LabelCount.text == "x" + quest.Box[0].Count, 600));
            }
        }
    }
}
