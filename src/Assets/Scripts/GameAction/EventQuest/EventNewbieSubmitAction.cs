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
    /// Hands in items for the current mission of the newbie event when it is an EventQuestSubmit mission (EventNewbie
    /// row Step + 1): the items are spent and earn their production exp and default game money; the mission is done,
    /// and the event goes on to the next one, when its count is reached.
    /// </summary>
    [ActionInfo(RequestType.EventNewbie_Submit, typeof(ResponseEventNewbie))]
    public class EventNewbieSubmitAction : ActionBase
    {
        public EventNewbieSubmitAction(BaseSessionContext context, string itemId, int count)
            : base(context)
        {
            this.ItemId = itemId;
            this.Count = count;
        }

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
            ResponseEventNewbie response = new ResponseEventNewbie();
            UserSchema user = this.Context.User;
            EventNewbieInfo eventNewbie = user.EventNewbie;
            response.EventNewbie = eventNewbie;

            EventNewbieData mission;
            response.Result = EventNewbiePartlyCompleteAction.FindMission(eventNewbie, out mission);
            if (response.Result != ResultType.OK)
            {
                return response;
            }
            if (mission.MissionType != MissionType.EventQuestSubmit || mission.DataId != this.ItemId
                || this.Count <= 0 || this.Count > mission.Count - eventNewbie.Count)
            {
                response.Result = ResultType.Invalid;
                return response;
            }

            response.Result = EventQuestSubmitHelper.Submit(this, this.ItemId, this.Count, "event_newbie_submit", response);
            if (response.Result == ResultType.OK)
            {
                eventNewbie.Count += this.Count;
                if (eventNewbie.Count >= mission.Count)
                {
                    eventNewbie.Step++;
                    eventNewbie.Count = 0;
                }
            }
            return response;
        }
    }
}
