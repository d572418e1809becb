using System.Linq;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI.FloatingUI;
using Melvator.UI.Screen;
using Xunit;

namespace Melvator.Tests
{
    public class EditModeJobTests
    {
        private const string Flower = "70001";

        [Fact]
        public void DecorationIsStoredAndPlacedAgainFromTheEditModesStorage()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var bottom = FarmUI.Instance.bottom;
                var flower = TestFarm.Place(Flower, 12, 14);
                Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(flower.ObjectId), 1000));
                string objectId = flower.ObjectId;
                EngineLoop.RunFrames(10);

                // held down, the flower rises from the ground with its menu: turn and store
                flower.gameObject.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => flower.IsFloating && FloatingUI.Instance.building.IsActive(), 200));
                var store = FloatingUI.Instance.building.btnStore.gameObject;
                Assert.True(store.activeSelf);
                store.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => flower == null, 1000));
                Assert.True(User.Instance.Facility[objectId].IsStored);
                Assert.False(Farm.Farm.Instance.Terrain.Facilities.ContainsKey(objectId));

                // the edit button starts the edit mode: the shop turns to its decorations, the storage's button shows
                TestFarm.Press(bottom.transform.Find("BtnEdit").gameObject);
                Assert.True(Farm.Farm.Instance.EditModeMgr.IsOnEditMode());
                Assert.Equal(ShopType.Deco, (ShopType)bottom.shop.CurrentTab);
                Assert.True(bottom.btnDeco.activeSelf);

                // the storage opens from its button and lists it; dragged from its slot (which takes it out of the storage), it is placed again
                TestFarm.Press(bottom.btnDeco);
                Assert.True(bottom.deco.gameObject.activeSelf);
                Assert.Equal(new[] { Flower }, TestFarm.ShopItems());
                Assert.True(TestFarm.ShopSlot(Flower).IsEnabled);
                string storedKey;
                FacilityModel model;
                Assert.True(User.Instance.TryGetStoredFacility(Flower, out storedKey, out model));
                var placed = Farm.Farm.Instance.CreateFacility(storedKey, model);
                TestFarm.Drop(placed, 14, 14);
                Assert.True(EngineLoop.RunUntil(() => !User.Instance.Facility[objectId].IsStored, 1000));
                Assert.Same(placed, Farm.Farm.Instance.Terrain.Facilities[objectId]);
                Assert.Equal(14, placed.Model.Col);
                Assert.Equal(0, User.Instance.GetFacilityStoreCount(Flower));

                // the storage closes (the slot's drag, which needs the stand-in's missing pointer, slides it down) and the
                // edit mode ends from its button
                TestFarm.Press(bottom.btnDeco);
                TestFarm.Press(FarmUI.Instance.BtnEditModeOff);
                Assert.False(Farm.Farm.Instance.EditModeMgr.IsOnEditMode());
                Assert.False(bottom.btnDeco.activeSelf);

                // the feed mill rises too, but a first-track factory is not stored: its menu has no store button
                var mill = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<Factory>().First();
                mill.gameObject.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => mill.IsFloating && FloatingUI.Instance.building.IsActive(), 200));
                Assert.False(store.activeSelf);
            }
        }
    }
}
