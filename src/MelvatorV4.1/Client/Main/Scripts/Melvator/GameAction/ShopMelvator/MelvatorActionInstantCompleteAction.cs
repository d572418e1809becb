/*
 * Finishes a running Melvator action at once, charging cash for the time still left and moving
 * FinishAt to now. The object id must exist among the user's Qltons and in the Facility
 * dictionary. A table row must also match the Melvator's DataId and Level. All of this is checked
 * before any cash is spent.
 */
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
    [ActionInfo(RequestType.Melvator_ActionInstantComplete, typeof(ResponseBase))]
    public class MelvatorActionInstantCompleteAction : ActionBase
    {
        public MelvatorActionInstantCompleteAction(BaseSessionContext context, string objectId, int clientRemains) : base(context) { ObjectId = objectId; ClientRemains = clientRemains; }
        public string ObjectId { get; set; }
        public int ClientRemains { get; set; }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();
            var user = Context.User;

            Melvator.Model.MelvatorModel melvator;
            if (!user.Qltons.TryGetValue(ObjectId, out melvator))
            {
                return ResultType.NotExistsMelvator;
            }

            Melvator.Model.FacilityModel facility;
            if (!user.Facility.TryGetValue(ObjectId, out facility))
            {
                return ResultType.NotExistsModel;
            }

            QltonsData data = ConstData.Instance.Qltons.Find((x) => { return x.DataId == melvator.DataId && x.Level == melvator.Level; });
            if (data == null)
            {
                return ResultType.NotExistsData;
            }

            var now = Timer.GetTimestamp();
            // Remaining time is clamped at zero: FinishAt 100 with now 130 gives 0, so an already
            // finished action is priced at TimeToCashValue(0).
            int remains = (int)System.Math.Max(0, melvator.FinishAt - now);

            int cash = Calculator.TimeToCashValue(remains);
            // When the computed price is zero nothing is charged, but FinishAt is still reset
            // below.
            if (cash > 0)
            {
                if (!CashHelper.GetHelper().SpendCash(Context, cash, CashHelper.CashSpendType.MELVATOR_INST_ACTION_WAIT_COMPLETE))
                {
                    return ResultType.NotEnoughCash;
                }
                user.EventSpendCurrency(GameObject, "10200000", cash);
            }

            // Setting FinishAt to the same timestamp used for pricing marks the action finished as
            // of this request.
            melvator.FinishAt = now;

            response.Result = ResultType.OK;
            return response;
        }
    }
}
