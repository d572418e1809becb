using System.Collections.Generic;
using Melvator.GameAction.Gacha;
using Melvator.GameAction.GiftBox;
using Melvator.GameAction.User;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Xunit;

namespace Melvator.Tests
{
    public class RewardTests
    {
        private const string Money = "10100000";

        [Fact]
        public void TreasureBoxIsOpenedAndPutAway()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string box = TestGame.ObjectIdOf(user, Define.TreasureId);
            TestGame.SeedRandom(user, 1);
            int axes = user.GetItemCount("20700010");

            // the treasure table's first row (an axe) comes out of seed 1
            var response = (ResponseTreasureBox)new GetTreasureBoxAction(context, false).Execute();

            Assert.Equal(ResultType.OK, response.Result);
            Assert.Equal("20700010", response.Reward.DataId);
            Assert.Equal(axes + 1, user.GetItemCount("20700010"));
            Assert.True(user.Facility[box].IsStored);
            Assert.Equal(1, user.TreasureBoxTryOnToday);
        }

        [Fact]
        public void GiftBoxItemsAreTaken()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            user.GiftBoxItem = new List<DataInfo>
            {
                new DataInfo { ObjectType = ObjectType.Item, DataId = "20700010", Count = 2 },
                new DataInfo { ObjectType = ObjectType.Currency, DataId = Money, Count = 200 },
                new DataInfo { ObjectType = ObjectType.Facility, DataId = "70002", Count = 1 },
            };
            int axes = user.GetItemCount("20700010");
            int money = user.GetCurrency(Money);

            Assert.Equal(ResultType.OK, new GiftBoxGetItemAction(context).Execute().Result);

            Assert.Equal(axes + 2, user.GetItemCount("20700010"));
            Assert.Equal(money + 200, user.GetCurrency(Money));
            Assert.Equal(1, user.GetFacilityStoreCount("70002"));
            Assert.Empty(user.GiftBoxItem);
        }

        [Fact]
        public void CompletedGachaSetGivesMelvatorPoints()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            user.GachaDecoBuyCount["1"] = new Dictionary<string, int> { { "70011", 1 }, { "70012", 1 }, { "70013", 1 } };
            user.EarnDeco("70011", 1);
            user.EarnDeco("70012", 1);
            user.EarnDeco("70013", 1);

            Assert.Equal(ResultType.OK, new GachaGetCompleteRewardAction(context, "1").Execute().Result);

            Assert.Equal(50, user.GetCurrency("10700000"));
            Assert.Contains("1", user.GachaCompleteReward);
        }
    }
}
