/*
 * Refills a Melvator's energy to its level's Energy value for cash, priced linearly on the missing
 * amount. Lookups and the gap check run before any charge. Energy is set only after the cash spend
 * succeeds.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Log;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.ShopMelvator
{
    [ActionInfo(RequestType.Melvator_Instant_FullEnergy, typeof(ResponseBase))]
    public class MelvatorInstantFullEnergyAction : ActionBase
    {
        public MelvatorInstantFullEnergyAction(BaseSessionContext context, string objectId) : base(context) { ObjectId = objectId; }
        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();
            var user = Context.User;

            if (!user.Qltons.ContainsKey(ObjectId))
            {
                return ResultType.NotExistsMelvator;
            }

            Melvator.Model.MelvatorModel melvator = user.Qltons[ObjectId];

            QltonsData data = ConstData.Instance.Qltons.Find((x) => { return x.DataId == melvator.DataId && x.Level == melvator.Level; });
            if (data == null)
            {
                return ResultType.NotExistsData;
            }

            // At or above the level's value there is nothing to fill, so the request is rejected
            // instead of charging the fixed part of the price.
            int fillEnergy = data.Energy - melvator.Energy;
            if (fillEnergy <= 0)
            {
                return ResultType.Invalid;
            }

            float a = SettingData.GetSettingValueAsFloat("MelvatorFullEnergyA", 0.5f);
            float b = SettingData.GetSettingValueAsFloat("MelvatorFullEnergyB", 2.0f);
            // Price is a times the missing energy plus b, truncated: with defaults 0.5 and 2.0, a
            // gap of 7 costs (int)5.5 = 5.
            int cash = (int)(a * fillEnergy + b);
            if (!CashHelper.GetHelper().SpendCash(Context, cash, CashHelper.CashSpendType.MELVATOR_INST_FULL_ENERGY))
            {
                return ResultType.NotEnoughCash;
            }
            user.EventSpendCurrency(GameObject, "10200000", cash);

            ObscuredInt beforeEnergy = melvator.Energy;
            // The level's value is assigned rather than added, so the result does not depend on
            // the current energy.
            melvator.Energy = (ObscuredInt)data.Energy;

            // The log reason records the cash paid, with energy before and after.
            Logger.Instance.WriteRdbQltons(Context, ObjectId, melvator.Level, string.Format("feed_instant cash:{0}", cash), "energy", beforeEnergy, melvator.Energy);

            response.Result = ResultType.OK;
            return response;
        }
    }
}
