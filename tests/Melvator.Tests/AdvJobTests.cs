using UnityEngine;
using Melvator.Farm;
using Melvator.Helper;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class AdvJobTests
    {
        private const string Money = "10100000";
        private const string Wheat = "20100010";
        private const string Adventurer = "30007";

        [Fact]
        public void BrokenDockIsRepairedAndFinishedAtOnceForCash()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var manager = Farm.Farm.Instance.AdvManager;
                GameEvent.GameEvent.OnFarmRender(null, null); // the farm draws the dock again with the state set above
                var dock = manager.AdvBreakDock.gameObject;

                // below the unlock level the dock only shows its teaser
                dock.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<PopupTeaserUI>());
                UIManager.Instance.CloseAll();

                // the repair costs 1000 game money; the player lacks 100, which it buys for cash on the way
                User.Instance.Info.Level = 14; // the airship unlocks at level 14
                User.Instance.SpendCurrency(Money, 100); // the player spent 100 of its 1000 game money
                int cash = User.Instance.Info.Cash;
                dock.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var repair = UIManager.Instance.Get<RepairUI>();
                Assert.NotNull(repair);
                TestFarm.Press(repair.transform.Find("BtnRepair").gameObject);
                var buy = UIManager.Instance.Get<BuyResourceUI>();
                Assert.NotNull(buy);
                TestFarm.Press(buy.buyMaterialBtn.gameObject);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.AdvDockRepairStartTime > 0, 1000));
                Assert.Equal(0, User.Instance.GetCurrency(Money));
                Assert.Equal(cash - 19, User.Instance.Info.Cash); // 100 game money at 5.4 a cash
                Assert.False(UIManager.Instance.IsOpened<RepairUI>());
                Assert.True(manager.AdvRepairAnim.activeSelf);
                EngineLoop.RunFrames(10);

                // finishing at once costs a cash a minute, 480 for the eight hours: the player's 31 lead to the cash shop
                dock.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var complete = FloatingUI.Instance.progress.btnComplete.gameObject;
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<CashShopUI>());
                Assert.False(User.Instance.AdvDockRepiarIsComplete);
                UIManager.Instance.CloseAll();

                User.Instance.Info.FreeCash += 500; // cash bought in the shop
                cash = User.Instance.Info.Cash;
                dock.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver); // the first touch on a price only warns
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.AdvDockRepiarIsComplete, 1000));
                Assert.Equal(cash - 480, User.Instance.Info.Cash);
                Assert.True(manager.AdvDock.activeSelf);
                Assert.False(dock.activeSelf);
            }
        }

        [Fact]
        public void FirstAirshipComesToTheRepairedDockAndLeavesLoaded()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                User.Instance.Info.Level = 14; // the airship unlocks at level 14
                User.Instance.AdvDockRepairStartTime = Timer.GetTimestamp() - 28800; // the dock's repair started eight hours ago
                var manager = Farm.Farm.Instance.AdvManager;
                GameEvent.GameEvent.OnFarmRender(null, null); // the farm draws the dock again with the state set above

                // an adventurer Melvator bought on the farm (800 money); its home repaired, it fed and rested (a long way)
                var rider = MelvatorJobTests.Buy(Adventurer);
                MelvatorJobTests.Home().Model.Activate();
                var melvator = User.Instance.Qltons[rider.ObjectId];
                melvator.EarnEnergy(30, 100);
                melvator.FinishAt = Timer.GetTimestamp();

                // the farm sees the repair time over and finishes it
                Assert.True(EngineLoop.RunUntil(() => User.Instance.AdvDockRepiarIsComplete, 1000));
                Assert.True(manager.AdvDock.activeSelf);

                // the first touch on the dock calls the first airship: it asks for ten wheat and one 20300020 (a food)
                TestGame.SeedRandom(User.Instance, 7);
                TestFarm.Touch(manager.AdvDock);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.AdvQuest != null && !manager.AdvAirship.IsMoving, 1000));
                var quest = User.Instance.AdvQuest;
                Assert.True(quest.IsInProgress());
                Assert.True(manager.AdvAirship.gameObject.activeSelf);
                Assert.Equal(new[] { Wheat, "20300020" }, quest.Orders.ConvertAll(x => x.DataId));

                // the airship takes a moment to land: the dock counts its time on the clock
                System.Threading.Thread.Sleep(1000);
                Assert.True(EngineLoop.RunUntil(() => StaticObjects.Instance.AdvRemainTime > 0, 200));
                TestFarm.Touch(manager.AdvAirship.gameObject);
                var ui = UIManager.Instance.Get<AdvMainUI>();
                Assert.NotNull(ui);
                EngineLoop.RunFrames(2);

                // the friends are asked for help with the second order
                Assert.False(ui.Orders[1].Help.activeSelf);
                TestFarm.Press(ui.Orders[1].gameObject);
                TestFarm.Press(ui.BtnHelp.gameObject);
                Assert.True(EngineLoop.RunUntil(() => quest.IsHelpedSlot(1), 1000));
                Assert.True(ui.Orders[1].Help.activeSelf);

                // the wheat is the player's last: it is loaded once the player confirms
                int money = User.Instance.GetCurrency(Money);
                TestFarm.Press(ui.Orders[0].gameObject);
                TestFarm.Press(ui.BtnOk.gameObject);
                var lastUse = UIManager.Instance.Get<CommonUI>();
                Assert.NotNull(lastUse);
                lastUse.btnOK.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => quest.Orders[0].IsCompleted, 1000));
                Assert.Equal(0, User.Instance.GetItemCount(Wheat));
                Assert.Equal(money + quest.Orders[0].RewardGameMoney, User.Instance.GetCurrency(Money));
                Assert.False(ui.SendBtn.GetComponent<Collider>().enabled);

                // the player has none of the second order's goods: they are bought for cash on the way
                int cash = User.Instance.Info.Cash;
                TestFarm.Press(ui.Orders[1].gameObject);
                TestFarm.Press(ui.BtnOk.gameObject);
                var buy = UIManager.Instance.Get<BuyResourceUI>();
                Assert.NotNull(buy);
                TestFarm.Press(buy.buyMaterialBtn.gameObject);
                Assert.True(EngineLoop.RunUntil(() => quest.Orders[1].IsCompleted, 1000));
                Assert.Equal(cash - 3, User.Instance.Info.Cash); // its InstantCash
                Assert.True(ui.SendBtn.GetComponent<Collider>().enabled);

                // the adventurer Melvator is chosen to ride along
                TestFarm.Press(ui.SelectMelvator);
                var select = UIManager.Instance.Get<MelvatorSelectUI>();
                var slot = MelvatorJobTests.Slot<MelvatorSelectSlot>(select.List, 0);
                Assert.Equal(melvator.Name, slot.LabelName.text);
                TestFarm.Press(slot.ContainerAction.transform.Find("BtnSelect").gameObject);
                Assert.False(UIManager.Instance.IsOpened<MelvatorSelectUI>());
                Assert.True(ui.ContainerMelvatorSelected.activeSelf);
                Assert.Equal("-20", ui.LabelMelvatorEnergy.text);

                // the airship leaves loaded: the trip's rewards, and the next airship comes after the waiting time
                money = User.Instance.GetCurrency(Money);
                int points = User.Instance.GetCurrency(quest.RewardMelvatorPointId);
                int special = User.Instance.GetItemCount(quest.RewardSpecial.DataId);
                TestFarm.Press(ui.SendBtn.gameObject);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.AdvQuest != quest, 1000));
                Assert.True(User.Instance.GetCurrency(Money) >= money + quest.RewardGameMoney); // and the Melvator's reward
                Assert.Equal(points + quest.RewardMelvatorPoint, User.Instance.GetCurrency(quest.RewardMelvatorPointId));
                Assert.Equal(special + 1, User.Instance.GetItemCount(quest.RewardSpecial.DataId));
                Assert.False(User.Instance.AdvQuest.IsInProgress());
                Assert.Equal(quest.RewardMelvatorPoint, User.Instance.AdvQuest.RewardQPComplete);
                Assert.Equal(10, (int)melvator.Energy); // the ride took 20
                Assert.Equal(10, (int)melvator.Exp);

                // when the screen's closing tween ends, the rewards are shown, then what the Melvator brought back
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<AdvMainUI>(), 200));
                var reward = UIManager.Instance.Get<AdvRewardUI>();
                Assert.NotNull(reward);
                Assert.Equal("x " + quest.RewardGameMoney, reward.LabelGameMoney.text);
                TestFarm.Close(reward);
                Assert.False(UIManager.Instance.IsOpened<AdvRewardUI>());
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<MelvatorWorkResultUI>(), 100));
                Assert.True(EngineLoop.RunUntil(() => !manager.AdvAirship.gameObject.activeSelf, 1000));
            }
        }

        [Fact]
        public void WaitingAirshipIsCalledSentAwayAndReplaced()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                User.Instance.Info.Level = 14; // the airship unlocks at level 14
                User.Instance.AdvDockRepiarIsComplete = true; // the dock was repaired
                User.Instance.AdvQuest = AdvQuestHelper.Create(User.Instance.Context, null, Timer.GetTimestamp() + 3600); // the next airship comes in an hour
                var manager = Farm.Farm.Instance.AdvManager;
                GameEvent.GameEvent.OnFarmRender(null, null); // the farm draws the dock again with the state set above
                Assert.True(EngineLoop.RunUntil(() => StaticObjects.Instance.AdvRemainTime > 0, 200));
                var quest = User.Instance.AdvQuest;

                // calling it at once costs a cash a minute: the player's 50 lead to the cash shop
                TestFarm.Touch(manager.AdvDock);
                var wait = UIManager.Instance.Get<AdvWaitUI>();
                Assert.NotNull(wait);
                TestFarm.Press(wait.BtnDash);
                TestFarm.Press(UIManager.Instance.Get<AdvDashUI>().transform.Find("BtnDash").gameObject);
                Assert.True(UIManager.Instance.IsOpened<CashShopUI>());
                Assert.False(quest.IsInProgress());
                TestFarm.Close(UIManager.Instance.Get<CashShopUI>());

                User.Instance.Info.FreeCash += 100; // cash bought in the shop
                int cash = User.Instance.Info.Cash;
                TestFarm.Press(wait.BtnDash);
                TestFarm.Press(UIManager.Instance.Get<AdvDashUI>().transform.Find("BtnDash").gameObject);
                Assert.True(EngineLoop.RunUntil(() => quest.IsInProgress(), 1000));
                Assert.Equal(cash - 60, User.Instance.Info.Cash);
                Assert.False(UIManager.Instance.IsOpened<AdvWaitUI>());
                Assert.True(manager.AdvAirship.gameObject.activeSelf);

                // sent away with nothing loaded, after the player confirms: the next one comes after the waiting time
                System.Threading.Thread.Sleep(1000); // the airship takes a moment to land: the dock counts its time on the clock
                EngineLoop.RunFrames(70);
                TestFarm.Touch(manager.AdvAirship.gameObject);
                var ui = UIManager.Instance.Get<AdvMainUI>();
                Assert.NotNull(ui);
                EngineLoop.RunFrames(2);
                TestFarm.Press(ui.SendBtn.gameObject);
                UIManager.Instance.Get<CommonUI>().btnOK.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.AdvQuest != quest, 1000));
                quest = User.Instance.AdvQuest;
                Assert.True(quest.StartedAt > Timer.GetTimestamp() + 3600);
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<AdvMainUI>(), 200)); // the screen's closing tween ends
                Assert.False(UIManager.Instance.IsOpened<AdvRewardUI>());

                // once its time at the dock and the waiting after it are over, the farm asks for a new one, which comes at once
                quest.StartedAt -= 14400 + 36000 + 14400 + 60; // its wait, its ten hours at the dock and the next wait pass
                Assert.True(EngineLoop.RunUntil(() => User.Instance.AdvQuest != quest, 1000));
                Assert.Equal(quest.AdvId + 1, User.Instance.AdvQuest.AdvId);
                Assert.True(User.Instance.AdvQuest.IsInProgress());
                Assert.True(EngineLoop.RunUntil(() => manager.AdvAirship.gameObject.activeSelf, 100));

                // the ranking board: the stand-in's ranking is empty
                TestFarm.Touch(manager.AdvDock.transform.Find("AdvRankBoard").gameObject);
                var rank = UIManager.Instance.Get<AdvRankUI>();
                Assert.NotNull(rank);
                Assert.True(EngineLoop.RunUntil(() => rank.LabelNoList.activeSelf, 1000));
                Assert.True(rank.MyRankSlot.gameObject.activeSelf);
                Assert.False(rank.LabelError.activeSelf);
            }
        }
    }
}
