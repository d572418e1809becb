using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Struct;
using UnityEngine;
using Xunit;

namespace Melvator.Tests
{
    public class CouponJobTests
    {
        [Fact]
        public void CouponIsRedeemedFromTheOptions()
        {
            bool offered = SystemOption.OpenOptionCoupon;
            try
            {
                using (var server = new GameServerProcess())
                {
                    SetAppInfoFlag(server, "OpenOptionCoupon", true);
                    TestFarm.Load(server);
                    Tutorial.Tutorial.Instance.ClearAll();

                    TestFarm.Press(TestFarm.MenuButton("BtnSettings"));
                    Assert.True(UIManager.Instance.IsOpened<OptionUI>());
                    var option = UIManager.Instance.Get<OptionUI>();
                    EngineLoop.RunFrames(1);
                    Assert.True(option.OptionCoupon.activeSelf);
                    TestFarm.Press(option.OptionCoupon);
                    Assert.True(UIManager.Instance.IsOpened<OptionCouponUI>());
                    var coupon = UIManager.Instance.Get<OptionCouponUI>();

                    // no code typed: nothing is sent
                    var submit = coupon.transform.Find("BtnSubmit").gameObject;
                    TestFarm.Press(submit);
                    EngineLoop.RunFrames(10);
                    Assert.True(UIManager.Instance.IsOpened<OptionCouponUI>());
                    Assert.False(UIManager.Instance.IsOpened<AlertUI>());

                    // only letters and digits are kept
                    coupon.InputChat.value = "SPRING-2024!";
                    Assert.Equal("SPRING2024", coupon.InputChat.value);
                    TestFarm.Press(submit);
                    Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<OptionCouponUI>(), 1000));
                    Assert.True(UIManager.Instance.IsOpened<AlertUI>());
                    Assert.Equal(L.Get("Coupon.Input.Success"), UIManager.Instance.Get<AlertUI>().LabelText.text);
                }
            }
            finally
            {
                SystemOption.OpenOptionCoupon = offered;
            }
        }

        // The app config that the stand-in serves (its copy of data/config), as a build that offers coupons has it.
        private static void SetAppInfoFlag(GameServerProcess server, string flag, bool value)
        {
            string file = Path.Combine(Path.GetTempPath(), "melvator-server-" + new Uri(server.Url).Port, AppInfo.GetFileName(Version.DeployTarget));
            var infos = JArray.Parse(File.ReadAllText(file));
            foreach (var info in infos)
            {
                info["Flags"][flag] = value;
            }
            File.WriteAllText(file, infos.ToString());
        }
    }
}
