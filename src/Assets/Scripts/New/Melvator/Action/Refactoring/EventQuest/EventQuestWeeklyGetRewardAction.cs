/*
 * Carries the user's locale string for the EventQuestWeekly_GetReward request, which ActionInfo
 * pairs with a ResponseQuestList reply; the locale is passed through as given.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Misc;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.EventQuest {
    [ActionInfo(RequestType.EventQuestWeekly_GetReward, typeof(ResponseQuestList))]
    public class EventQuestWeeklyGetRewardAction : ActionBase {
        /// <summary>
        /// 유저 지역(로케일)
        /// </summary>
        public string Locale { get; set; }

        public EventQuestWeeklyGetRewardAction(BaseSessionContext context, string locale) : base(context) {
            Locale = locale;
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute() {
            // No reward logic runs locally; every call yields RunOnServer.
            return ResultType.RunOnServer;
        }
    }
}
