using Melvator.GameAction.Livestock;
using Melvator.Model;
using Melvator.Response;
using Melvator.Types;
using Xunit;

namespace Melvator.Tests
{
    public class LivestockTests
    {
        private const string Money = "10100000";
        private const string Egg = "20500010";
        private const string Feed = "20400010";

        [Fact]
        public void ChickenIsBoughtIntoTheCoop()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string coop = TestGame.ObjectIdOf(user, Define.ChickenCageId);
            int money = user.GetCurrency(Money);

            var response = (ResponseObjectId)new LivestockBuyAction(context, Define.ChickenId, coop).Execute();

            Assert.Equal(ResultType.OK, response.Result);
            Assert.Equal(money - 50, user.GetCurrency(Money));
            Assert.Equal(new[] { response.objectId }, user.Facility[coop].Livestocks);
            Assert.Equal(Define.ChickenId, user.Facility[response.objectId].DataId);
        }

        [Fact]
        public void FedChickenLaysAnEgg()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string coop = TestGame.ObjectIdOf(user, Define.ChickenCageId);
            string chicken = ((ResponseObjectId)new LivestockBuyAction(context, Define.ChickenId, coop).Execute()).objectId;
            int feeds = user.GetItemCount(Feed);

            Assert.Equal(ResultType.OK, new LivestockProduceAction(context, chicken, Egg).Execute().Result);
            Assert.Equal(feeds - 1, user.GetItemCount(Feed));
            Assert.Equal(FacilityState.InProgress, user.Facility[chicken].GetLivestockState());

            user.Facility[chicken].ProducingAt -= 600;
            Assert.Equal(ResultType.OK, new LivestockGatherAction(context, chicken).Execute().Result);
            Assert.Equal(1, user.GetItemCount(Egg));
            Assert.Equal(FacilityState.Idle, user.Facility[chicken].GetLivestockState());
        }
    }
}
