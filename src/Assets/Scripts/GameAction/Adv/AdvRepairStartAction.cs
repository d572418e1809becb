using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Adv
{
    /// <summary>
    /// Starts repairing the broken airship dock: from the level AdvUnlockLevel, for RepairPrice game money; the repair
    /// then takes RepairTime seconds.
    /// </summary>
    [ActionInfo(RequestType.Adv_RepairStart, typeof(ResponseBase))]
    public class AdvRepairStartAction : ActionBase
    {
        public AdvRepairStartAction(BaseSessionContext context)
            : base(context)
        {
        }

        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();
            UserSchema user = this.Context.User;

            if (user.AdvDockRepiarIsComplete || user.AdvDockRepairStartTime > 0L)
            {
                return ResultType.AlreadyCompleted;
            }
            if (user.Info.Level < SettingData.GetSettingValueAsInteger("AdvUnlockLevel", 14))
            {
                return ResultType.UnlockLevel;
            }

            int price = SettingData.GetSettingValueAsInteger("RepairPrice", 1000);
            if (!user.CheckCurrency("10100000", price))
            {
                return ResultType.NotEnoughGameMoney;
            }
            user.SpendCurrency("10100000", price, "adv_dock_repair");
            user.EventSpendCurrency(this.GameObject, "10100000", price);

            user.AdvDockRepairStartTime = Timer.GetTimestamp();

            response.Result = ResultType.OK;
            return response;
        }
    }
}
