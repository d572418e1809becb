using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.Adv
{
    /// <summary>
    /// Asks the friends for help with one order of the adventure quest ("{AdvId}:{order index}"). At most HelpCount
    /// orders of a quest may ask; the request is kept in the client's received help requests, the server passes it on.
    /// </summary>
    [ActionInfo(RequestType.Adv_HelpRequest, typeof(ResponseAdvQuest))]
    public class AdvHelpRequestAction : ActionBase
    {
        public AdvHelpRequestAction(BaseSessionContext context, string helpParamValue)
            : base(context)
        {
            this.HelpParamValue = helpParamValue;
        }

        /// <summary>
        /// "{AdvId}:{order index}".
        /// </summary>
        public string HelpParamValue { get; set; }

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

            int advId;
            int index;
            string[] values = (this.HelpParamValue ?? string.Empty).Split(':');
            if (values.Length != 2 || !int.TryParse(values[0], out advId) || !int.TryParse(values[1], out index)
                || advId != quest.AdvId || index < 0 || index >= quest.Orders.Count)
            {
                response.Result = ResultType.Invalid;
                return response;
            }
            if (quest.Orders[index].IsCompleted)
            {
                response.Result = ResultType.AlreadyCompleted;
                return response;
            }
            if (quest.IsHelpedSlot(index))
            {
                response.Result = ResultType.AlreadyHelped;
                return response;
            }

            int helpCount = 0;
            for (int i = 0; i < quest.Orders.Count; ++i)
            {
                if (quest.IsHelpedSlot(i))
                {
                    ++helpCount;
                }
            }
            if (helpCount >= SettingData.GetSettingValueAsInteger("HelpCount", 3))
            {
                response.Result = ResultType.ExceedCountLimit;
                return response;
            }

            UserHelpRequestInfo helpRequestInfo = new UserHelpRequestInfo
            {
                HelpRequestType = HelpRequestType.Adventure,
                HelpParamValue = this.HelpParamValue,
                IsProvideUserInfo = true,
                UserId = string.Empty,
            };
            Melvator.Farm.User.Instance.ReceivedHelpRequests.Add(helpRequestInfo);

            response.Result = ResultType.OK;
            return response;
        }
    }
}
