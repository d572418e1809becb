/*
 * Places or moves one existing facility on the layout. It validates that DataId is present, known
 * in ConstData, and matches the user's facility stored under ObjectId. Stored facilities being
 * placed again face the same deco and green-point limits as a purchase, and Melvator-type
 * facilities face a count limit. Non-Melvator types must also pass IsLandable; the model then
 * receives its new position and rotation and is marked as not stored.
 */
using System;
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Log;
using Melvator.Misc;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Facility {
    [ActionInfo(RequestType.Facility_Land, typeof(ResponseBase))]
    public class FacilityLandAction : ActionBase {
        public string ObjectId { get; set; }  // object id
        public string DataId { get; set; }  // FacilityData.Id
        public bool Rotate { get; set; }    // 회전 여부
        public int Col { get; set; }        // 레이아웃 상 좌표값
        public int Row { get; set; }
        /// <summary>
        /// Ids passed on to IsLandable together with ObjectId.
        /// </summary>
        public HashSet<string> ExceptObjectId { get; set; }

        public FacilityLandAction(BaseSessionContext context, string objectId, string dataId, bool rotate, int col, int row, HashSet<string> exceptObjectId)
            : base(context) {
            ObjectId = objectId;
            DataId = dataId;
            Rotate = rotate;
            Col = col;
            Row = row;
            ExceptObjectId = exceptObjectId;
        }

        public override ResponseBase Execute() {
            var res = new ResponseBase();

            UserSchema userSchema = Context.User;

            // DataId is checked for null first because it is used as a lookup key right after.
            if (DataId == null) {
                Logger.Instance.LogWarningFormat("FacilityLandAction", "DataId user: {0} obj: {1} data: {2} more: {3} {4} {5}", userSchema, ObjectId, DataId, Rotate, Col, Row);

                return ResultType.Invalid;
            }

            if (!ConstData.Instance.Facility.ContainsKey(DataId)) {
                Logger.Instance.LogErrorFormat("FacilityLandAction", "ConstData user: {0} obj: {1} data: {2} more: {3} {4} {5}", userSchema, ObjectId, DataId, Rotate, Col, Row);

                return ResultType.NotExistsData;
            }

            if (!userSchema.Facility.ContainsKey(ObjectId)) {
                Logger.Instance.LogErrorFormat("FacilityLandAction", "user.Facility user: {0} obj: {1} data: {2} more: {3} {4} {5}", userSchema, ObjectId, DataId, Rotate, Col, Row);

                // A missing object or a DataId mismatch is answered with NeedSync rather than
                // Invalid.
                return ResultType.NeedSync;
            }

            var data = ConstData.Instance.Facility[DataId];
            var get = userSchema.Facility[ObjectId];
            if (get.DataId != DataId) {
                Logger.Instance.LogErrorFormat("FacilityLandAction", "DataId mismatch user: {0} obj: {1} data: {2} more: {3} {4} {5}", userSchema, ObjectId, DataId, Rotate, Col, Row);

                return ResultType.NeedSync;
            }
            // Only a facility taken out of storage is re-checked for deco and green-point limits;
            // one already placed was counted when it was placed.
            if (get.IsStored) {
                // 데코는 요정의 능력에 따라 설치 조건을 제한한다.
                if (data.Type == FacilityType.Deco) {
                    ResultType deco = FacilityBuyAction.CheckDecoLandable(Context, data.DecoType);
                    if (deco != ResultType.OK)
                        return deco;
                }

                // 녹색지수가 loss일 경우, 요정의 능력에 따라 설치 조건을 제한한다.
                if (data.GreenPoint < 0) {
                    int totalPoint;
                    int usedPoint;
                    Context.User.GetDP(out totalPoint, out usedPoint);
                    if (totalPoint - usedPoint < Math.Abs(data.GreenPoint))
                        return ResultType.NotEnoughGreenPoint;
                }
            }

            // Melvator 갯수 제한 체크
            if (data.Type == FacilityType.Melvator) {
                int countOfMelvator = 0;
                FacilityData tempData;
                foreach (KeyValuePair<string, FacilityModel> it in userSchema.Facility) {
                    // The facility being placed is skipped, so moving a placed Melvator does not
                    // count against itself.
                    if (it.Key == ObjectId) continue;
                    FacilityModel checkFacility = it.Value;
                    if (!ConstData.Instance.Facility.TryGetValue(checkFacility.DataId, out tempData) ||
                        tempData.Type != FacilityType.Melvator ||
                        checkFacility.IsStored)
                        continue;
                    ++countOfMelvator;
                }
                int melvatorLimit = SettingData.GetSettingValueAsInteger("MelvatorMaxCount", 10);
                // For example, with the fallback limit 10, nine other placed Melvators allow this
                // one, and ten refuse it.
                if (countOfMelvator >= melvatorLimit) return ResultType.MelvatorMaxLimit;
            }
            
            // Melvator-type facilities skip the IsLandable footprint check entirely.
            if (data.Type != FacilityType.Melvator) { 
                int col;
                int row;

                // Rotation swaps the spans as in FacilityBuyAction.
                if (Rotate) {
                    col = data.RowSize;
                    row = data.ColSize;
                } else {
                    col = data.ColSize;
                    row = data.RowSize;
                }

                // ObjectId and ExceptObjectId are both passed, so the landability test can
                // disregard the facility itself and the listed objects.
                if (!userSchema.IsLandable(Col, Row, col, row, ObjectId, ExceptObjectId, data))
                    return ResultType.NotLandable;
            }

            // These state changes happen only after every check has passed.
            get.SetColRow(Col, Row, true);
            get.Rotate = Rotate;
            get.IsStored = false;

            // 데코이면
            if (data.Type == FacilityType.Deco) {
                // Only decorations feed the DecoMove mission.
                userSchema.CheckMission(MissionType.DecoMove, get.DataId);
            }

            res.Result = Types.ResultType.OK;

            return res;
        }
    }
}
