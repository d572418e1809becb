using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.BoardQuest
{
    /// <summary>
    /// Takes from Aimit the reward of the delivered orders: their game money, exp, cash and Melvator points.
    /// </summary>
    [ActionInfo(RequestType.BoardQuest_Reward, typeof(ResponseBoardQuest))]
    public class BoardQuestRewardAction : ActionBase
    {
        public BoardQuestRewardAction(BaseSessionContext context)
            : base(context)
        {
        }

        public override ResponseBase Execute()
        {
            ResponseBoardQuest response = new ResponseBoardQuest();
            UserSchema user = this.Context.User;

            RewardInfo reward = user.BoardQuestAuxiliary != null ? user.BoardQuestAuxiliary.Reward : null;
            if (reward == null)
            {
                return ResultType.Invalid;
            }

            if (reward.GameMoney > 0)
            {
                user.EarnCurrency("10100000", reward.GameMoney, "board_quest_reward");
                user.EventEarnCurrency(this.GameObject, "10100000", reward.GameMoney, true);
                response.EarnedGameMoney = reward.GameMoney;
            }
            if (reward.Cash > 0)
            {
                CashHelper.GetHelper().EarnCash(this.Context, reward.Cash, CashHelper.FreeCashEarnType.BOARD_QUEST_REWARD, "board_quest_reward");
                user.EventEarnCurrency(this.GameObject, "10200000", reward.Cash, true);
                response.EarnedCash = reward.Cash;
            }
            if (reward.MelvatorPoint != null)
            {
                foreach (KeyValuePair<string, int> point in reward.MelvatorPoint)
                {
                    if (point.Value <= 0)
                    {
                        continue;
                    }
                    user.EarnCurrency(point.Key, point.Value, "board_quest_reward");
                    user.EventEarnCurrency(this.GameObject, point.Key, point.Value, true);
                }
            }
            if (reward.Exp > 0)
            {
                response.EarnedLevel = user.EarnExp(reward.Exp, this.Context, response, false);
                user.EventEarnExp(this.GameObject, reward.Exp, response.EarnedLevel);
                response.EarnedExp = reward.Exp;
            }

            user.BoardQuestAuxiliary.Reward = null;

            response.BoardQuestAuxiliary = user.BoardQuestAuxiliary;
            response.Result = ResultType.OK;
            return response;
        }
    }
}
