using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Event
{
    /// <summary>
    /// Fetches one of the several rankings (SeveralRankType) and the player's own score and rank; the ranking is the server's.
    /// </summary>
    [ActionInfo(RequestType.SeveralRank_Fetch, typeof(ResponseSeveralRank))]
    public class FetchSeveralRankAction : ActionBase
    {
        public FetchSeveralRankAction(BaseSessionContext context, int type)
            : base(context)
        {
            this.Type = type;
        }

        /// <summary>
        /// The ranking: a SeveralRankType value.
        /// </summary>
        public int Type { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
