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

            if (eventNewbie == null)
            {
                response.Result = ResultType.ExceedTimeLimit;
                return response;
            }

            EventNewbieData mission;
            if (eventNewbie.IsCompleted
                || !ConstData.Instance.EventNewbie.TryGetValue(eventNewbie.Step + 1, out mission)
                || mission.Type != NewbieDataType.Mission)
            {
                response.Result = ResultType.AlreadyCompleted;
                return response;
            }
            if (mission.MissionType != MissionType.EventQuestSubmit || mission.DataId != this.ItemId
                || this.Count <= 0 || this.Count > mission.Count - eventNewbie.Count)
            {
                response.Result = ResultType.Invalid;
                return response;
            }

            ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(this.ItemId, out itemData))
            {
                response.Result = ResultType.NotExistsData;
                return response;
            }
            if (!user.CheckSpendItem(this.ItemId, this.Count))
            {
                response.Result = ResultType.NotEnoughItem;
                return response;
            }

            user.SpendItem(this.ItemId, this.Count);
            user.EventSpendItem(this.GameObject, this.ItemId, this.Count);

            eventNewbie.Count += this.Count;
            if (eventNewbie.Count >= mission.Count)
            {
                eventNewbie.Step++;
                eventNewbie.Count = 0;
            }

            user.CheckAchievement(MissionType.EventQuestSubmit, this.ItemId, this.Count);
            user.CheckAchievementDaily(MissionType.EventQuestSubmit, this.ItemId, this.Count);
            user.CheckQuest(MissionType.EventQuestSubmit, this.ItemId, this.Count);

            int gameMoney = itemData.GameMoneyDefault * this.Count;
            if (gameMoney > 0)
            {
                user.EarnCurrency("10100000", gameMoney, string.Format("event_newbie_submit {0}", this.ItemId));
                user.EventEarnCurrency(this.GameObject, "10100000", gameMoney, true);
                response.EarnedGameMoney = gameMoney;
            }
            int exp = itemData.ProductionExp * this.Count;
            if (exp > 0)
            {
                response.EarnedLevel = user.EarnExp(exp, this.Context, response, false);
                user.EventEarnExp(this.GameObject, exp, response.EarnedLevel);
                response.EarnedExp = exp;
            }

            response.Result = ResultType.OK;
            return response;
        }
    }
}
