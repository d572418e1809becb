using Melvator.GameAction.Field;
using Melvator.Types;
using Xunit;

namespace Melvator.Tests
{
    public class CropTests
    {
        [Fact]
        public void PlantedCropIsGatheredTwice()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string field = TestGame.ObjectIdOf(user, Define.FieldId);
            int seeds = user.GetItemCount("20100010");

            Assert.Equal(ResultType.OK, new FieldProduceAction(context, field, "20100010", false).Execute().Result);
            Assert.Equal(seeds - 1, user.GetItemCount("20100010"));
            Assert.Equal("20100010", user.Facility[field].Producing[0]);

            Assert.Equal(ResultType.OK, new FieldGatherAction(context, field).Execute().Result);
            Assert.Equal(seeds + 1, user.GetItemCount("20100010"));
            Assert.Empty(user.Facility[field].Producing);
        }
    }
}
