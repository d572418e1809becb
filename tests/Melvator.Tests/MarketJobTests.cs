using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class MarketJobTests
    {
        private const string Money = "10100000";
        private const string Axe = "20700010";

        [Fact]
        public void AxesAreBoughtAtTheMarket()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var market = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<BasicObj>().Single(x => x.DataId == Define.MarketId);
                market.Model.Activate(); // repaired (job 11)
                // the server's offers (its stand-in makes none)
                User.Instance.Market = new List<MarketModel>
                {
                    new MarketModel { Data = new DataInfo { ObjectType = ObjectType.Item, DataId = Axe, Count = 2 }, Price = 40 },
                    new MarketModel { Data = new DataInfo { ObjectType = ObjectType.Item, DataId = Axe, Count = 5 }, Price = 5000 },
                };
                User.Instance.MarketRefreshedTime = Timer.GetTimestamp();
                int money = User.Instance.GetCurrency(Money);
                int axes = User.Instance.GetItemCount(Axe);

                market.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<MarketUI>());
                EngineLoop.RunFrames(10);
                var slots = UIManager.Instance.Get<MarketUI>().Grid.GetComponentsInChildren<MarketSlot>();
                Assert.Equal("40", slots[0].LabelPrice.text);
                Assert.Equal("2", slots[0].LabelAmount.text);

                slots[0].OnSelectSlot();
                Assert.True(EngineLoop.RunUntil(() => User.Instance.Market[0].IsPurchased, 1000));
                Assert.Equal(money - 40, User.Instance.GetCurrency(Money));
                Assert.Equal(axes + 2, User.Instance.GetItemCount(Axe));
                Assert.True(slots[0].Sold.activeSelf);
                Assert.False(slots[0].LabelPrice.gameObject.activeSelf);

                // too dear: the market offers the missing game money for cash
                slots[1].OnSelectSlot();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<BuyResourceUI>(), 1000));
                var buy = UIManager.Instance.Get<BuyResourceUI>();
                Assert.Equal("x" + (5000 - (money - 40)), buy.grid.GetComponentInChildren<UILabel>().text);
                Assert.False(User.Instance.Market[1].IsPurchased);
                Assert.Equal(axes + 2, User.Instance.GetItemCount(Axe));
            }
        }
    }
}
