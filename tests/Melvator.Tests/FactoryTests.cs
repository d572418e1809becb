using Melvator.GameAction.Factory;
using Melvator.Types;
using Xunit;

namespace Melvator.Tests
{
    public class FactoryTests
    {
        // the feed mill's recipe: 2 of 20100010 and 1 of 20100020 make 3 feeds in 180 seconds
        private const string Feed = "20400010";

        [Fact]
        public void FeedIsProducedAndGathered()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string mill = TestGame.ObjectIdOf(user, Define.FeedFactoryId);
            int wheat = user.GetItemCount("20100010");
            int corn = user.GetItemCount("20100020");
            int feeds = user.GetItemCount(Feed);

            Assert.Equal(ResultType.OK, new FactoryProduceAction(context, mill, Feed).Execute().Result);
            Assert.Equal(wheat - 2, user.GetItemCount("20100010"));
            Assert.Equal(corn - 1, user.GetItemCount("20100020"));
            Assert.Equal(Feed, user.Facility[mill].Producing[0]);

            // not produced yet: nothing is gathered
            Assert.Equal(ResultType.Invalid, new FactoryGatherAction(context, mill).Execute().Result);
            Assert.Equal(feeds, user.GetItemCount(Feed));

            user.Facility[mill].ProducingFactoryAt[0] -= 180;
            Assert.Equal(ResultType.OK, new FactoryGatherAction(context, mill).Execute().Result);
            Assert.Equal(feeds + 3, user.GetItemCount(Feed));
            Assert.Empty(user.Facility[mill].Producing);
        }

        [Fact]
        public void ProducingFeedIsCompletedForCash()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string mill = TestGame.ObjectIdOf(user, Define.FeedFactoryId);
            int feeds = user.GetItemCount(Feed);
            int cash = user.Info.Cash;
            new FactoryProduceAction(context, mill, Feed).Execute();

            // 180 seconds left: 3 minutes, a cash a minute
            Assert.Equal(ResultType.OK, new FactoryInstanceCompleteAction(context, mill, 180).Execute().Result);
            Assert.Equal(cash - 3, user.Info.Cash);
            Assert.Equal(feeds + 3, user.GetItemCount(Feed));
            Assert.Empty(user.Facility[mill].Producing);
        }
    }
}
