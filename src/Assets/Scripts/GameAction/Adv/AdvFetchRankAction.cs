using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Adv
{
    /// <summary>
    /// Fetches the adventure score ranking and the player's own score and rank; other players' scores are the server's.
    /// </summary>
    [ActionInfo(RequestType.Adv_FetchRank, typeof(ResponseAdvRank))]
    public class AdvFetchRankAction : ActionBase
    {
        public AdvFetchRankAction(BaseSessionContext context)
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
