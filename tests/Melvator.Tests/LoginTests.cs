using System.IO;
using System.Linq;
using Melvator.Farm;
using Melvator.Network;
using Melvator.Social;
using Melvator.Util;
using Melvator.Types;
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
                TestFarm.Load(server);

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
