using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Melvator.Farm;
using Melvator.Network;
using Melvator.Social;
using Melvator.Types;
using Melvator.UnityUtils;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class LoginTests
    {
        [Fact]
        public void GuestLogsInFetchesTheDataAndReachesTheFarm()
        {
            using (var server = new GameServerProcess())
            {
                TestGame.Reset();
                foreach (string file in Directory.GetFiles(ResourceHelper.Path, "*.qlt"))
                {
                    File.Delete(file);
                }
                SocialPlugin.ClearSocialUidAll();
                ObscuredPrefs.SetString("StaticServerUrl", server.Url);
                GameSettings.Locale = "English";

                var title = Scene.Build();
                Assert.True(EngineLoop.RunUntil(() => title == null && Farm.Farm.Instance != null && Farm.Farm.Instance.IsFarmLoaded, 20000));

                Assert.False(string.IsNullOrEmpty(NetworkBehaviour.Instance.SessionId));
                Assert.Equal(server.Url, Define.GameServerURL);
                var user = User.Instance;
                Assert.True(user.Login);
                Assert.Equal("GUEST:" + SocialPlugin.GetSocialUidFromPrefs(SocialType.GUEST), user.UserId);
                Assert.Equal(1, (int)user.Info.Level);
                Assert.NotNull(user.Follows);
                Assert.True(File.Exists(Path.Combine(ResourceHelper.Path, "FacilityData.qlt")));
                Assert.Equal(4, Farm.Farm.Instance.Terrain.Facilities.Values.Count(x => x.DataId == Define.FieldId));
            }
        }
    }
}
