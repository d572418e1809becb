using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class RoadsideShopJobTests
    {
        private const string Wheat = "20100010";
        private const string Corn = "20100020";

        [Fact]
        public void GoodsAreListedInTheRoadsideShopAndTheSaleIsCollected()
        {
            using (var server = new GameServerProcess())
            {
                LoadFarm(server);
                var ui = OpenShopAtLevel6();
                var user = User.Instance;
                Assert.True(user.UserShop[0].IsEmpty);
                // the next slot (data row 2) is offered for 5 cash
                Assert.Contains(ui.Grid.GetComponentsInChildren<UILabel>(), x => x.text == "5");
                // and the first follow slot (data row 1) opens with 3 friends
                Assert.Contains(ui.Grid.GetComponentsInChildren<UILabel>(), x => x.text == L.Format("UnlockAtFriend", 3));

                // an empty slot opens the goods to choose from; half of the wheat at the default price
                var select = SelectVegetables(ui);
                Assert.Contains(select.dataList, x => x.DataId == Wheat && x.Count == 10);
                TestFarm.Press(ItemSlot(select, Wheat));
                Assert.Equal("x5", select.LabelAmountCount.text);
                Assert.Equal("x15", select.LabelPriceCount.text);
                Assert.True(select.BtnEntry.isEnabled);
                // sent: the screen closes and the slot shows the goods on sale
                TestFarm.Press(select.BtnEntry.gameObject);
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<RoadSideShopSelectUI>(), 5000));
                Assert.True(UIManager.Instance.IsOpened<RoadSideShopUI>());
                Assert.True(EngineLoop.RunUntil(() => !ui.HasProgressingSlot(), 100));
                Assert.Equal(Wheat, (string)user.UserShop[0].ItemID);
                Assert.Equal(5, (int)user.UserShop[0].Quantity);
                Assert.True(ui.userShopSlot[0].iconSprite.gameObject.activeSelf);

                // a friend buys the goods: the polling tells the sale and the shop's indicator shows
                var indicator = Farm.Farm.Instance.RoadsideShop.GetComponent<UIFacility>().Indicator;
                user.UpdateUserShopIndicator(new Dictionary<int, UserShopModel> { { 0, new UserShopModel { ItemID = Wheat, Quantity = 5, Price = 15, BuyerUserId = "friend" } } });
                Assert.True(indicator.Icon.activeSelf);

                // the sold slot is collected
                TestFarm.Press(ui.userShopSlot[0].gameObject);
                Assert.True(EngineLoop.RunUntil(() => user.UserShop[0].IsEmpty, 5000));
                Assert.False(indicator.Icon.activeSelf);
                Assert.False(ui.HasProgressingSlot());
                TestFarm.Close(ui);
                Assert.False(UIManager.Instance.IsOpened<RoadSideShopUI>());
            }
        }

        [Fact]
        public void ShopIsLockedBelowLevel6AndTheLastCropIsSoldOnlyAfterTwoWarnings()
        {
            using (var server = new GameServerProcess())
            {
                LoadFarm(server);
                TestFarm.Touch(Farm.Farm.Instance.RoadsideShop);
                EngineLoop.RunFrames(30);
                Assert.False(UIManager.Instance.IsOpened<RoadSideShopUI>());
                Assert.Contains(L.Format("Tooltip.Open.RequireUserLevel", 6), Messages());

                var ui = OpenShopAtLevel6();
                var user = User.Instance;
                user.SpendItem(Corn, 5); // the player has planted all corn but one
                var select = SelectVegetables(ui);
                TestFarm.Press(ItemSlot(select, Corn));
                Assert.Equal("x1", select.LabelAmountCount.text);

                // the last corn: asked twice, then sent; the server can't be reached and says so
                Define.GameServerURL = "http://127.0.0.1:1";
                TestFarm.Press(select.BtnEntry.gameObject);
                var warning = UIManager.Instance.Get<CommonUI>();
                Assert.Equal(L.Format("LastUse.Text", L.Item(Corn)), warning.labelText.text);
                warning.btnOK.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var again = UIManager.Instance.Get<CommonUI>();
                Assert.Equal(L.Format("LastUse.Confirmed.Text", L.Item(Corn)), again.labelText.text);
                again.btnOK.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                string networkError = L.Get("ResultType.NetworkException", true);
                Assert.True(EngineLoop.RunUntil(() => StaticObjects.UIRoot.GetComponentsInChildren<CommonUI>().Any(x => x.labelTitle.text == networkError), 5000));
                Assert.True(UIManager.Instance.IsOpened<RoadSideShopSelectUI>());
                Assert.Equal(1, user.GetItemCount(Corn));
            }
        }

        [Fact]
        public void FriendsShopIsOpenedOnTheirFarm()
        {
            using (var server = new GameServerProcess())
            {
                LoadFarm(server);
                var user = User.Instance;
                user.Info.Level = 6; // the level the shop unlocks at
                PlayerInfoUI.Show(new UserPartInfo { UserId = "GUEST:friend", Name = "Friend", Level = 7 });
                TestFarm.Press(UIManager.Instance.Get<PlayerInfoUI>().Btn);
                Assert.True(EngineLoop.RunUntil(() => user.IsVisiting && Farm.Farm.Instance.IsFarmLoaded && !Farm.Farm.Instance.IsMovingToOtherFarm, 5000));
                EngineLoop.RunFrames(60);

                // the friend's shop: its free slot, with nothing on sale (the stand-in keeps no one's goods) and nothing to put
                TestFarm.Touch(Farm.Farm.Instance.RoadsideShop);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<RoadSideShopUI>(), 100));
                var ui = UIManager.Instance.Get<RoadSideShopUI>();
                Assert.True(EngineLoop.RunUntil(() => ui.userShopSlot.Count == 1, 5000));
                Assert.True(user.VisitingUserShop[0].IsEmpty);
                Assert.True(ui.buyCountObject.activeSelf);
                TestFarm.Press(ui.userShopSlot[0].gameObject);
                Assert.False(UIManager.Instance.IsOpened<RoadSideShopSelectUI>());
            }
        }

        private static void LoadFarm(GameServerProcess server)
        {
            TestFarm.Load(server);
            Tutorial.Tutorial.Instance.ClearAll();
        }

        /// <summary>
        /// The player at level 6 opens the roadside shop from its object: its one slot is loaded.
        /// </summary>
        private static RoadSideShopUI OpenShopAtLevel6()
        {
            User.Instance.Info.Level = 6; // the level the shop unlocks at
            EngineLoop.RunFrames(10);
            TestFarm.Touch(Farm.Farm.Instance.RoadsideShop);
            Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<RoadSideShopUI>(), 100));
            var ui = UIManager.Instance.Get<RoadSideShopUI>();
            Assert.True(EngineLoop.RunUntil(() => ui.userShopSlot.Count == 1, 5000));
            return ui;
        }

        /// <summary>
        /// The first slot (empty) opens the goods; its default tab lists the vegetable warehouse.
        /// </summary>
        private static RoadSideShopSelectUI SelectVegetables(RoadSideShopUI ui)
        {
            TestFarm.Press(ui.userShopSlot[0].gameObject);
            Assert.True(UIManager.Instance.IsOpened<RoadSideShopSelectUI>());
            var select = UIManager.Instance.Get<RoadSideShopSelectUI>();
            EngineLoop.RunFrames(3);
            Assert.Equal("50003", select.DefaultTab.name);
            return select;
        }

        /// <summary>
        /// The list's item that shows the item.
        /// </summary>
        private static GameObject ItemSlot(RoadSideShopSelectUI select, string itemId)
        {
            return select.List.GetComponentsInChildren<RoadSideItemSlot>().Single(x => x.Icon.spriteName == itemId).gameObject;
        }

        private static string[] Messages()
        {
            return StaticObjects.UIRoot.GetComponentsInChildren<FloatingMessage>().Select(x => x.text).ToArray();
        }
    }
}
