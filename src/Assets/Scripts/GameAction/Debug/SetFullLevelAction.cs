using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Debug
{
    /// <summary>
    /// Developer cheat: the server raises the player to the last level; the screen then clears its tutorial and reconnects.
    /// </summary>
    [ActionInfo(RequestType.SetFullLevel, typeof(ResponseBase))]
    public class SetFullLevelAction : ActionBase
    {
        public SetFullLevelAction(BaseSessionContext context)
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
