using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class MarketJobTests
    {
        private const string Money = "10100000";
        private const string Axe = "20700010";

        [Fact]
        public void AxeIsBoughtAtTheMarketAndASlotIsAddedForCash()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var market = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<BasicObj>().Single(x => x.DataId == Define.MarketId);
                market.Model.Activate(); // repaired (job 11)
                int money = User.Instance.GetCurrency(Money);
                int axes = User.Instance.GetItemCount(Axe);

                // the first opening asks the server for the offers: the tools and materials, once until the next refresh
                market.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var ui = UIManager.Instance.Get<MarketUI>();
                Assert.True(EngineLoop.RunUntil(() => User.Instance.MarketRefreshedTime > 0, 1000));
                long refreshedAt = User.Instance.MarketRefreshedTime;
                EngineLoop.RunFrames(120);
                Assert.Equal(refreshedAt, User.Instance.MarketRefreshedTime);
                var slots = ui.Grid.GetComponentsInChildren<MarketSlot>();
                Assert.Equal(User.Instance.Market.Count + 1, slots.Length);
                Assert.Equal(Axe, User.Instance.Market[0].Data.DataId);
                Assert.Equal("1", slots[0].LabelAmount.text);
                Assert.Equal("7", slots[0].LabelPrice.text);

                TestFarm.Press(slots[0].gameObject);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.Market[0].IsPurchased, 1000));
                Assert.Equal(money - 7, User.Instance.GetCurrency(Money));
                Assert.Equal(axes + 1, User.Instance.GetItemCount(Axe));
                Assert.True(slots[0].Sold.activeSelf);
                Assert.False(slots[0].LabelPrice.gameObject.activeSelf);

                // the last slot adds one for 5 cash (a second touch confirms the cash)
                int count = User.Instance.Market.Count;
                Assert.Equal("5", slots.Last().LabelCash.text);
                TestFarm.Press(slots.Last().gameObject);
                TestFarm.Press(slots.Last().gameObject);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.Market.Count == count + 1, 1000));
                Assert.True(User.Instance.Market.Last().IsPaid);
                Assert.Equal(count + 2, ui.Grid.GetComponentsInChildren<MarketSlot>().Length);

                // too dear: the market offers the missing game money for cash
                User.Instance.Info.GameMoney = 5; // the money has been spent
                TestFarm.Press(ui.Grid.GetComponentsInChildren<MarketSlot>()[1].gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<BuyResourceUI>(), 1000));
                Assert.Equal("x" + (User.Instance.Market[1].Price - 5), UIManager.Instance.Get<BuyResourceUI>().grid.GetComponentInChildren<UILabel>().text);
                Assert.False(User.Instance.Market[1].IsPurchased);
            }
        }
    }
}
