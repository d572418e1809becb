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
        public void UnpaidPurchaseGivesNoCash()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                AddProductSlots();
                int cash = User.Instance.Info.Cash;

                // while the purchases are closed the shop doesn't open and says so
                SystemOption.IsPurchaseClosed = true;
                try
                {
                    FarmUI.Instance.userState.OnBuyCash();
                    Assert.False(UIManager.Instance.IsOpened<CashShopUI>());
                    Assert.Equal(L.Get("BuyCashBlockedMsg", true), UIManager.Instance.Get<AlertUI>().LabelText.text);
                    UIManager.Instance.Get<AlertUI>().OnClose();
                }
                finally
                {
                    SystemOption.IsPurchaseClosed = false;
                }

                FarmUI.Instance.userState.OnBuyCash();
                var shop = UIManager.Instance.Get<CashShopUI>();
                Assert.NotNull(shop);
                Assert.Equal(cash.ToString(), shop.labelCashCount.text);
                var slot = shop.GetComponentInChildren<CashShopSlot>();
                Assert.Equal("com.ixtelin.gqlton.cash_10", slot.productId);
                Assert.Equal("10", slot.labelCount.text);

                // the store never answers the purchase: nothing is paid, the shop waits and gives nothing
                shop.OnSlotClick(slot.gameObject);
                EngineLoop.RunFrames(100);
                Assert.True(UIManager.Instance.indicator.activeSelf);
                Assert.True(Farm.Farm.Instance.isPausedForPurchase);
                Assert.False(UIManager.Instance.IsOpened<AlertUI>());
                Assert.True(UIManager.Instance.IsOpened<CashShopUI>());
                Assert.Equal(cash, User.Instance.Info.Cash);
                Assert.Equal(cash.ToString(), shop.labelCashCount.text);
            }
        }

        // The shop's prefab holds a slot for each product (CashShopData).
        private static void AddProductSlots()
        {
            var prefab = Assets.Load<GameObject>("UI/Prefab/UI/CashShopUI.prefab");
            for (int i = 0; i < 2; i++)
            {
                var slot = new GameObject("Slot" + i);
                slot.transform.SetParent(prefab.transform, false);
                slot.AddComponent<CashShopSlot>();
            }
        }
    }
}
