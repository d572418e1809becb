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
    /// Closes the newbie event once every mission is done. Its rewards (the Reward rows of EventNewbie) go to the gift
    /// box, which is the server's: the server sends them with a message in the player's locale.
    /// </summary>
    [ActionInfo(RequestType.EventNewbie_GetReward, typeof(ResponseEventNewbie))]
    public class EventNewbieGetRewardAction : ActionBase
    {
        public EventNewbieGetRewardAction(BaseSessionContext context, string locale)
            : base(context)
        {
            this.Locale = locale;
        }

        /// <summary>
        /// The player's locale, for the gift box message.
        /// </summary>
        public string Locale { get; set; }

        public override ResponseBase Execute()
        {
            ResponseEventNewbie response = new ResponseEventNewbie();
            UserSchema user = this.Context.User;
            EventNewbieInfo eventNewbie = user.EventNewbie;
            response.EventNewbie = eventNewbie;

            if (eventNewbie == null)
            {
                response.Result = ResultType.ExceedTimeLimit;
                return response;
            }
            if (eventNewbie.IsCompleted)
            {
                response.Result = ResultType.AlreadyCompleted;
                return response;
            }

            int missionCount = ConstData.Instance.EventNewbie.FindAll(x => x.Type == NewbieDataType.Mission).Count;
            if (eventNewbie.Step < missionCount)
            {
                response.Result = ResultType.NotCompleted;
                return response;
            }

            eventNewbie.IsCompleted = true;

            response.Result = ResultType.OK;
            return response;
        }
    }
}
