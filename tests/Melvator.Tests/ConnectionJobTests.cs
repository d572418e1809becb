using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Network;
using Melvator.Struct;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class ConnectionJobTests
    {
        [Fact]
        public void FarmPollsAndKeepsTheSessionWhenResumed()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var farm = Farm.Farm.Instance;
                string session = NetworkBehaviour.Instance.SessionId;

                // the polling starts a few seconds after the farm loads: its answer replaces the harvest event the player knows
                User.Instance.CurrentHarvest = new HarvestInfo();
                Assert.True(EngineLoop.RunUntil(() => User.Instance.CurrentHarvest == null, 5000));

                // the app goes to the background for ten minutes and comes back: the farm reconnects
                EngineLoop.Pause(true);
                PlayerPrefs.SetString("PausedAt", (Timer.GetTimestamp() - 600).ToString());
                EngineLoop.Pause(false);
                Assert.True(farm.IsReconnecting);
                Assert.True(EngineLoop.RunUntil(() => !farm.IsReconnecting, 5000));
                Assert.Equal(session, NetworkBehaviour.Instance.SessionId);
                Assert.True(User.Instance.Login);
                Assert.True(farm.IsFarmLoaded);
                Assert.Equal(4, farm.Terrain.Facilities.Values.Count(x => x.DataId == Define.FieldId));

                // more than an hour in the background: the player is logged out
                EngineLoop.RunFrames(10);
                EngineLoop.Pause(true);
                PlayerPrefs.SetString("PausedAt", (Timer.GetTimestamp() - 2 * 3600).ToString());
                EngineLoop.Pause(false);
                Assert.False(User.Instance.Login);
                Assert.Null(NetworkBehaviour.Instance.SessionId);
            }
        }

        [Fact]
        public void ResumeWithoutTheServerLogsOut()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();

                // the server can't be reached when the app comes back after ten minutes: the reconnect fails
                server.Dispose();
                EngineLoop.Pause(true);
                PlayerPrefs.SetString("PausedAt", (Timer.GetTimestamp() - 600).ToString());
                EngineLoop.Pause(false);
                Assert.True(EngineLoop.RunUntil(() => !User.Instance.Login, 5000));
                Assert.Null(NetworkBehaviour.Instance.SessionId);
            }
        }
    }
}
