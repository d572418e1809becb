using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Event
{
    /// <summary>
    /// Trades a full set of New Year characters for a reward: the server draws the reward (EventNewYearWeight), takes one of
    /// each character and answers the new counts; the screen then applies a facility reward itself.
    /// </summary>
    [ActionInfo(RequestType.NewYear_GetReward, typeof(ResponseEventNewYear))]
    public class NewYearGetRewardAction : ActionBase
    {
        public NewYearGetRewardAction(BaseSessionContext context)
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
