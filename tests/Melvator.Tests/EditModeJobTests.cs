using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI.FloatingUI;
using Melvator.UI.Screen;
using Xunit;

namespace Melvator.Tests
{
    public class EditModeJobTests
    {
        private const string Flower = "70001";

        [Fact]
        public void DecorationIsLiftedAndStoredFromItsFloatingMenu()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var flower = TestFarm.Place(Flower, 12, 14);
                Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(flower.ObjectId), 1000));
                EngineLoop.RunFrames(10);

                // held down, the flower rises from the ground with its menu: turn and store
                flower.gameObject.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => flower.IsFloating && FloatingUI.Instance.building.IsActive(), 200));
                var store = FloatingUI.Instance.building.btnStore.gameObject;
                Assert.True(store.activeSelf);
                store.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => flower == null, 1000));
                Assert.True(User.Instance.Facility[flower.ObjectId].IsStored);
                Assert.False(Farm.Farm.Instance.Terrain.Facilities.ContainsKey(flower.ObjectId));
                Assert.Equal(1, User.Instance.GetFacilityStoreCount(Flower));

                // the feed mill rises too, but a first-track factory is not stored: its menu has no store button
                var mill = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<Factory>().First();
                mill.gameObject.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => mill.IsFloating && FloatingUI.Instance.building.IsActive(), 200));
                Assert.False(store.activeSelf);
            }
        }
    }
}
