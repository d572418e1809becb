using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.EventQuest
{
    /// <summary>
    /// Hands in items for the current mission of the monthly event quest: the items are spent, count towards the
    /// mission and earn their production exp and default game money.
    /// </summary>
    [ActionInfo(RequestType.EventQuestMonthly_Submit, typeof(ResponseQuestList))]
    public class EventQuestMonthlySubmitAction : ActionBase
    {
        public EventQuestMonthlySubmitAction(BaseSessionContext context, int missionIdx, string itemId, int count)
            : base(context)
        {
            this.MissionIdx = missionIdx;
            this.ItemId = itemId;
            this.Count = count;
        }

        /// <summary>
        /// The mission handed in for.
        /// </summary>
        public int MissionIdx { get; set; }

        /// <summary>
        /// The item handed in.
        /// </summary>
        public string ItemId { get; set; }

        /// <summary>
        /// How many of it.
        /// </summary>
        public int Count { get; set; }

        public override ResponseBase Execute()
        {
            ResponseQuestList response = new ResponseQuestList();
            UserSchema user = this.Context.User;
            EventQuestMonthlyInfo eventQuest = user.EventQuestMonthly;
            response.EventQuestMonthly = eventQuest;

            if (eventQuest == null || (eventQuest.EndAt > 0 && Timer.GetTimestamp() >= eventQuest.EndAt))
            {
                response.Result = ResultType.ExceedTimeLimit;
                return response;
            }
            if (this.MissionIdx < 0 || this.MissionIdx >= eventQuest.Missions.Count || this.MissionIdx >= eventQuest.Progress.Count
                || this.MissionIdx != eventQuest.GetCurrentStep())
            {
                response.Result = ResultType.Invalid;
                return response;
            }
            if (eventQuest.IsComplete(this.MissionIdx))
            {
                response.Result = ResultType.AlreadyCompleted;
                return response;
            }

            QuestMissionData mission = eventQuest.Missions[this.MissionIdx];
            if (mission.ParamId != this.ItemId || this.Count <= 0 || this.Count > mission.Count - eventQuest.Progress[this.MissionIdx])
            {
                response.Result = ResultType.Invalid;
                return response;
            }

            response.Result = EventQuestSubmitHelper.Submit(this, this.ItemId, this.Count, "event_monthly_submit", response);
            if (response.Result == ResultType.OK)
            {
                eventQuest.OnProgress(this.MissionIdx, this.Count);
            }
            return response;
        }
    }
}
