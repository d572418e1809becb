using System.Linq;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class LivestockJobTests
    {
        private const string Feed = "20400010";
        private const string Egg = "20500010";

        [Fact]
        public void ChickensAreFedFromTheCoopsMenuAndTheirEggsCollected()
        {
            using (var server = new GameServerProcess())
            {
                LoadFarm(server);
                var coop = FindCoop();
                int money = User.Instance.Info.GameMoney;

                // the empty coop, touched, opens the shop on its animals; a chicken dragged from it lands in the coop
                coop.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(FarmUI.Instance.bottom.IsActive);
                Assert.Equal(ShopType.Livestock, (ShopType)FarmUI.Instance.bottom.shop.CurrentTab);
                Assert.True(TestFarm.ShopSlot(Define.ChickenId).IsEnabled);
                var chicken = BuyChicken(coop);
                Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(chicken.ObjectId), 1000));
                Assert.Equal(money - 50, (int)User.Instance.Info.GameMoney);
                Assert.Equal(new[] { chicken.ObjectId }, coop.Model.Livestocks);
                EngineLoop.RunFrames(10);

                // the coop's menu offers the feed; dragged over the chicken, it eats
                int feeds = User.Instance.GetItemCount(Feed);
                coop.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(FloatingUI.Instance.menu.IsTarget(coop.ObjectId));
                Assert.Equal(new[] { Feed }, MenuItems());
                chicken.gameObject.SendMessage("OnMenuDragOver", Feed, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => chicken.Model.Producing.Count > 0, 1000));
                Assert.Equal(feeds - 1, User.Instance.GetItemCount(Feed));
                Assert.Equal(FacilityState.InProgress, chicken.State);
                EngineLoop.RunFrames(10);

                // its progress's button lays the egg at once for cash: the first click only warns
                int cash = User.Instance.Info.Cash;
                chicken.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var complete = FloatingUI.Instance.progress.btnComplete.gameObject;
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.Equal(FacilityState.InProgress, chicken.State);
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => chicken.State == FacilityState.Complete, 1000));
                Assert.True(User.Instance.Info.Cash < cash);
                EngineLoop.RunFrames(10);

                // a click on the coop collects the egg
                coop.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => chicken.Model.Producing.Count == 0, 1000));
                Assert.Equal(1, User.Instance.GetItemCount(Egg));
                Assert.Equal(FacilityState.Idle, chicken.State);
            }
        }

        [Fact]
        public void CoopAsksForWhatIsMissing()
        {
            using (var server = new GameServerProcess())
            {
                LoadFarm(server);
                var coop = FindCoop();
                var chicken = BuyChicken(coop);
                Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(chicken.ObjectId), 1000));
                EngineLoop.RunFrames(10);

                // no feed: the screen to buy it opens; buying there feeds the chicken
                User.Instance.SpendItem(Feed, User.Instance.GetItemCount(Feed)); // the feed has gone to other animals
                coop.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                chicken.gameObject.SendMessage("OnMenuDragOver", Feed, SendMessageOptions.RequireReceiver);
                EngineLoop.RunFrames(10);
                Assert.True(UIManager.Instance.IsOpened<BuyResourceUI>());
                Assert.Equal(FacilityState.Idle, chicken.State);
                int cash = User.Instance.Info.Cash;
                TestFarm.Press(UIManager.Instance.Get<BuyResourceUI>().buyMaterialBtn.gameObject);
                Assert.True(EngineLoop.RunUntil(() => chicken.State == FacilityState.InProgress, 1000));
                Assert.False(UIManager.Instance.IsOpened<BuyResourceUI>());
                Assert.True(User.Instance.Info.Cash < cash);
                Assert.Equal(0, User.Instance.GetItemCount(Feed));
                EngineLoop.RunFrames(10);

                // no cash to lay the egg at once: the cash shop opens
                User.Instance.Info.FreeCash = 0; // the cash has been spent
                chicken.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var complete = FloatingUI.Instance.progress.btnComplete.gameObject;
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                EngineLoop.RunFrames(10);
                Assert.True(UIManager.Instance.IsOpened<CashShopUI>());
                Assert.Equal(FacilityState.InProgress, chicken.State);
                UIManager.Instance.CloseAll();

                // the egg is laid but the storage is full: its expansion is offered, the egg stays
                chicken.Model.ProducingAt -= 600; // its ten minutes have passed
                User.Instance.EarnItem("30300040", 50 - User.Instance.GetItemCount("30300040"), true); // the storage (50) has filled up
                coop.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                EngineLoop.RunFrames(10);
                Assert.True(UIManager.Instance.IsOpened<AlertStorageExpandUI>());
                Assert.Equal(FacilityState.Complete, chicken.State);
                Assert.Equal(0, User.Instance.GetItemCount(Egg));
                UIManager.Instance.CloseAll();

                // too little money for another chicken: the buy screen opens; closed, the chicken goes back
                User.Instance.Info.GameMoney = 10; // the money has been spent
                var second = BuyChicken(coop);
                Assert.True(UIManager.Instance.IsOpened<BuyResourceUI>());
                TestFarm.Close(UIManager.Instance.Get<BuyResourceUI>());
                EngineLoop.RunFrames(10);
                Assert.True(second == null);
                Assert.Equal(new[] { chicken.ObjectId }, coop.Model.Livestocks);
                Assert.Equal(10, (int)User.Instance.Info.GameMoney);
            }
        }

        private static void LoadFarm(GameServerProcess server)
        {
            TestFarm.Load(server);
            Tutorial.Tutorial.Instance.ClearAll();
            EngineLoop.RunFrames(10);
        }

        private static Cage FindCoop()
        {
            return Farm.Farm.Instance.Terrain.Facilities.Values.OfType<Cage>().First();
        }

        // The chicken dragged from the shop (FarmShopSlot.OnDrag) and let go over the coop. The stand-in has no pointer:
        // the chicken is put where the pointer leaves it, and what Livestock.Land does there follows.
        private static Livestock BuyChicken(Cage coop)
        {
            var chicken = (Livestock)Farm.Farm.Instance.CreateTempFacility(Define.ChickenId);
            EngineLoop.RunFrames(1);
            chicken.transform.position = coop.transform.position;
            chicken.IsFloating = false;
            chicken.IsDragging = false;
            CommonHelper.TryBuyFacility(chicken.DataId, chicken.ContinueBuy, chicken.CancelBuy);
            return chicken;
        }

        private static string[] MenuItems()
        {
            return FloatingUI.Instance.menu.GetComponentsInChildren<FloatingMenuItem>().Select(x => x.ItemId).ToArray();
        }
    }
}
