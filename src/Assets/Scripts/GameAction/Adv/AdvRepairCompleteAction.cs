using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Adv
{
    /// <summary>
    /// Finishes the repair of the airship dock once RepairTime has passed since it started.
    /// </summary>
    [ActionInfo(RequestType.Adv_RepairComplete, typeof(ResponseBase))]
    public class AdvRepairCompleteAction : ActionBase
    {
        public AdvRepairCompleteAction(BaseSessionContext context)
            : base(context)
        {
        }

        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();
            UserSchema user = this.Context.User;

            if (user.AdvDockRepiarIsComplete)
            {
                return ResultType.AlreadyCompleted;
            }
            if (user.AdvDockRepairStartTime <= 0L)
            {
                return ResultType.Invalid;
            }

            long elapsed = Timer.GetTimestamp() - user.AdvDockRepairStartTime;
            if (elapsed + Define.NetworkToleranceSeconds < SettingData.GetSettingValueAsInteger("RepairTime", 28800))
            {
                return ResultType.NotCompleted;
            }

            user.AdvDockRepiarIsComplete = true;

            response.Result = ResultType.OK;
            return response;
        }
    }
}
