using UnityEngine;
using Melvator.Farm;
using Melvator.Social;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Xunit;

namespace Melvator.Tests
{
    public class AccountLinkJobTests
    {
        [Fact]
        public void SignInIsNeverGrantedAndTheAccountStaysUnlinked()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                TestFarm.Press(TestFarm.MenuButton("BtnSettings"));
                var options = UIManager.Instance.Get<OptionUI>();
                EngineLoop.RunFrames(5);
                Assert.True(options.BtnFacebookUnconnected.gameObject.activeSelf);
                Assert.True(options.BtnGoogleUnconnected.gameObject.activeSelf);

                options.BtnFacebookUnconnected.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                options.BtnGoogleUnconnected.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                EngineLoop.RunFrames(10);

                // the screen still offers to link both and says that they are needed
                Assert.True(UIManager.Instance.IsOpened<OptionUI>());
                Assert.True(options.BtnFacebookUnconnected.gameObject.activeSelf);
                Assert.False(options.BtnFacebookConnected.gameObject.activeSelf);
                Assert.True(options.LabelNeedFacebook.gameObject.activeSelf);
                Assert.True(options.BtnGoogleUnconnected.gameObject.activeSelf);
                Assert.False(options.BtnGoogleConnected.gameObject.activeSelf);
                Assert.True(options.LabelNeedGoogle.gameObject.activeSelf);

                // the player stays a guest: no platform uid is kept
                Assert.Equal(string.Empty, SocialPlugin.GetSocialUidFromPrefs(SocialType.FACEBOOK));
                Assert.Equal(string.Empty, SocialPlugin.GetSocialUidFromPrefs(SocialType.GOOGLE));
                Assert.Equal(SocialType.GUEST, SocialPlugin.GetSocialTypeFromPrefs());
                Assert.Equal(SocialType.GUEST, User.Instance.SocialInfo.SocialType);
            }
        }
    }
}
