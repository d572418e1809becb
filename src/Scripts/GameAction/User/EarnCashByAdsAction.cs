/*
 * Grants a configurable amount of premium cash for a watched ad. The amount comes from the
 * UnityAdsEarnCashAmount setting, defaulting to 1, and is passed to the cash helper under the
 * ad-watching earn type.
 */
using UnityEngine;

using Melvator.Types;
using Melvator.Context;
using Melvator.Network;
using Melvator.Attribute;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Data;
using Melvator.Util;
using Melvator.Struct;

namespace Melvator.GameAction.User
{
    [ActionInfo(RequestType.GetCashByAds, typeof(ResponseBase), ActionInfoOption.Default)]
    public class EarnCashByAdsAction : ActionBase
    {
        public EarnCashByAdsAction(BaseSessionContext context) : base(context) { }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();
            var earnAmount = SettingData.GetSettingValueAsInteger("UnityAdsEarnCashAmount", 1);
            // A false return from the helper becomes an Invalid result, and nothing else is
            // changed here.
            if (!CashHelper.GetHelper().EarnCash(this.Context, earnAmount, CashHelper.FreeCashEarnType.WATCH_ADS))
                return ResultType.Invalid;

            response.Result = ResultType.OK;
            return response;
        }
    }
}
