using Melvator.Context;
using Melvator.Log;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Types;

namespace Melvator.Util
{
    /// <summary>
    /// The client's cash accounting on its own copy of the user: free cash is spent before paid cash.
    /// </summary>
    public class CashHelperClient : CashHelper
    {
        private const string CashDataId = "10200000";

        public override bool SpendCash(BaseSessionContext context, int amount, CashSpendType type, string log = null)
        {
            UserInfoModel info = context.User.Info;
            if (amount < 0 || !this.CheckCash(context.User, amount))
            {
                return false;
            }

            int before = info.Cash;
            int fromFree = System.Math.Min(amount, (int)info.FreeCash);
            int fromPaid = amount - fromFree;
            info.UpdateCashInfo(info.FreeCash - fromFree, info.PaidCash - fromPaid);

            Logger.Instance.WriteRdbCurrencyHistoryLog(context, CurrencyType.Cash, CashDataId, string.Format("{0} {1}", type, log), before, -amount, -fromFree, -fromPaid, info.Cash, info.FirstPaidAt != 0);
            return true;
        }

        public override bool EarnCash(BaseSessionContext context, int amount, FreeCashEarnType type, string log = null)
        {
            UserInfoModel info = context.User.Info;
            if (amount < 0)
            {
                return false;
            }

            int before = info.Cash;
            info.UpdateCashInfo(info.FreeCash + amount, info.PaidCash);

            Logger.Instance.WriteRdbCurrencyHistoryLog(context, CurrencyType.Cash, CashDataId, string.Format("{0} {1}", type, log), before, amount, amount, 0, info.Cash, info.FirstPaidAt != 0);
            return true;
        }

        public override bool CheckCash(UserSchema user, int amount)
        {
            return user.Info.Cash >= amount;
        }
    }
}
