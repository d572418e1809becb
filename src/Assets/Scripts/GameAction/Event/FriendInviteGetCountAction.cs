using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Event
{
    /// <summary>
    /// Fetches how many players joined the game through the player's invitation; only the server knows them.
    /// </summary>
    [ActionInfo(RequestType.FriendInvite_GetCount, typeof(ResponseEventFriendInviteCount))]
    public class FriendInviteGetCountAction : ActionBase
    {
        public FriendInviteGetCountAction(BaseSessionContext context)
            : base(context)
        {
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
