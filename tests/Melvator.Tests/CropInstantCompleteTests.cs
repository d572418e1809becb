using Melvator.GameAction.Field;
using Melvator.Model;
using Melvator.Types;
using Xunit;

namespace Melvator.Tests
{
    public class CropInstantCompleteTests
    {
        [Fact]
        public void GrowingCropIsRipenedForCash()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string field = TestGame.ObjectIdOf(user, Define.FieldId);
            int cash = user.Info.Cash;
            new FieldProduceAction(context, field, "20100010", false).Execute();
            Assert.Equal(FacilityState.InProgress, user.Facility[field].GetFieldState());

            // 120 seconds left: 2 minutes, a cash a minute
            Assert.Equal(ResultType.OK, new FieldInstanceCompleteAction(context, field, 120).Execute().Result);
            Assert.Equal(cash - 2, user.Info.Cash);
            Assert.Equal(FacilityState.Complete, user.Facility[field].GetFieldState());
        }
    }
}
