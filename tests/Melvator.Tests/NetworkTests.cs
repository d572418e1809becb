using Melvator.Action;
using Melvator.GameAction.Field;
using Melvator.GameAction.Friend;
using Melvator.GameAction.Login;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.small;
using UnityEngine;
using Xunit;

namespace Melvator.Tests
{
    public class NetworkTests
    {
        [Fact]
        public void ActionRunsLocallyAndTheServerConfirmsIt()
        {
            using (var server = new GameServerProcess())
            {
                var context = TestGame.NewPlayer();
                Define.GameServerURL = server.Url;
                string field = TestGame.ObjectIdOf(context.User, Define.FieldId);
                int seeds = context.User.GetItemCount("20100010");

                ResponseBase local = null;
                ResponseBase confirmed = null;
                var helper = new ActionHelper<ResponseBase>(new FieldProduceAction(context, field, "20100010", false));
                helper.ServerCallback = response => confirmed = response;
                helper.StartCoroutine(response => { local = response; return true; });

                Assert.Equal(ResultType.OK, local.Result);
                Assert.True(EngineLoop.RunUntil(() => confirmed != null, 5000));
                Assert.Equal(ResultType.OK, confirmed.Result);
                Assert.Equal(seeds - 1, context.User.GetItemCount("20100010"));
            }
        }

        [Fact]
        public void ErrorsGoToOnErrorOrToTheStandardMessage()
        {
            using (var server = new GameServerProcess())
            {
                var context = TestGame.NewPlayer();
                ResponseBase error = null;

                // a rule that fails locally is not sent
                Define.GameServerURL = "http://127.0.0.1:1";
                new ActionHelper<ResponseBase>(new FieldInstanceCompleteAction(context, TestGame.ObjectIdOf(context.User, Define.FieldId), 0))
                    .StartCoroutine(null, response => { error = response; return true; });
                Assert.Equal(ResultType.Invalid, error.Result);

                // the server can't be reached
                error = null;
                new ActionHelper<ResponseBase>(new FriendFollowAction(context, "friend")).StartCoroutine(null, response => { error = response; return true; });
                Assert.True(EngineLoop.RunUntil(() => error != null, 5000));
                Assert.Equal(ResultType.NetworkException, error.Result);

                // a rule that has run locally hears of the server's failure afterwards
                bool done = false;
                error = null;
                new ActionHelper<ResponseBase>(new FieldProduceAction(context, TestGame.ObjectIdOf(context.User, Define.FieldId), "20100010", false))
                    .StartCoroutine(response => done = true, response => { error = response; return true; });
                Assert.True(done);
                Assert.True(EngineLoop.RunUntil(() => error != null, 5000));
                Assert.Equal(ResultType.NetworkException, error.Result);

                // the server answers an error; unhandled, it shows the standard message
                Define.GameServerURL = server.Url;
                var helper = new ActionHelper<ResponseFirstSync>(new FirstSyncAction(context, string.Empty, string.Empty));
                helper.StartCoroutine(null, response => false);
                Assert.True(EngineLoop.RunUntil(() => helper.Response != null, 5000));
                Assert.Equal(ResultType.NotExistsUser, helper.Response.Result);
                Assert.True(UIManager.Instance.IsOpened<CommonUI>());
            }
        }
    }
}
