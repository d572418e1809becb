using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Adv
{
    /// <summary>
    /// Calls the waiting airship at once for cash: the price of the remaining waiting time, and the quest starts now.
    /// </summary>
    [ActionInfo(RequestType.Adv_CallInst, typeof(ResponseAdvQuest))]
    public class AdvInstanceCallAction : ActionBase
    {
        public AdvInstanceCallAction(BaseSessionContext context, int clientRemains)
            : base(context)
        {
            this.ClientRemains = clientRemains;
        }

        /// <summary>
        /// The waiting time left (seconds) as the client showed it: the price is for it, or for the real time left when that is longer.
        /// </summary>
        public int ClientRemains { get; set; }

        public override ResponseBase Execute()
        {
            ResponseAdvQuest response = new ResponseAdvQuest();
            UserSchema user = this.Context.User;
            AdvInfo quest = user.AdvQuest;
            response.AdvQuest = quest;

            if (quest == null)
            {
                response.Result = ResultType.NotExistsModel;
                return response;
            }

            long now = Timer.GetTimestamp();
            if (quest.StartedAt <= now)
            {
                // already here
                response.Result = ResultType.AlreadyCompleted;
                return response;
            }

            int cashAmount = Calculator.TimeToCashValue((int)Math.Max((long)this.ClientRemains, quest.StartedAt - now));
            if (cashAmount > 0)
            {
                if (!CashHelper.GetHelper().SpendCash(this.Context, cashAmount, CashHelper.CashSpendType.ADV_INST_CALL, "adv_inst_call"))
                {
                    response.Result = ResultType.NotEnoughCash;
                    return response;
                }
                user.EventSpendCurrency(this.GameObject, "10200000", cashAmount);
                response.SpendCash = cashAmount;
            }

            quest.StartedAt = now;

            response.Result = ResultType.OK;
            return response;
        }
    }
}
