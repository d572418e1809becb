using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI.FloatingUI;
using Xunit;

namespace Melvator.Tests
{
    public class FarmFieldTests
    {
        [Fact]
        public void FieldProducesFromItsMenuAndIsGathered()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                var field = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<Field>().First();
                int seeds = User.Instance.GetItemCount("20100010");

                Tutorial.Tutorial.Instance.ClearAll();
                field.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(FloatingUI.Instance.menu.IsTarget(field.ObjectId));
                field.gameObject.SendMessage("OnMenuDragOver", "20100010", SendMessageOptions.RequireReceiver);
                Assert.Equal(FacilityState.InProgress, field.State);
                Assert.True(EngineLoop.RunUntil(() => field.Model.Producing.Count > 0, 1000));
                Assert.Equal(seeds - 1, User.Instance.GetItemCount("20100010"));
                Assert.Equal("20100010", field.Model.Producing.Single());

                // the crop is grown at once for cash: the first click on the progress's button only warns
                int cash = User.Instance.Info.Cash;
                field.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var complete = FloatingUI.Instance.progress.btnComplete.gameObject;
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.Equal(FacilityState.InProgress, field.State);
                complete.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => field.State == FacilityState.Complete, 1000));
                Assert.True(User.Instance.Info.Cash < cash);
                EngineLoop.RunFrames(10); // a moment passes before the player's next touch

                // gathered from its menu into the storage
                field.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(FloatingUI.Instance.menu.IsTarget(field.ObjectId));
                field.gameObject.SendMessage("OnMenuDragOver", Define.FieldId, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => field.Model.Producing.Count == 0, 1000));
                Assert.True(User.Instance.GetItemCount("20100010") > seeds - 1);
                Assert.Equal(FacilityState.Idle, field.State);
            }
        }
    }
}
