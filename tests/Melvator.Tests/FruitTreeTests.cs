using Melvator.Context;
using Melvator.GameAction.FruitTree;
using Melvator.Model;
using Melvator.Response;
using Melvator.Types;
using Xunit;

namespace Melvator.Tests
{
    public class FruitTreeTests
    {
        private const string Money = "10100000";
        private const string Tree = "80001";
        private const string Apple = "20200010";

        // the tree bears IntParams[level] apples a level: 3 at level 1, and dies at level 4
        private static string BuyTree(BaseSessionContext context)
        {
            TestGame.NewFarmGrid();
            return ((ResponseFacility)new FruitTreeBuyAction(context, Tree, false, 10, 30).Execute()).objectId;
        }

        [Fact]
        public void TreeIsBoughtBearingFruit()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            int money = user.GetCurrency(Money);

            string tree = BuyTree(context);

            Assert.Equal(money - 30, user.GetCurrency(Money));
            Assert.Equal(new[] { Apple, Apple, Apple }, user.Facility[tree].Producing);
            Assert.Equal(10, user.Facility[tree].Col);
            Assert.Equal(30, user.Facility[tree].Row);
        }

        [Fact]
        public void FruitIsGatheredOneAtATimeAndTheLastGrowsTheTree()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string tree = BuyTree(context);

            Assert.Equal(ResultType.OK, new FruitTreeGatherAction(context, tree, Tree).Execute().Result);
            Assert.Equal(1, user.GetItemCount(Apple));
            Assert.Equal(2, user.Facility[tree].Producing.Count);

            new FruitTreeGatherAction(context, tree, Tree).Execute();
            new FruitTreeGatherAction(context, tree, Tree).Execute();
            Assert.Equal(3, user.GetItemCount(Apple));
            Assert.Equal(2, user.Facility[tree].Level);
            Assert.Equal(3, user.Facility[tree].Producing.Count);
        }

        [Fact]
        public void DeadTreeIsRevived()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string tree = BuyTree(context);
            for (int i = 0; i < 9; i++)
            {
                new FruitTreeGatherAction(context, tree, Tree).Execute();
            }
            Assert.Equal(FacilityState.Disabled, user.Facility[tree].GetFruitTreeState());

            Assert.Equal(ResultType.OK, new FruitTreeReviveAction(context, tree).Execute().Result);

            Assert.Equal(3, user.Facility[tree].Level);
            Assert.Equal(new[] { Apple, Apple, Apple }, user.Facility[tree].Producing);
        }

        [Fact]
        public void TreeIsCutDownWithAnAxe()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string tree = BuyTree(context);
            int axes = user.GetItemCount("20700010");
            int exp = user.Info.Exp;

            Assert.Equal(ResultType.OK, new FruitTreeDestroyAction(context, tree, Tree).Execute().Result);

            Assert.Equal(axes - 1, user.GetItemCount("20700010"));
            Assert.Equal(exp + 3, (int)user.Info.Exp);
            Assert.False(user.Facility.ContainsKey(tree));
        }
    }
}
