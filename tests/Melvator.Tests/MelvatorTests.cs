using Melvator.GameAction.ShopMelvator;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class MelvatorTests
    {
        // a level-1 Melvator holds 100 exp and 100 energy; its work takes 20 energy and gives 10 exp
        private const string Point = "10700000";

        [Fact]
        public void FedMelvatorGainsExpAndEnergy()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string objectId = TestGame.BuyMelvator(context);
            int treats = user.GetItemCount("30300040");

            Assert.Equal(ResultType.OK, new MelvatorFeedItemAction(context, objectId, "30300040", 1).Execute().Result);

            Assert.Equal(treats - 1, user.GetItemCount("30300040"));
            Assert.Equal(30, (int)user.Qltons[objectId].Exp);
            Assert.Equal(30, (int)user.Qltons[objectId].Energy);
        }

        [Fact]
        public void MelvatorLevelsUpForPoints()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string objectId = TestGame.BuyMelvator(context);
            user.EarnCurrency(Point, 10);

            Assert.Equal(ResultType.OK, new MelvatorLevelUpAction(context, objectId).Execute().Result);

            Assert.Equal(2, (int)user.Qltons[objectId].Level);
            Assert.Equal(0, user.GetCurrency(Point));
        }

        [Fact]
        public void MelvatorWorkBringsAnObstacleTool()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string objectId = TestGame.BuyMelvator(context);
            MelvatorModel melvator = user.Qltons[objectId];
            melvator.EarnEnergy(30, 100);
            int tools = user.GetItemCount("20700010") + user.GetItemCount("20700020");

            // the first work of an ItemObstacle Melvator brings an axe or a saw
            var response = (ResponseMelvatorReward)new ShopMelvatorRewardAction(context, objectId).Execute();

            Assert.Equal(ResultType.OK, response.Result);
            Assert.Equal(tools + 1, user.GetItemCount("20700010") + user.GetItemCount("20700020"));
            Assert.Equal(10, (int)melvator.Energy);
            Assert.Equal(10, (int)melvator.Exp);
            Assert.True(melvator.FinishAt > Timer.GetTimestamp());
        }

        [Fact]
        public void ItemNeedMelvatorLooksForWhatAnOpenOrderAsks()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            var bought = (ResponseObjectId)new ShopMelvatorBuyAction(context, "30002", "en").Execute();
            string objectId = bought.objectId;
            user.Qltons[objectId].EarnEnergy(30, 100);

            // with no order open it has nothing to look for, and nothing is spent
            Assert.Equal(ResultType.Invalid, new ShopMelvatorRewardAction(context, objectId).Execute().Result);
            Assert.Equal(30, (int)user.Qltons[objectId].Energy);

            // an airship at the dock: its first work brings one of the airship's goods
            user.AdvQuest = AdvQuestHelper.Create(context, null, Timer.GetTimestamp());
            var response = (ResponseMelvatorReward)new ShopMelvatorRewardAction(context, objectId).Execute();

            Assert.Equal(ResultType.OK, response.Result);
            Assert.Contains(response.Reward.DataId, user.AdvQuest.Orders.ConvertAll(x => x.DataId));
            Assert.Equal(10, (int)user.Qltons[objectId].Energy);
        }

        [Fact]
        public void FinishedMelvatorActionHandsOverItsReward()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string objectId = TestGame.BuyMelvator(context);
            MelvatorModel melvator = user.Qltons[objectId];
            melvator.EarnEnergy(30, 100);
            melvator.StartAction(MelvatorState.Adventure, Timer.GetTimestamp());
            melvator.Reward.Add(new DataInfo { ObjectType = ObjectType.Item, DataId = "20100020", Count = 3 });
            int corn = user.GetItemCount("20100020");

            var response = (ResponseMelvatorReward)new MelvatorActionRewardAction(context, objectId).Execute();

            Assert.Equal(ResultType.OK, response.Result);
            Assert.Equal(corn + 3, user.GetItemCount("20100020"));
            Assert.Equal(10, (int)melvator.Energy);
            Assert.Equal(10, (int)melvator.Exp);
            Assert.Equal(MelvatorState.Idle, melvator.State);
        }

        [Fact]
        public void MelvatorWalksTheShortestWayRoundWhatBlocksIt()
        {
            // S from the lower left to T at the upper right of a 4x5 grid; # blocks the way
            // ##.T
            // ..#.
            // ....
            // .#..
            // S..#
            var tiles = new TileMgr(4, 5);
            foreach (var blocked in new[] { new[] { 0, 4 }, new[] { 1, 4 }, new[] { 2, 3 }, new[] { 1, 1 }, new[] { 3, 0 } })
            {
                tiles.Tiles[blocked[0], blocked[1]].blocked = true;
            }

            // each step costs 10 straight and 14 diagonally: the shortest way costs 64
            var from = tiles.Tiles[0, 0].position;
            int cost = 0;
            for (var step = tiles.Path.FindPath(from, tiles.Tiles[3, 4].position); step != null; step = step.next)
            {
                bool diagonal = step.position.x != from.x && step.position.z != from.z;
                cost += diagonal ? 14 : 10;
                from = step.position;
            }
            Assert.Equal(64, cost);
        }
    }
}
