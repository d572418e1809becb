using System;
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
    /// Finishes the repair of the airship dock at once for the cash price of the remaining repair time.
    /// </summary>
    [ActionInfo(RequestType.Adv_RepairCompleteInst, typeof(ResponseBase))]
    public class AdvRepairCompleteInstAction : ActionBase
    {
        public AdvRepairCompleteInstAction(BaseSessionContext context, int clientRemains)
            : base(context)
        {
            this.ClientRemains = clientRemains;
        }

        /// <summary>
        /// The repair time left (seconds) as the client showed it: the price is for it, or for the real time left when that is longer.
        /// </summary>
        public int ClientRemains { get; set; }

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

            long remains = user.AdvDockRepairStartTime + SettingData.GetSettingValueAsInteger("RepairTime", 28800) - Timer.GetTimestamp();
            int cashAmount = Calculator.TimeToCashValue((int)Math.Max((long)this.ClientRemains, remains));
            if (cashAmount > 0)
            {
                if (!CashHelper.GetHelper().SpendCash(this.Context, cashAmount, CashHelper.CashSpendType.ADV_DOCK_INST_REPAIR, "adv_dock_repair"))
                {
                    return ResultType.NotEnoughCash;
                }
                user.EventSpendCurrency(this.GameObject, "10200000", cashAmount);
                response.SpendCash = cashAmount;
            }

            user.AdvDockRepiarIsComplete = true;

            response.Result = ResultType.OK;
            return response;
        }
    }
}
