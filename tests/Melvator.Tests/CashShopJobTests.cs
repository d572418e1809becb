using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class CashShopJobTests
    {
        [Fact]
        public void UnpaidPurchaseUnlocksTheGameAndGivesNoCash()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                int cash = User.Instance.Info.Cash;

                // while the purchases are closed the shop doesn't open and says so
                SystemOption.IsPurchaseClosed = true;
                try
                {
                    TestFarm.Press(FarmUI.Instance.userState.CashAddBtn);
                    Assert.False(UIManager.Instance.IsOpened<CashShopUI>());
                    Assert.Equal(L.Get("BuyCashBlockedMsg", true), UIManager.Instance.Get<AlertUI>().LabelText.text);
                    TestFarm.Press(UIManager.Instance.Get<AlertUI>().transform.Find("Btn").gameObject);
                    Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<AlertUI>(), 100));
                }
                finally
                {
                    SystemOption.IsPurchaseClosed = false;
                }

                TestFarm.Press(FarmUI.Instance.userState.CashAddBtn);
                var shop = UIManager.Instance.Get<CashShopUI>();
                Assert.NotNull(shop);
                Assert.Equal(cash.ToString(), shop.labelCashCount.text);
                var slots = shop.GetComponentsInChildren<CashShopSlot>();
                Assert.Equal(new[] { "com.ixtelin.gqlton.cash_10", "com.ixtelin.gqlton.cash_60" }, slots.Select(x => x.productId));
                Assert.Equal("10", slots[0].labelCount.text);
                Assert.Equal("+5", slots[1].labelBonus.text);

                // the store answers that nothing was paid: the game stops waiting, says so and gives nothing
                TestFarm.Press(slots[0].gameObject);
                Assert.True(Farm.Farm.Instance.isPausedForPurchase);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<AlertUI>(), 100));
                Assert.Equal(L.Get("IAP.Cancelled"), UIManager.Instance.Get<AlertUI>().LabelText.text);
                Assert.False(Farm.Farm.Instance.isPausedForPurchase);
                Assert.False(UIManager.Instance.indicator.activeSelf);
                Assert.True(UIManager.Instance.IsOpened<CashShopUI>());
                Assert.Equal(cash, User.Instance.Info.Cash);
                Assert.Equal(cash.ToString(), shop.labelCashCount.text);
            }
        }
    }
}
