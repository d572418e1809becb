using Melvator.Data;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;

namespace Melvator.GameAction.EventQuest
{
    /// <summary>
    /// What every event-quest submit does with the items handed in: they are spent, count towards the missions of the
    /// achievements and quests, and earn their production exp and default game money.
    /// </summary>
    internal static class EventQuestSubmitHelper
    {
        /// <summary>
        /// Spends and pays the items (reason names the earning in the log); NotExistsData or NotEnoughItem when it can't.
        /// </summary>
        internal static ResultType Submit(ActionBase action, string itemId, int count, string reason, ResponseBase response)
        {
            UserSchema user = action.Context.User;
            ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(itemId, out itemData))
            {
                return ResultType.NotExistsData;
            }
            if (!user.CheckSpendItem(itemId, count))
            {
                return ResultType.NotEnoughItem;
            }

            user.SpendItem(itemId, count);
            user.EventSpendItem(action.GameObject, itemId, count);

            user.CheckAchievement(MissionType.EventQuestSubmit, itemId, count);
            user.CheckAchievementDaily(MissionType.EventQuestSubmit, itemId, count);
            user.CheckQuest(MissionType.EventQuestSubmit, itemId, count);

            int gameMoney = itemData.GameMoneyDefault * count;
            if (gameMoney > 0)
            {
                user.EarnCurrency("10100000", gameMoney, string.Format("{0} {1}", reason, itemId));
                user.EventEarnCurrency(action.GameObject, "10100000", gameMoney, true);
                response.EarnedGameMoney = gameMoney;
            }
            int exp = itemData.ProductionExp * count;
            if (exp > 0)
            {
                response.EarnedLevel = user.EarnExp(exp, action.Context, response, false);
                user.EventEarnExp(action.GameObject, exp, response.EarnedLevel);
                response.EarnedExp = exp;
            }
            return ResultType.OK;
        }
    }
}
