using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.BoardQuest
{
    /// <summary>
    /// Delivers an order of the order board: its items are spent (with UseCash the missing ones are paid in cash at
    /// their InstantCash price), its game money, exp and Melvator points wait with Aimit until BoardQuestRewardAction,
    /// and a new order is drawn in its slot. The cowork event's progress is the server's (CurrentCowork in its answer).
    /// </summary>
    [ActionInfo(RequestType.BoardQuest_Complete, typeof(ResponseBoardQuest))]
    public class BoardQuestCompleteAction : ActionBase
    {
        public BoardQuestCompleteAction(BaseSessionContext context, string questId, bool useCash, Dictionary<string, List<string>> factoryIdList)
            : base(context)
        {
            this.QuestId = questId;
            this.UseCash = useCash;
            this.FactoryIdList = factoryIdList;
        }

        /// <summary>
        /// The order's slot on the board (its key in BoardQuest).
        /// </summary>
        public string QuestId { get; set; }

        /// <summary>
        /// True to pay the missing items in cash.
        /// </summary>
        public bool UseCash { get; set; }

        /// <summary>
        /// The factories on the farm: data id to object ids.
        /// </summary>
        public Dictionary<string, List<string>> FactoryIdList { get; set; }

        public override ResponseBase Execute()
        {
            ResponseBoardQuest response = new ResponseBoardQuest();
            UserSchema user = this.Context.User;

            BoardQuestModel quest;
            if (user.BoardQuest == null || string.IsNullOrEmpty(this.QuestId) || !user.BoardQuest.TryGetValue(this.QuestId, out quest) || quest == null)
            {
                return ResultType.NotExistsModel;
            }
            if (quest.DeletedAt > 0 || quest.Orders == null)
            {
                return ResultType.Invalid;
            }

            // the missing items and their price
            int cashAmount = 0;
            foreach (BoardQuestOrderModel order in quest.Orders)
            {
                int lackCount = order.Count - user.GetItemCount(order.DataId);
                if (lackCount <= 0)
                {
                    continue;
                }
                ItemData itemData;
                if (!this.UseCash || !ConstData.Instance.Item.TryGetValue(order.DataId, out itemData))
                {
                    return ResultType.NotEnoughItem;
                }
                cashAmount += itemData.InstantCash * lackCount;
            }
            if (cashAmount > 0)
            {
                if (!CashHelper.GetHelper().SpendCash(this.Context, cashAmount, CashHelper.CashSpendType.BOARD_QUEST_COMPLETE, "board_quest_complete"))
                {
                    return ResultType.NotEnoughCash;
                }
                user.EventSpendCurrency(this.GameObject, "10200000", cashAmount);
                response.SpendCash = cashAmount;
            }

            foreach (BoardQuestOrderModel order in quest.Orders)
            {
                int spendCount = System.Math.Min(order.Count, user.GetItemCount(order.DataId));
                if (spendCount > 0)
                {
                    user.SpendItem(order.DataId, spendCount);
                    user.EventSpendItem(this.GameObject, order.DataId, spendCount);
                }
            }

            // the reward waits with Aimit
            RewardInfo reward = user.BoardQuestAuxiliary.Reward;
            if (reward == null)
            {
                reward = new RewardInfo();
                user.BoardQuestAuxiliary.Reward = reward;
            }
            reward.GameMoney += quest.RewardGameMoney;
            reward.Exp += quest.RewardExp;
            if (quest.RewardMelvatorPoint != null)
            {
                if (reward.MelvatorPoint == null)
                {
                    reward.MelvatorPoint = new Dictionary<string, int>();
                }
                foreach (KeyValuePair<string, int> point in quest.RewardMelvatorPoint)
                {
                    int count;
                    reward.MelvatorPoint.TryGetValue(point.Key, out count);
                    reward.MelvatorPoint[point.Key] = count + point.Value;
                }
            }

            user.BoardQuestClearCount++;
            user.CheckMission(MissionType.BoardQuestComplete, null, 1);

            BoardQuestModel next = BoardQuestHelper.Create(this.Context, this.FactoryIdList, quest.Orders);
            user.BoardQuest[this.QuestId] = next;

            response.BoardQuest = user.BoardQuest;
            response.BoardQuestEach = next;
            response.BoardQuestAuxiliary = user.BoardQuestAuxiliary;
            response.BoardQuestClearCount = user.BoardQuestClearCount;
            response.Result = ResultType.OK;
            return response;
        }
    }
}
