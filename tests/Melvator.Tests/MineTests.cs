using Melvator.GameAction.Mine;
using Melvator.Types;
using Xunit;

namespace Melvator.Tests
{
    public class MineTests
    {
        private const string Ore = "20700030";
        private const string Jewel = "20601010";

        [Fact]
        public void OreIsMinedIntoJewelsThatAreGathered()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string mine = TestGame.ObjectIdOf(user, Define.MineId);
            user.Facility[mine].Activate();
            int ores = user.GetItemCount(Ore);

            // the ore is worth 3, the only jewel 1: it breaks into 3 jewels
            Assert.Equal(ResultType.OK, new MineMiningAction(context, mine, Ore).Execute().Result);
            Assert.Equal(ores - 1, user.GetItemCount(Ore));
            Assert.Equal(new[] { Jewel, Jewel, Jewel }, user.Facility[mine].Producing);

            Assert.Equal(ResultType.OK, new MineGatherAction(context, mine).Execute().Result);
            Assert.Equal(1, user.GetItemCount(Jewel));
            Assert.Equal(2, user.Facility[mine].Producing.Count);
        }
    }
}
