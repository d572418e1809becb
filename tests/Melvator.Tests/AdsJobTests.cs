using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Types;
using Melvator.UI.Screen;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class AdsJobTests
    {
        [Fact]
        public void AdIsNeverReadyAndGivesNothing()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var ads = Farm.Farm.Instance.UnityAdsManager;
                var entry = ads.AdsObject.GetComponent<UIFacility>();
                int cash = User.Instance.Info.Cash;

                // no ad is ready: the loaded farm hides the entry
                Assert.False(ads.AdsObject.activeSelf);

                // a tap on the entry while it is on screen says that no ad is ready, hides it and gives nothing
                ads.AdsObject.SetActive(true);
                entry.gameObject.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
                entry.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => !ads.AdsObject.activeSelf, 100));
                Assert.Contains(L.Get("Ads.NotReady"), StaticObjects.UIRoot.GetComponentsInChildren<FloatingMessage>().Select(x => x.text));
                EngineLoop.RunFrames(10);
                Assert.Equal(cash, User.Instance.Info.Cash);
            }
        }
    }
}
