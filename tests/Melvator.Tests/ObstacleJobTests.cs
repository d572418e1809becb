using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class ObstacleJobTests
    {
        private const string Saw = "20700020";

        [Fact]
        public void BushIsClearedWithTheSawFromItsMenu()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var bushes = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<Obstacle>().Where(x => x.DataId == Define.ObstacleBushId).ToList();
                Assert.Equal(2, bushes.Count);
                int saws = User.Instance.GetItemCount(Saw);

                // the bush's menu offers the saw; dragged onto the bush, it clears it
                var bush = bushes[0];
                bush.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(FloatingUI.Instance.menu.IsTarget(bush.ObjectId));
                bush.gameObject.SendMessage("OnMenuDragOver", Saw, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => !Farm.Farm.Instance.Terrain.Facilities.ContainsKey(bush.ObjectId), 1000));
                Assert.Equal(saws - 1, User.Instance.GetItemCount(Saw));
                Assert.Single(User.Instance.Obstacles[Define.ObstacleBushId]);
                Assert.False(bush.gameObject.activeSelf);

                // with no saw left the next bush offers to buy one
                var next = bushes[1];
                next.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                next.gameObject.SendMessage("OnMenuDragOver", Saw, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<BuyResourceUI>());
                Assert.True(Farm.Farm.Instance.Terrain.Facilities.ContainsKey(next.ObjectId));
            }
        }
    }
}
