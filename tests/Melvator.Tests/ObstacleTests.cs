using System.Collections.Generic;
using Melvator.GameAction.Obstacle;
using Melvator.Types;
using Xunit;

namespace Melvator.Tests
{
    public class ObstacleTests
    {
        [Fact]
        public void BushIsClearedWithASaw()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            int saws = user.GetItemCount("20700020");
            int exp = user.Info.Exp;

            var response = new ObstacleDestroyAction(context, Define.ObstacleBushId, 2, 12).Execute();

            Assert.Equal(ResultType.OK, response.Result);
            Assert.DoesNotContain(new KeyValuePair<int, int>(2, 12), user.Obstacles[Define.ObstacleBushId]);
            Assert.Contains(new KeyValuePair<int, int>(2, 14), user.Obstacles[Define.ObstacleBushId]);
            Assert.Equal(saws - 1, user.GetItemCount("20700020"));
            Assert.Equal(exp + 2, (int)user.Info.Exp);
        }
    }
}
