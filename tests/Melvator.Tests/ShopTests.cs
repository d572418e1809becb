using System.Collections.Generic;
using Melvator.GameAction.Market;
using Melvator.GameAction.User;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Types;
using Xunit;

namespace Melvator.Tests
{
    public class ShopTests
    {
        private const string Money = "10100000";

        [Fact]
        public void MarketSlotIsBought()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            user.Market.Add(new MarketModel { Data = new DataInfo { ObjectType = ObjectType.Item, DataId = "20700010", Count = 2 }, Price = 40 });
            int money = user.GetCurrency(Money);
            int axes = user.GetItemCount("20700010");

            Assert.Equal(ResultType.OK, new MarketBuyItemAction(context, 0).Execute().Result);

            Assert.Equal(money - 40, user.GetCurrency(Money));
            Assert.Equal(axes + 2, user.GetItemCount("20700010"));
            Assert.True(user.Market[0].IsPurchased);
        }

        [Fact]
        public void MissingResourceIsBoughtForCash()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            int cash = user.Info.Cash;
            int axes = user.GetItemCount("20700010");

            // an axe's InstantCash is 5
            var response = new BuyResourceAction(context, new Dictionary<string, int> { { "20700010", 2 } }).Execute();

            Assert.Equal(ResultType.OK, response.Result);
            Assert.Equal(10, response.SpendCash);
            Assert.Equal(cash - 10, user.Info.Cash);
            Assert.Equal(axes + 2, user.GetItemCount("20700010"));
        }

        [Fact]
        public void ItemIsSoldFromItsTooltip()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            int money = user.GetCurrency(Money);
            int wheat = user.GetItemCount("20100010");

            // two fifths of GameMoneyMax (5) a piece
            Assert.Equal(ResultType.OK, new FloatingTooltipSellAction(context, "20100010", 3, 6).Execute().Result);

            Assert.Equal(money + 6, user.GetCurrency(Money));
            Assert.Equal(wheat - 3, user.GetItemCount("20100010"));
        }
    }
}
