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
using System.Linq;
using Xunit;

namespace Melvator.Tests
{
    public class FarmShopJobTests
    {
        [Fact]
        public void OvenIsBoughtFromTheShopPlacedAndItsConstructionFinished()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                int money = User.Instance.Info.GameMoney;

                // the shop opens from the bottom bar on its buildings; each tab lists its own
                var shop = FarmUI.Instance.bottom.shop;
                TestFarm.Press(FarmUI.Instance.bottom.btnShop);
                Assert.True(FarmUI.Instance.bottom.IsActive);
                Assert.Contains(Define.OvenId, TestFarm.ShopItems());
                TestFarm.Press(shop.tabs[(int)ShopType.Livestock]);
                Assert.Contains(Define.ChickenId, TestFarm.ShopItems());
                Assert.DoesNotContain(Define.OvenId, TestFarm.ShopItems());
                TestFarm.Press(shop.tabs[(int)ShopType.Melvator]);
                Assert.Contains("30001", TestFarm.ShopItems());
                Assert.DoesNotContain(Define.ChickenId, TestFarm.ShopItems());
                TestFarm.Press(shop.tabs[(int)ShopType.Facility]);

                // the oven is dragged from its slot onto a free place; the jewel factory's is locked below level 5
                Assert.True(TestFarm.ShopSlot(Define.OvenId).IsEnabled);
                Assert.False(TestFarm.ShopSlot(Define.JewelFactoryId).IsEnabled);
                var oven = TestFarm.Place(Define.OvenId, 12, 14);
                Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(oven.ObjectId), 1000));
                Assert.Equal(money - 200, (int)User.Instance.Info.GameMoney);
                Assert.Same(oven, Farm.Farm.Instance.Terrain.Facilities[oven.ObjectId]);
                Assert.Equal(12, oven.Model.Col);
                Assert.Equal(14, oven.Model.Row);
                Assert.Equal(FacilityState.InProgress, oven.BuildState);
                EngineLoop.RunFrames(10);

                // its construction is finished at once for cash from its progress: the first click only warns
                int cash = User.Instance.Info.Cash;
                oven.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var complete = FloatingUI.Instance.progress.btnComplete.gameObject;
                Assert.True(complete.activeSelf);
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.Equal(FacilityState.InProgress, oven.BuildState);
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => oven.BuildState == FacilityState.Idle, 1000));
                Assert.Equal(cash - 1, User.Instance.Info.Cash);
                Assert.Equal(1, (int)oven.Model.Level);
            }
        }

        [Fact]
        public void ShopRefusesWhatCannotBeBoughtOrPlaced()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                TestFarm.Press(FarmUI.Instance.bottom.btnShop);
                int money = User.Instance.Info.GameMoney;

                // over the house there is no room: the oven goes back, the shop comes up again
                var onHouse = TestFarm.Place(Define.OvenId, 10, 10);
                EngineLoop.RunFrames(10);
                Assert.True(onHouse == null);
                Assert.True(FarmUI.Instance.bottom.IsActive);

                // one feed mill is the most a farm has: the second is refused with a message
                var secondMill = TestFarm.Place(Define.FeedFactoryId, 12, 14);
                EngineLoop.RunFrames(10);
                Assert.True(secondMill == null);
                Assert.Contains(L.Get("ResultType.FacilityCountMax", true), Messages());

                // the jewel factory opens at level 5
                var jewels = TestFarm.Place(Define.JewelFactoryId, 12, 14);
                EngineLoop.RunFrames(10);
                Assert.True(jewels == null);
                Assert.Contains(L.Get("ResultType.UnlockLevel", true), Messages());

                // too little money: the screen to buy the rest opens; closed, the oven goes back
                User.Instance.Info.GameMoney = 100; // the money has been spent
                var unpaid = TestFarm.Place(Define.OvenId, 12, 14);
                Assert.True(UIManager.Instance.IsOpened<BuyResourceUI>());
                TestFarm.Close(UIManager.Instance.Get<BuyResourceUI>());
                EngineLoop.RunFrames(10);
                Assert.True(unpaid == null);
                Assert.Equal(100, (int)User.Instance.Info.GameMoney);
                Assert.Equal(0, User.Instance.GetFacilityCount(Define.OvenId));

                // bought, its construction is not finished without cash: the cash shop opens
                User.Instance.Info.GameMoney = money; // and earned again
                var oven = TestFarm.Place(Define.OvenId, 12, 14);
                Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(oven.ObjectId), 1000));
                EngineLoop.RunFrames(10);
                User.Instance.Info.FreeCash = 0; // the cash has been spent
                oven.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var complete = FloatingUI.Instance.progress.btnComplete.gameObject;
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                EngineLoop.RunFrames(10);
                Assert.True(UIManager.Instance.IsOpened<CashShopUI>());
                Assert.Equal(FacilityState.InProgress, oven.BuildState);

                // a Melvator that takes more green points than the decorations give: their screen sends to the decorations
                UIManager.Instance.CloseAll();
                var melvator = TestFarm.Place("30003", 12, 16);
                EngineLoop.RunFrames(10);
                Assert.True(melvator == null);
                TestFarm.Press(UIManager.Instance.Get<DPConfirmUI>().transform.Find("BtnShop").gameObject);
                Assert.False(UIManager.Instance.IsOpened<DPConfirmUI>());
                Assert.Equal((int)ShopType.Deco, FarmUI.Instance.bottom.shop.CurrentTab);
            }
        }

        // the floating messages on the screen
        private static string[] Messages()
        {
            return StaticObjects.UIRoot.GetComponentsInChildren<FloatingMessage>().Select(x => x.text).ToArray();
        }
    }
}
