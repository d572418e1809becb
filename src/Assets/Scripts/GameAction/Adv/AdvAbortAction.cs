using Melvator.Attribute;
using Melvator.Context;
using Melvator.Helper;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Adv
{
    /// <summary>
    /// Sends away an adventure quest of which no order is done yet ("rescan"): the airship leaves and the next one comes
    /// after the waiting time.
    /// </summary>
    [ActionInfo(RequestType.Adv_Abort, typeof(ResponseAdvQuest))]
    public class AdvAbortAction : ActionBase
    {
        public AdvAbortAction(BaseSessionContext context)
            : base(context)
        {
        }

        public override ResponseBase Execute()
        {
            ResponseAdvQuest response = new ResponseAdvQuest();
            UserSchema user = this.Context.User;
            AdvInfo quest = user.AdvQuest;
            response.AdvQuest = quest;

            if (quest == null || !quest.IsInProgress())
            {
                response.Result = ResultType.ExceedTimeLimit;
                return response;
            }
            for (int i = 0; i < quest.Orders.Count; ++i)
            {
                if (quest.Orders[i].IsCompleted)
                {
                    response.Result = ResultType.Invalid;
                    return response;
                }
            }

            AdvInfo next = AdvQuestHelper.Create(this.Context, quest, Timer.GetTimestamp() + AdvQuestHelper.WaitingTime);
            if (next == null)
            {
                response.Result = ResultType.NotExistsData;
                return response;
            }

            user.AdvQuest = next;
            response.AdvQuest = next;
            response.Result = ResultType.OK;
            return response;
        }
    }
}
