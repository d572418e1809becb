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
    /// Calls the first airship to the repaired dock: the first adventure quest starts now.
    /// </summary>
    [ActionInfo(RequestType.Adv_CreateFirst, typeof(ResponseAdvQuest))]
    public class AdvCreateFirstAction : ActionBase
    {
        public AdvCreateFirstAction(BaseSessionContext context)
            : base(context)
        {
        }

        public override ResponseBase Execute()
        {
            ResponseAdvQuest response = new ResponseAdvQuest();
            UserSchema user = this.Context.User;
            response.AdvQuest = user.AdvQuest;

            if (!user.AdvDockRepiarIsComplete)
            {
                response.Result = ResultType.Invalid;
                return response;
            }
            if (user.AdvQuest != null)
            {
                response.Result = ResultType.AlreadyCompleted;
                return response;
            }

            AdvInfo quest = AdvQuestHelper.Create(this.Context, null, Timer.GetTimestamp());
            if (quest == null)
            {
                response.Result = ResultType.NotExistsData;
                return response;
            }

            user.AdvQuest = quest;
            response.AdvQuest = quest;
            response.Result = ResultType.OK;
            return response;
        }
    }
}
