using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Event
{
    /// <summary>
    /// Fetches the ranking results (the stickers) that a player has won; another player's stickers are the server's.
    /// </summary>
    [ActionInfo(RequestType.SeveralRank_FetchResult, typeof(ResponseSeveralRankResult))]
    public class FetchSeveralRankResultAction : ActionBase
    {
        public FetchSeveralRankResultAction(BaseSessionContext context, string targetUserId)
            : base(context)
        {
            this.TargetUserId = targetUserId;
        }

        /// <summary>
        /// The player whose sticker book is shown.
        /// </summary>
        public string TargetUserId { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
