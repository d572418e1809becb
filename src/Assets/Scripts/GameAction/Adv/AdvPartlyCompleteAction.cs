using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Adv
{
    /// <summary>
    /// Loads the items of one order of an adventure quest into the airship. On the player's own quest the items are
    /// spent (the missing ones that Material names are bought for cash first) and the order's exp and game money are
    /// earned. On a friend's quest (FriendUid) the friend's quest and whether someone else was quicker are the server's,
    /// so that case runs on the server.
    /// </summary>
    [ActionInfo(RequestType.Adv_PartlyComplete, typeof(ResponseAdvQuest))]
    public class AdvPartlyCompleteAction : ActionBase
    {
        public AdvPartlyCompleteAction(BaseSessionContext context, int index, string friendUid, int advId, Dictionary<string, int> material)
            : base(context)
        {
            this.Index = index;
            this.FriendUid = friendUid;
            this.AdvId = advId;
            this.Material = material;
        }

        /// <summary>
        /// The order's index in the quest.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// The friend whose quest is helped, empty for the player's own quest.
        /// </summary>
        public string FriendUid { get; set; }

        /// <summary>
        /// The quest the client showed.
        /// </summary>
        public int AdvId { get; set; }

        /// <summary>
        /// The missing items to buy with cash first (from BuyResourceUI), or null.
        /// </summary>
        public Dictionary<string, int> Material { get; set; }

        [RunOnServer(RunOnServerType.DependsOnParamater)]
        public override ResponseBase Execute()
        {
            UserSchema user = this.Context.User;
            if (!string.IsNullOrEmpty(this.FriendUid) && this.FriendUid != user.UserId)
            {
                return ResultType.RunOnServer;
            }

            ResponseAdvQuest response = new ResponseAdvQuest();
            AdvInfo quest = user.AdvQuest;
            response.AdvQuest = quest;

            if (quest == null || !quest.IsInProgress() || quest.AdvId != this.AdvId)
            {
                response.Result = ResultType.ExpiredPeriod;
                return response;
            }
            if (this.Index < 0 || this.Index >= quest.Orders.Count)
            {
                response.Result = ResultType.Invalid;
                return response;
            }

            AdvQuestPartInfo order = quest.Orders[this.Index];
            if (order.IsCompleted)
            {
                response.UserInfo = order.HelpedUserInfo;
                response.Result = ResultType.AlreadyCompleted;
                return response;
            }

            ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(order.DataId, out itemData))
            {
                response.Result = ResultType.NotExistsData;
                return response;
            }

            int ownCount = user.GetItemCount(order.DataId);
            int lackCount = order.Count - ownCount;
            if (lackCount > 0)
            {
                int buyCount;
                if (this.Material == null || !this.Material.TryGetValue(order.DataId, out buyCount) || buyCount < lackCount)
                {
                    response.Result = ResultType.NotEnoughItem;
                    return response;
                }

                int cashAmount = itemData.InstantCash * lackCount;
                if (!CashHelper.GetHelper().SpendCash(this.Context, cashAmount, CashHelper.CashSpendType.BUY_RESOURCE, order.DataId))
                {
                    response.Result = ResultType.NotEnoughCash;
                    return response;
                }
                user.EventSpendCurrency(this.GameObject, "10200000", cashAmount);
                response.SpendCash = cashAmount;
            }

            int spendCount = System.Math.Min(order.Count, ownCount);
            if (spendCount > 0)
            {
                user.SpendItem(order.DataId, spendCount);
                user.EventSpendItem(this.GameObject, order.DataId, spendCount);
            }

            order.IsCompleted = true;
            order.HelpedUserInfo = new UserPartInfo(user, false);
            response.UserInfo = order.HelpedUserInfo;

            if (order.RewardGameMoney > 0)
            {
                user.EarnCurrency("10100000", order.RewardGameMoney, string.Format("adv_order {0} {1}", quest.AdvId, this.Index));
                user.EventEarnCurrency(this.GameObject, "10100000", order.RewardGameMoney, true);
                response.EarnedGameMoney = order.RewardGameMoney;
            }
            if (order.RewardExp > 0)
            {
                response.EarnedLevel = user.EarnExp(order.RewardExp, this.Context, response, false);
                user.EventEarnExp(this.GameObject, order.RewardExp, response.EarnedLevel);
                response.EarnedExp = order.RewardExp;
            }

            response.Result = ResultType.OK;
            return response;
        }
    }
}
