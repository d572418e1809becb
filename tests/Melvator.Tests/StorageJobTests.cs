using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class StorageJobTests
    {
        private const string Money = "10100000";
        private const string Wheat = "20100010";

        [Fact]
        public void BarnIsOpenedAndWheatIsSoldFromItsTooltip()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var barn = Farm.Farm.Instance.Terrain.Facilities.Values.First(x => x.DataId == Define.MelvatorHouseId);
                int money = User.Instance.GetCurrency(Money);
                int wheat = User.Instance.GetItemCount(Wheat);
                int total = User.Instance.Warehouse[Define.MelvatorHouseId].GetTotalCount();

                Tap(barn);
                Assert.True(UIManager.Instance.IsOpened<StorageUI>());
                var storage = UIManager.Instance.Get<StorageUI>();
                Assert.Equal(L.Format("Warehouse." + Define.MelvatorHouseId, total, 50), storage.LabelCount.text);
                EngineLoop.RunFrames(10);
                var slot = storage.Grid.GetComponentsInChildren<RoadSideItemSlot>().First(x => x.Icon.spriteName == Wheat);
                Assert.Equal(wheat.ToString(), slot.Label.text);

                // the item's button opens its sell tooltip: one at its default price
                TestFarm.Press(slot.gameObject);
                FloatingTooltip tooltip = FloatingUI.Instance.tooltip;
                Assert.True(tooltip.ContainerShop.gameObject.activeSelf);
                Assert.Equal("x1", tooltip.ContainerShop.LabelAmountCount.text);
                Assert.Equal("2", tooltip.ContainerShop.LabelPriceCount.text);
                TestFarm.Press(tooltip.ContainerShop.BtnSell.gameObject);
                EngineLoop.RunFrames(10);
                Assert.Equal(money + 2, User.Instance.GetCurrency(Money));
                Assert.Equal(wheat - 1, User.Instance.GetItemCount(Wheat));
                Assert.Equal(L.Format("Warehouse." + Define.MelvatorHouseId, total - 1, 50), storage.LabelCount.text);
                Assert.Equal((wheat - 1).ToString(), slot.Label.text);
                Assert.False(barn.IsFloating);
                TestFarm.Close(storage);
                Assert.False(UIManager.Instance.IsOpened<StorageUI>());
            }
        }

        [Fact]
        public void HarvestIntoAFullBarnOffersItsExpansion()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var field = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<Field>().First();

                // a crop grown at once for cash, as the field's job does it
                field.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                field.gameObject.SendMessage("OnMenuDragOver", Wheat, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => field.Model.Producing.Count > 0, 1000));
                field.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var complete = FloatingUI.Instance.progress.btnComplete.gameObject;
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => field.State == FacilityState.Complete, 1000));
                EngineLoop.RunFrames(10);

                // the barn (50 places) is filled up: a long way
                User.Instance.EarnItem("20100020", 50 - User.Instance.Warehouse[Define.MelvatorHouseId].GetTotalCount(), true);
                int wheat = User.Instance.GetItemCount(Wheat);
                field.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                field.gameObject.SendMessage("OnMenuDragOver", Define.FieldId, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<AlertStorageExpandUI>(), 100));
                Assert.Equal(wheat, User.Instance.GetItemCount(Wheat));
                Assert.Single(field.Model.Producing);

                // its button opens the barn's expansion; without the materials it can't be pressed
                TestFarm.Press(UIManager.Instance.Get<AlertStorageExpandUI>().transform.Find("BtnExtend").gameObject);
                Assert.False(UIManager.Instance.IsOpened<AlertStorageExpandUI>());
                var storage = UIManager.Instance.Get<StorageUI>();
                Assert.True(storage.ContainerExtend.activeSelf);
                Assert.Equal("50", storage.LabelCapacityBefore.text);
                Assert.Equal("75", storage.LabelCapacityAfter.text);
                Assert.False(storage.BtnExtend.isEnabled);
                EngineLoop.RunFrames(1); // a moment before the player's next touch

                // each material is bought for cash from its slot; then the barn is expanded and they are spent
                var slots = storage.Materials.GetComponentsInChildren<MaterialSlot>();
                Assert.Equal(new[] { "20800010", "20800020", "20800030" }, slots.Select(x => x.icon.spriteName));
                foreach (var slot in slots)
                {
                    TestFarm.Press(slot.icon.gameObject);
                    TestFarm.Press(UIManager.Instance.Get<BuyResourceUI>().buyMaterialBtn.gameObject);
                    Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<BuyResourceUI>(), 1000));
                }
                Assert.True(storage.BtnExtend.isEnabled);
                TestFarm.Press(storage.BtnExtend.gameObject);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.Warehouse[Define.MelvatorHouseId].Level == 2, 100));
                Assert.Equal(0, User.Instance.GetItemCount("20800010"));
                Assert.Equal("75", storage.LabelCapacityBefore.text);
            }
        }

        // a player's tap on a building, a quarter of a second long: press, release, click. The stand-in's Input never
        // reports the finger's release, which ends the building's wait for a long press; after 0.2 s the click opens the
        // building's screen at once (a quicker tap leaves it to a 0.2 s wait whose float check can fall short)
        private static void Tap(Facility target)
        {
            target.gameObject.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
            target.IsPressed = false;
            EngineLoop.RunFrames(15);
            target.gameObject.SendMessage("OnPress", false, SendMessageOptions.RequireReceiver);
            target.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
        }
    }
}
