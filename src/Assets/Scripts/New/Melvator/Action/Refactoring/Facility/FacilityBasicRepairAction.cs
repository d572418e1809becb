/*
 * Starts the repair of a user's facility. It checks that the facility exists and matches DataId,
 * reads its FacilityData, pays the cost, then sets Level to 0 and ProducingAt to now plus
 * BuildTime, and ends with a RepairFacility mission check. The laboratory pays with two items
 * named in StrParams[0] and counted in IntParams[2] and IntParams[3]; every other facility pays
 * IntParams[0] in a single currency. Every cost is checked before anything is spent, so a failed
 * check returns with the user unchanged.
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
    [ActionInfo(RequestType.Facility_BasicRepair, typeof(ResponseBase))]
    public class FacilityBasicRepairAction : ActionBase {
        /// <summary>
        /// 시설 유니크 아이디
        /// </summary>
        public string ObjectId { get; set; }
        /// <summary>
        /// 시설 데이터 아이디
        /// </summary>
        public string DataId { get; set; }

        public FacilityBasicRepairAction(BaseSessionContext context, string objectId, string dataId) : base(context) {
            ObjectId = objectId;
            DataId = dataId;
        }

        public override ResponseBase Execute() {
            var res = new ResponseBase();

            var userSchema = Context.User;

            // 해당 시설이 있는지 확인
            if (!userSchema.Facility.ContainsKey(ObjectId))
                return ResultType.NotExistsModel;

            var facility = userSchema.Facility[ObjectId];
            // An ObjectId that exists but holds a different DataId gets the same answer as a
            // missing facility.
            if (facility.DataId != DataId)
                return ResultType.NotExistsModel;

            // 해당 시설의 데이터가 있는지 확인
            FacilityData data;
            // Both later branches index IntParams, so missing data must stop the action here.
            if (!ConstData.Instance.Facility.TryGetValue(DataId, out data))
                return ResultType.NotExistsData;

            // 참조 값들이 유효한지 확인
            if (data.IntParams == null || data.IntParams.Count <= 0)
                return ResultType.Invalid;

            // 연구소면 상이한 방식으로 비용 지불
            if (DataId == Define.LaboratoryId) {
                // 데이터 잘못된 경우
                if (data.IntParams.Count < 4 || data.StrParams == null || data.StrParams.Count <= 0 || string.IsNullOrEmpty(data.StrParams[0]))
                    return ResultType.Invalid;
                // 재료 목록 확인
                var items = data.StrParams[0].Trim().Split(',');
                // The laboratory needs exactly two material ids. For example, StrParams[0] of "a,
                // b" splits into two entries that Trim cleans up, while one or three entries are
                // rejected; the earlier Count < 4 check guarantees that IntParams[2] and
                // IntParams[3] exist.
                if (items.Length != 2)
                    return ResultType.Invalid;

                // 목록에 대해 아이템 검증
                for (var listIndex = 0; listIndex < items.Length; listIndex++) {
                    string itemId = items[listIndex].Trim();
                    // Entry 0 pairs with IntParams[2] and entry 1 with IntParams[3].
                    int itemCount = data.IntParams[listIndex + 2]; // index 2 ~ 3 번에 대하여 아이템이 기록되어 있음.

                    // 개수가 충분하지 않음
                    if (!userSchema.CheckSpendItem(itemId, itemCount)) {
                        // This first pass only checks. Nothing is spent yet, so a shortage of the
                        // second item cannot leave the first one already taken.
                        return ResultType.NotEnoughItem;
                    }
                }
                // 아이템 소모
                for (var listIndex = 0; listIndex < items.Length; listIndex++) {
                    // The second pass rebuilds the same id and count pairs, then spends each one
                    // and reports it to the event quest.
                    string itemId = items[listIndex].Trim();
                    int itemCount = data.IntParams[listIndex + 2]; // index 2 ~ 3 번에 대하여 아이템이 기록되어 있음.

                    // 아이템 소모
                    userSchema.SpendItem(itemId, itemCount);

                    // 이벤트퀘스트
                    userSchema.EventSpendItem(GameObject, itemId, itemCount);
                }
            } else { // 일반적인 방식
                // IntParams[0] is the repair price, and the Count > 0 check above guarantees it
                // exists.
                int price = data.IntParams[0];

                // 게임머니가 충분한지 검사
                if (!userSchema.CheckCurrency("10100000", price)) {
                    return ResultType.NotEnoughGameMoney;
                }

                // 게임머니 소모
                userSchema.SpendCurrency("10100000", price, string.Format("basicObj_repair_{0}", DataId));

                // 이벤트퀘스트
                userSchema.EventSpendCurrency(GameObject, "10100000", price);
            }

            // 시설 수리
            long time = Timer.GetTimestamp();
            // Level 0 marks the repair as pending; FacilityBasicRepairCompleteAction refuses any
            // facility at Level 1 or higher and compares ProducingAt with the clock.
            facility.Level = 0;
            // For example, BuildTime 300 at timestamp 1000 gives ProducingAt 1300.
            facility.ProducingAt = time + data.BuildTime;

            // The mission check runs only after payment and the state change have both succeeded.
            userSchema.CheckMission(MissionType.RepairFacility, DataId);

            res.Result = Types.ResultType.OK;

            return res;
        }
    }
}
