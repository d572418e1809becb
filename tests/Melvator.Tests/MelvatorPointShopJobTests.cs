using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class MelvatorPointShopJobTests
    {
        [Fact]
        public void PointsAreBoughtWithCash()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                int cash = User.Instance.Info.Cash;

                // below level 15 the points are locked
                TestFarm.Press(FarmUI.Instance.userState.MelvatorPointObj);
                EngineLoop.RunFrames(3);
                var shop = UIManager.Instance.Get<MelvatorPointShopUI>();
                Assert.False(shop.Slot[0].Open.activeSelf);
                Assert.True(shop.Slot[0].LabelUnlockLevel.gameObject.activeSelf);
                Assert.Equal(L.Format("Need.Level", 15), shop.Slot[0].LabelUnlockLevel.text);
                TestFarm.Close(shop);

                User.Instance.Info.Level = 15; // a long way
                TestFarm.Press(FarmUI.Instance.userState.MelvatorPointObj);
                EngineLoop.RunFrames(3);
                shop = UIManager.Instance.Get<MelvatorPointShopUI>();
                Assert.True(shop.Slot[0].Open.activeSelf);
                Assert.Equal("10", shop.Slot[0].LabelCash.text);

                // a point for 10 cash
                TestFarm.Press(shop.Slot[0].Open.transform.Find("BtnBuy").gameObject);
                var buy = UIManager.Instance.Get<BuyResourceUI>();
                Assert.Equal("10", buy.cashLabel.text);
                TestFarm.Press(buy.buyMaterialBtn.gameObject);
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<BuyResourceUI>(), 1000));
                Assert.Equal(cash - 10, User.Instance.Info.Cash);
                Assert.Equal(1, User.Instance.GetCurrency("10700000"));
                Assert.Equal("1", shop.Slot[0].LabelCount.text);
                EngineLoop.RunFrames(10);

                // the 80-cash point with 40 cash: the cash shop opens instead
                TestFarm.Press(shop.Slot[3].Open.transform.Find("BtnBuy").gameObject);
                TestFarm.Press(UIManager.Instance.Get<BuyResourceUI>().buyMaterialBtn.gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CashShopUI>(), 1000));
                Assert.False(UIManager.Instance.IsOpened<MelvatorPointShopUI>());
                Assert.Equal(cash - 10, User.Instance.Info.Cash);
                Assert.Equal(0, User.Instance.GetCurrency("10700030"));
            }
        }
    }
}
