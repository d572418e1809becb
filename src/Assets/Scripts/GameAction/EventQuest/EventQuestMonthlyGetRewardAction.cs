using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.EventQuest
{
    /// <summary>
    /// Takes the reward of a done mission of the monthly event quest. The rewards (Rewards of the mission) go to the gift
    /// box, which is the server's: the server sends them with a message in the player's locale.
    /// </summary>
    [ActionInfo(RequestType.EventQuestMonthly_GetReward, typeof(ResponseQuestList))]
    public class EventQuestMonthlyGetRewardAction : ActionBase
    {
        public EventQuestMonthlyGetRewardAction(BaseSessionContext context, int missionIdx, string locale)
            : base(context)
        {
            this.MissionIdx = missionIdx;
            this.Locale = locale;
        }

        /// <summary>
        /// The mission whose reward is taken.
        /// </summary>
        public int MissionIdx { get; set; }

        /// <summary>
        /// The player's locale, for the gift box message.
        /// </summary>
        public string Locale { get; set; }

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
            if (this.MissionIdx < 0 || this.MissionIdx >= eventQuest.Missions.Count)
            {
                response.Result = ResultType.Invalid;
                return response;
            }
            if (eventQuest.IsRewardReceived(this.MissionIdx))
            {
                response.Result = ResultType.AlreadyCompleted;
                return response;
            }
            if (!eventQuest.IsComplete(this.MissionIdx))
            {
                response.Result = ResultType.NotCompleted;
                return response;
            }

            while (eventQuest.RewardReceived.Count <= this.MissionIdx)
            {
                eventQuest.RewardReceived.Add(false);
            }
            eventQuest.RewardReceived[this.MissionIdx] = true;

            response.Result = ResultType.OK;
            return response;
        }
    }
}
