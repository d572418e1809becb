/*
 * Has the same shape as EventQuestSubmitAction but is bound to the EventQuestWeekly_Submit
 * request: it carries a mission index, item id and item count, and it expects a ResponseQuestList
 * in return.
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
    [ActionInfo(RequestType.EventQuestWeekly_Submit, typeof(ResponseQuestList))]
    public class EventQuestWeeklySubmitAction : ActionBase {
        /// <summary>
        /// 퀘스트 보상을 요청을 할 미션 인덱스
        /// </summary>
        public int MissionIdx { get; set; }
        /// <summary>
        /// 요청을 하는 아이템 번호
        /// </summary>
        public string ItemId { get; set; }
        /// <summary>
        /// 요청을 하는 아이템 개수
        /// </summary>
        public int Count { get; set; }

        public EventQuestWeeklySubmitAction(BaseSessionContext context, int missionIdx, string itemId, int count) : base(context) {
            MissionIdx = missionIdx;
            ItemId = itemId;
            Count = count;
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute() {
            // ItemId and Count are not checked locally; every call simply yields
            // ResultType.RunOnServer.
            return ResultType.RunOnServer;
        }
    }
}
