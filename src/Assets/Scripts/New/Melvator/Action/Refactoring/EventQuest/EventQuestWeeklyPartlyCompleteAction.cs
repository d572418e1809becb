/*
 * Holds the mission index for the EventQuestWeekly_PartlyComplete request, paired with a
 * ResponseQuestList reply, and does no client-side work.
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
    [ActionInfo(RequestType.EventQuestWeekly_PartlyComplete, typeof(ResponseQuestList))]
    public class EventQuestWeeklyPartlyCompleteAction : ActionBase {
        /// <summary>
        /// 일부분 완료를 실행하는 미션 인덱스
        /// </summary>
        public int MissionIdx { get; set; }

        public EventQuestWeeklyPartlyCompleteAction(BaseSessionContext context, int missionIdx) : base(context) {
            MissionIdx = missionIdx;
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute() {
            // The index is not range-checked here; Execute only hands back ResultType.RunOnServer.
            return ResultType.RunOnServer;
        }
    }
}
