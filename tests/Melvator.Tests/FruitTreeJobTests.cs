using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class FruitTreeJobTests
    {
        private const string Apple = "20200010";
        private const string Basket = "6101";

        [Fact]
        public void TreeIsPlantedFromTheShopAndHarvestedFromItsMenu()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                int money = User.Instance.Info.GameMoney;

                // the shop opens from the bottom bar; the tree is dragged from it onto a free place
                TestFarm.Press(FarmUI.Instance.bottom.btnShop);
                Assert.True(FarmUI.Instance.bottom.IsActive);
                var tree = (FruitTree)TestFarm.Place("80001", 12, 14);
                Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(tree.ObjectId), 1000));
                Assert.Equal(money - 30, (int)User.Instance.Info.GameMoney);
                Assert.Equal(new[] { Apple, Apple, Apple }, tree.Model.Producing);
                Assert.Equal(FacilityState.InProgress, tree.State);
                Assert.Same(tree, Farm.Farm.Instance.Terrain.Facilities[tree.ObjectId]);
                EngineLoop.RunFrames(10);

                // ripe, its menu offers the basket; dragged over the tree, it picks an apple
                tree.Model.ProducingAt -= 900; // its fifteen minutes have passed
                EngineLoop.RunFrames(10);
                Tap(tree, () => FloatingUI.Instance.menu.IsTarget(tree.DataId));
                Assert.Equal(new[] { Basket }, MenuItems());
                tree.gameObject.SendMessage("OnMenuDragOver", Basket, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.GetItemCount(Apple) == 1, 1000));
                Assert.Equal(2, tree.Model.Producing.Count);
            }
        }

        [Fact]
        public void TreeIsNotPlantedWithoutMoneyOrRoomNorFinishedWithoutCash()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                TestFarm.Press(FarmUI.Instance.bottom.btnShop);
                int trees = User.Instance.GetFacilityCount("80001");

                // over the house there is no room: the tree goes back, the shop comes up again
                var onHouse = TestFarm.Place("80001", 10, 10);
                EngineLoop.RunFrames(10);
                Assert.True(onHouse == null);
                Assert.Equal(trees, User.Instance.GetFacilityCount("80001"));
                Assert.True(FarmUI.Instance.bottom.IsActive);

                // too little money: the screen to buy the rest opens; closed, the tree goes back
                User.Instance.Info.GameMoney = 10; // the money has been spent
                var unpaid = TestFarm.Place("80001", 12, 14);
                Assert.True(UIManager.Instance.IsOpened<BuyResourceUI>());
                TestFarm.Close(UIManager.Instance.Get<BuyResourceUI>());
                EngineLoop.RunFrames(10);
                Assert.True(unpaid == null);
                Assert.Equal(10, (int)User.Instance.Info.GameMoney);
                Assert.Equal(trees, User.Instance.GetFacilityCount("80001"));

                // growing, it is finished at once only for cash: without, the cash shop opens
                User.Instance.Info.GameMoney = 1000; // and earned again
                var tree = (FruitTree)TestFarm.Place("80001", 12, 14);
                Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(tree.ObjectId), 1000));
                EngineLoop.RunFrames(10);
                User.Instance.Info.FreeCash = 0; // the cash has been spent
                Tap(tree, () => tree.HasFloatingUI);
                var complete = FloatingUI.Instance.progress.btnComplete.gameObject;
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                EngineLoop.RunFrames(10);
                Assert.True(UIManager.Instance.IsOpened<CashShopUI>());
                Assert.Equal(FacilityState.InProgress, tree.State);
            }
        }

        // A tap on the tree before the server has confirmed its planting is ignored: the player taps until it answers.
        private static void Tap(FruitTree tree, System.Func<bool> answered)
        {
            Assert.True(EngineLoop.RunUntil(() =>
            {
                tree.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                return answered();
            }, 1000));
        }

        private static string[] MenuItems()
        {
            return FloatingUI.Instance.menu.GetComponentsInChildren<FloatingMenuItem>().Select(x => x.ItemId).ToArray();
        }
    }
}
