using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.BoardQuest
{
    /// <summary>
    /// Shows a waiting order of the order board at once, for the cash price of its remaining waiting time.
    /// </summary>
    [ActionInfo(RequestType.BoardQuest_Buy, typeof(ResponseBoardQuest))]
    public class BoardQuestBuyAction : ActionBase
    {
        public BoardQuestBuyAction(BaseSessionContext context, string questId, int clientRemains)
            : base(context)
        {
            this.QuestId = questId;
            this.ClientRemains = clientRemains;
        }

        /// <summary>
        /// The order's slot on the board (its key in BoardQuest).
        /// </summary>
        public string QuestId { get; set; }

        /// <summary>
        /// The waiting time left (seconds) as the client showed it: the price is for it, or for the real time left when that is longer.
        /// </summary>
        public int ClientRemains { get; set; }

        public override ResponseBase Execute()
        {
            ResponseBoardQuest response = new ResponseBoardQuest();
            UserSchema user = this.Context.User;

            BoardQuestModel quest;
            if (user.BoardQuest == null || string.IsNullOrEmpty(this.QuestId) || !user.BoardQuest.TryGetValue(this.QuestId, out quest) || quest == null)
            {
                return ResultType.NotExistsModel;
            }
            if (quest.DeletedAt <= 0)
            {
                // not waiting
                return ResultType.Invalid;
            }

            long remains = quest.DeletedAt + quest.RegenTime - Timer.GetTimestamp();
            int cashAmount = Calculator.TimeToCashValue((int)Math.Max((long)this.ClientRemains, remains));
            if (cashAmount > 0)
            {
                if (!CashHelper.GetHelper().SpendCash(this.Context, cashAmount, CashHelper.CashSpendType.BOARD_QUEST_BUY, "board_quest_buy"))
                {
                    return ResultType.NotEnoughCash;
                }
                user.EventSpendCurrency(this.GameObject, "10200000", cashAmount);
                response.SpendCash = cashAmount;
            }

            quest.DeletedAt = 0;

            response.BoardQuest = user.BoardQuest;
            response.BoardQuestEach = quest;
            response.Result = ResultType.OK;
            return response;
        }
    }
}
