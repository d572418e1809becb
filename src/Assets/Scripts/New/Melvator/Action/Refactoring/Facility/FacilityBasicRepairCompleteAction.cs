/*
 * Finishes a repair begun by FacilityBasicRepairAction. After confirming the facility exists,
 * matches DataId and is still below Level 1, it takes one of two paths: if IsInstant is set, it
 * charges cash for the remaining time; otherwise it requires ProducingAt to have passed within
 * Define.NetworkToleranceSeconds. It then moves ProducingAt into the past and activates the
 * facility.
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
    [ActionInfo(RequestType.Facility_BasicRepairComplete, typeof(ResponseBase))]
    public class FacilityBasicRepairCompleteAction : ActionBase {
        /// <summary>
        /// 시설 유니크 아이디
        /// </summary>
        public string ObjectId { get; set; }
        /// <summary>
        /// 시설 데이터 아이디
        /// </summary>
        public string DataId { get; set; }
        /// <summary>
        /// 완료 버튼을 눌러서 충족이 된 것인지
        /// </summary>
        public bool IsInstant { get; set; }
        /// <summary>
        /// 클라이언트의 남은 시간을 넘김.
        /// </summary>
        public int ClientRemains { get; set; }

        public FacilityBasicRepairCompleteAction(BaseSessionContext context, string objectId, string dataId, bool isInstant, int clientRemains = 0) : base(context) {
            ObjectId = objectId;
            DataId = dataId;
            IsInstant = isInstant;
            ClientRemains = clientRemains;
        }

        public override ResponseBase Execute() {
            var res = new ResponseBase();

            var userSchema = Context.User;
            // One timestamp serves both the remaining-time math and the final ProducingAt, so both
            // use the same moment.
            long now = Timer.GetTimestamp();

            // 해당 시설이 있는지 확인
            if (!userSchema.Facility.ContainsKey(ObjectId))
                return ResultType.NotExistsModel;

            var facility = userSchema.Facility[ObjectId];
            if (facility.DataId != DataId)
                return ResultType.NotExistsModel;

            // 수리 중 상태가 아니면
            if (facility.Level >= 1)
                return ResultType.AlreadyCompleted;

            // 즉시 완료면 캐시 차감
            if (IsInstant) {
                // The larger of the client's remaining seconds and the server's ProducingAt - now
                // is billed. For example, client 30 and server 45 bills 45 seconds, while a past
                // ProducingAt with client 0 bills 0.
                int clientRemains = (int)Math.Max((long)ClientRemains, facility.ProducingAt - now);
                int tmpPrice = Calculator.TimeToCashValue(clientRemains);
                // When the computed price is not positive, no cash is spent and no event quest
                // report is made.
                if (tmpPrice > 0) {
                    if (!CashHelper.GetHelper().SpendCash(Context, tmpPrice, CashHelper.CashSpendType.BASICOBJ_INST_REPAIR, "basicObj_repair")) {
                        return ResultType.NotEnoughCash;
                    }

                    // 이벤트퀘스트
                    userSchema.EventSpendCurrency(GameObject, "10200000", tmpPrice);
                }
            } else if (facility.ProducingAt > now + Define.NetworkToleranceSeconds) {
                // Without IsInstant, if ProducingAt lies more than the tolerance beyond now, the
                // repair is not finished yet.
                return ResultType.NotCompleted;
            }

            // 수리 시간이 지났거나 즉시 완료면 가동으로 뺀다
            facility.ProducingAt = now - 60L;
            facility.Activate();

            res.Result = Types.ResultType.OK;

            return res;
        }
    }
}
