using System.IO;
using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Network;
using Melvator.Social;
using Melvator.Util;
using Melvator.Types;
using Melvator.UI.small;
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

        [Fact]
        public void TitleSaysSoWhenNoServerAnswers()
        {
            string url;
            using (var server = new GameServerProcess())
            {
                url = server.Url;
            }

            // no config from the server: the title's popup says so, with its one button
            var title = TestFarm.Start(url);
            var popup = title.PrefabPopup.GetComponent<MainPopupUI>();
            Assert.True(EngineLoop.RunUntil(() => popup.gameObject.activeSelf && popup.LabelTitle.text == L.Get("ResultType.NetworkDisabled", true), 1000));
            Assert.Equal(L.Get("ResultType.NetworkDisabled.Text", true), popup.LabelText.text);
            Assert.Equal(L.Get("Btn.Ok", true), popup.LabelBtnOk.text);
            Assert.True(popup.BtnOK.gameObject.activeSelf);
            Assert.False(popup.BtnNO.gameObject.activeSelf);

            // its button closes it and asks again, which fails again
            TestFarm.Press(popup.BtnOK.gameObject);
            Assert.True(EngineLoop.RunUntil(() => !popup.gameObject.activeSelf, 100));
            Assert.True(EngineLoop.RunUntil(() => popup.gameObject.activeSelf, 1000));
            Assert.Equal(L.Get("ResultType.NetworkDisabled", true), popup.LabelTitle.text);
            Assert.False(User.Instance.Login);
        }
    }
}
