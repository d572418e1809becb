using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.Event
{
    /// <summary>
    /// Fetches the group and world rankings of a harvest festival and the player's own ranks; the rankings are the server's.
    /// </summary>
    [ActionInfo(RequestType.Harvest_FetchRanking, typeof(ResponseEventHarvestRanking))]
    public class HarvestFetchRanking : ActionBase
    {
        public HarvestFetchRanking(BaseSessionContext context, EventInfo eventInfo, string locale)
            : base(context)
        {
            this.EventInfo = eventInfo;
            this.Locale = locale;
        }

        /// <summary>
        /// The harvest festival whose rankings are fetched.
        /// </summary>
        public EventInfo EventInfo { get; set; }

        /// <summary>
        /// The player's locale (the ranking group).
        /// </summary>
        public string Locale { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
