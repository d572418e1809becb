/*
 * Finishes a facility's construction at once for cash. It bills the larger of the client's
 * remaining seconds and BuildTime minus the time since CreateAt, converts that to a price, and
 * spends it. It then activates the facility and grants its experience as FacilityActivateAction
 * does. ExecuteLocal runs the same code.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Misc;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Facility {
    [ActionInfo(RequestType.Facility_InstantComplete, typeof(ResponseBase))]
    public class FacilityInstantCompleteAction : ActionBase {
        /// <summary>
        /// 시설 유니크 아이디
        /// </summary>
        public string ObjectId { get; set; }
        /// <summary>
        /// 시설 데이터 아이디
        /// </summary>
        public string DataId { get; set; }
        /// <summary>
        /// 클라이언트의 남은 시간을 넘김.
        /// </summary>
        public int ClientRemains { get; set; }

        public FacilityInstantCompleteAction(BaseSessionContext context, string objectId, string dataId, int clientRemains) : base(context) {
            ObjectId = objectId;
            DataId = dataId;
            ClientRemains = clientRemains;
        }

        public override ResponseBase Execute() {
            var res = new ResponseBase();

            UserSchema userSchema = Context.User;
            FacilityModel getFacility = userSchema.Facility[ObjectId];
            // Any facility above Level 0 is answered with Invalid.
            if (getFacility.Level > 0)
                return ResultType.Invalid;

            // The seconds since the facility was created, narrowed to int.
            int elapsed = (int)(Timer.GetTimestamp() - getFacility.CreateAt);
            // For example, with BuildTime 600, creation 200 seconds ago and a client report of
            // 350, remains = max(350, 400) = 400.
            int remains = Math.Max(ClientRemains, ConstData.Instance.Facility[getFacility.DataId].BuildTime - elapsed);
            int price = Calculator.TimeToCashValue(remains);
            // If SpendCash fails, the action returns before any activation or experience is
            // granted.
            if (!CashHelper.GetHelper().SpendCash(Context, price, CashHelper.CashSpendType.FACILITY_INST_COMP, getFacility.DataId)) {
                return ResultType.NotEnoughCash;
            }

            // 이벤트퀘스트
            userSchema.EventSpendCurrency(GameObject, "10200000", price);

            // Activation happens only after payment, followed by the same experience grant and
            // EventEarnExp report as a normal activation.
            getFacility.Activate();

            int expValue = userSchema.GetFacilityExp(getFacility.DataId);
            int earnedExp = userSchema.EarnExp(expValue, Context, res);

            userSchema.EventEarnExp(GameObject, expValue, earnedExp);

            res.Result = Types.ResultType.OK;
            return res;
        }

        public override ResponseBase ExecuteLocal() {
            return Execute();
        }
    }
}
