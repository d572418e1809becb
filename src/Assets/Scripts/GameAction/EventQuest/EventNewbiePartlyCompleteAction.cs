using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.EventQuest
{
    /// <summary>
    /// Closes the current mission of the newbie event once its count is reached (the missions counted by CheckMission,
    /// such as FieldGather and BoardQuestComplete): the event goes on to the next mission.
    /// </summary>
    [ActionInfo(RequestType.EventNewbie_PartlyComplete, typeof(ResponseEventNewbie))]
    public class EventNewbiePartlyCompleteAction : ActionBase
    {
        public EventNewbiePartlyCompleteAction(BaseSessionContext context)
            : base(context)
        {
        }

        public override ResponseBase Execute()
        {
            ResponseEventNewbie response = new ResponseEventNewbie();
            UserSchema user = this.Context.User;
            EventNewbieInfo eventNewbie = user.EventNewbie;
            response.EventNewbie = eventNewbie;

            EventNewbieData mission;
            response.Result = FindMission(eventNewbie, out mission);
            if (response.Result != ResultType.OK)
            {
                return response;
            }
            if (eventNewbie.Count < mission.Count)
            {
                response.Result = ResultType.NotCompleted;
                return response;
            }

            eventNewbie.Step++;
            eventNewbie.Count = 0;

            response.Result = ResultType.OK;
            return response;
        }

        /// <summary>
        /// The current mission of the newbie event: ExceedTimeLimit when the event isn't on, AlreadyCompleted when no
        /// mission is left.
        /// </summary>
        internal static ResultType FindMission(EventNewbieInfo eventNewbie, out EventNewbieData mission)
        {
            mission = null;
            if (eventNewbie == null)
            {
                return ResultType.ExceedTimeLimit;
            }
            if (eventNewbie.IsCompleted
                || !ConstData.Instance.EventNewbie.TryGetValue(eventNewbie.Step + 1, out mission)
                || mission.Type != NewbieDataType.Mission)
            {
                return ResultType.AlreadyCompleted;
            }
            return ResultType.OK;
        }
    }
}
