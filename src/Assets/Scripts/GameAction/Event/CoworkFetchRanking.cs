using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Event
{
    /// <summary>
    /// Fetches the world ranking of the cowork event and the player's own rank; the ranking is the server's.
    /// </summary>
    [ActionInfo(RequestType.Cowork_FetchRanking, typeof(ResponseEventHarvestRanking))]
    public class CoworkFetchRanking : ActionBase
    {
        public CoworkFetchRanking(BaseSessionContext context)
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
