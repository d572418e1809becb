using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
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
                    server.SetAppInfoFlag("OpenOptionCoupon", true);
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
    }
}
