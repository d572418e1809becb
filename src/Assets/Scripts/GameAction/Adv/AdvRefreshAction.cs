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
    /// Replaces an adventure quest whose time at the dock has run out: the next airship comes now when its waiting time
    /// has passed too (IsStartNow), else when the waiting time after this quest ends.
    /// </summary>
    [ActionInfo(RequestType.Adv_Refresh, typeof(ResponseAdvQuest))]
    public class AdvRefreshAction : ActionBase
    {
        public AdvRefreshAction(BaseSessionContext context, bool isStartNow)
            : base(context)
        {
            this.IsStartNow = isStartNow;
        }

        /// <summary>
        /// True when the client saw the waiting time after the quest pass as well.
        /// </summary>
        public bool IsStartNow { get; set; }

        public override ResponseBase Execute()
        {
            ResponseAdvQuest response = new ResponseAdvQuest();
            UserSchema user = this.Context.User;
            AdvInfo quest = user.AdvQuest;
            response.AdvQuest = quest;

            long now = Timer.GetTimestamp();
            if (quest == null || now + Define.NetworkToleranceSeconds < quest.StartedAt + AdvQuestHelper.DurationTime)
            {
                // not yet over: the current quest stays
                response.Result = ResultType.Invalid;
                return response;
            }

            long nextStartedAt = quest.StartedAt + AdvQuestHelper.DurationTime + AdvQuestHelper.WaitingTime;
            if (this.IsStartNow && now + Define.NetworkToleranceSeconds >= nextStartedAt)
            {
                nextStartedAt = now;
            }

            AdvInfo next = AdvQuestHelper.Create(this.Context, quest, nextStartedAt);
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
