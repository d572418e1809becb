using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;

namespace Melvator.GameAction.Debug
{
    /// <summary>
    /// Developer cheats (CheatUI, CheatDecoUI). The ones that only add to the player's own state (levels, game money,
    /// points, tickets, gift coins, items, decorations) run on the client too; the screen raises their events. The others
    /// (cash, resets, time shifts, day change, quests, event, adventure and basket fills, account) are the server's.
    /// </summary>
    [ActionInfo(RequestType.Cheat, typeof(ResponseBase))]
    public class CheatAction : ActionBase
    {
        public enum CheatType
        {
            LEVELUP,
            LEVELUP_10,
            RESET_QLTONHOUSE,
            RESET_WAREHOUSE,
            RESET_BOARDQUEST,
            Cash_1000,
            GameMoney_10000,
            MelvatorPoint_100,
            MelvatorPoint2_100,
            MelvatorPoint3_100,
            MelvatorPoint4_100,
            SlotTicket_10,
            GachaTicket_10,
            GiftCoin_1000,
            ReduceTime_10Min,
            ReduceTime_60Min,
            ReduceTime_24Hour,
            PowerExp,
            ClearMainQuest,
            ClearMain2Quest,
            ClearSocialQuest,
            PassOneDay,
            RefreshDaily,
            EventNewYear,
            AdvFull,
            Basket1Full,
            Basket2Full,
            Basket3Full,
            AllItem10,
            EarnDeco,
            DeactivateWithoutBlock,
        }

        public CheatAction(BaseSessionContext context, CheatType type, string[] dataIds = null)
            : base(context)
        {
            this.Type = type;
            this.DataIds = dataIds;
        }

        /// <summary>
        /// The cheat.
        /// </summary>
        public CheatType Type { get; set; }

        /// <summary>
        /// The decorations that EarnDeco gives.
        /// </summary>
        public string[] DataIds { get; set; }

        [RunOnServer(RunOnServerType.DependsOnParamater)]
        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();
            UserSchema user = this.Context.User;

            switch (this.Type)
            {
                case CheatType.LEVELUP:
                    response.EarnedLevel = this.LevelUp(user, 1, response);
                    break;
                case CheatType.LEVELUP_10:
                    response.EarnedLevel = this.LevelUp(user, 10, response);
                    break;
                case CheatType.GameMoney_10000:
                    user.EarnCurrency("10100000", 10000, "cheat");
                    break;
                case CheatType.MelvatorPoint_100:
                    user.EarnCurrency("10700000", 100, "cheat");
                    break;
                case CheatType.MelvatorPoint2_100:
                    user.EarnCurrency("10700010", 100, "cheat");
                    break;
                case CheatType.MelvatorPoint3_100:
                    user.EarnCurrency("10700020", 100, "cheat");
                    break;
                case CheatType.MelvatorPoint4_100:
                    user.EarnCurrency("10700030", 100, "cheat");
                    break;
                case CheatType.SlotTicket_10:
                    user.EarnCurrency("10600000", 10, "cheat");
                    break;
                case CheatType.GachaTicket_10:
                    user.EarnCurrency("10400000", 10, "cheat");
                    break;
                case CheatType.GiftCoin_1000:
                    user.EarnCurrency("10500000", 1000, "cheat");
                    break;
                case CheatType.AllItem10:
                    List<ItemData> items = ConstData.Instance.Item.FindAll(x => (int)user.Info.Level >= x.UnlockLevel);
                    foreach (ItemData item in items)
                    {
                        // only the items that a warehouse of the farm keeps
                        string warehouseId = user.FindWarehouseId(item.Id);
                        if (string.IsNullOrEmpty(warehouseId) || !user.Warehouse.ContainsKey(warehouseId))
                        {
                            continue;
                        }
                        user.EarnItem(item.Id, 10, true);
                    }
                    break;
                case CheatType.EarnDeco:
                    if (this.DataIds == null || this.DataIds.Length <= 0)
                    {
                        return ResultType.Invalid;
                    }
                    foreach (string dataId in this.DataIds)
                    {
                        if (!ConstData.Instance.Facility.ContainsKey(dataId))
                        {
                            return ResultType.NotExistsData;
                        }
                    }
                    foreach (string dataId in this.DataIds)
                    {
                        user.EarnDeco(dataId, 1);
                    }
                    break;
                default:
                    return ResultType.RunOnServer;
            }

            response.Result = ResultType.OK;
            return response;
        }

        /// <summary>
        /// Gives the exp that the levels need, one level after the other, up to the last level of Player.
        /// </summary>
        /// <returns>the levels earned</returns>
        private int LevelUp(UserSchema user, int levels, ResponseBase response)
        {
            int earnedLevel = 0;
            int earnedExp = 0;
            for (int i = 0; i < levels; ++i)
            {
                PlayerData playerData;
                if (!ConstData.Instance.Player.TryGetValue((int)user.Info.Level, out playerData))
                {
                    break;
                }
                int exp = playerData.Exp - (int)user.Info.Exp;
                int earned = user.EarnExp(exp, this.Context, response, false);
                if (earned <= 0)
                {
                    break;
                }
                earnedExp += exp;
                earnedLevel += earned;
            }
            user.EventEarnExp(this.GameObject, earnedExp, earnedLevel);
            return earnedLevel;
        }
    }
}
