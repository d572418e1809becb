using Melvator.Context;
using Melvator.Schema;

namespace Melvator.Util
{
    /// <summary>
    /// Premium cash (free and paid) of a user: the rules share it between the client and the server.
    /// </summary>
    public abstract class CashHelper
    {
        public enum CashSpendType
        {
            AD_REFRESH,
            ADV_DOCK_INST_REPAIR,
            ADV_INST_CALL,
            BASICOBJ_INST_REPAIR,
            BOARD_QUEST_BUY,
            BOARD_QUEST_COMPLETE,
            BUY_RESOURCE,
            BUY_RESOURCE_GAMEMONEY,
            BUY_RESOURCE_LANDEXPAND,
            BUY_RESOURCE_LOGGING,
            BUY_RESOURCE_WAREHOUSE,
            FACILITY_BUY,
            FACILITY_DECO_BUY,
            FACILITY_INST_COMP,
            FACTORY_INST_COMP,
            FACTORY_SLOT_BUY,
            FIELD_INST_COMP,
            HAPPYSECONDS_BUY,
            LIVESTOCK_INST_COMP,
            MELVATOR_INST_ACTION_WAIT_COMPLETE,
            MELVATOR_INST_FULL_ENERGY,
            MELVATOR_INST_FULL_EXP,
            NPC_QUEST_INST_CALL,
            NPC_QUEST_REPAIR,
            TREASURE_BOX_GET,
        }

        public enum FreeCashEarnType
        {
            ACHIEVEMENT_REWARD,
            BOARD_QUEST_REWARD,
            GIFTCOIN_BOX,
            MELVATOR_ACTION_REWARD,
            MELVATOR_REWARD,
            NPC_QUEST_REWARD,
            TREASURE_BOX_GET,
            WATCH_ADS,
        }

        private static CashHelper helper;

        public static void Init(CashHelper cashHelper)
        {
            helper = cashHelper;
        }

        public static CashHelper GetHelper()
        {
            return helper;
        }

        /// <summary>
        /// Spends the amount of cash; false when the user has less.
        /// </summary>
        public abstract bool SpendCash(BaseSessionContext context, int amount, CashSpendType type, string log = null);

        /// <summary>
        /// Gives the amount as free cash.
        /// </summary>
        public abstract bool EarnCash(BaseSessionContext context, int amount, FreeCashEarnType type, string log = null);

        public abstract bool CheckCash(UserSchema user, int amount);
    }
}
