/*
 * Places a batch of existing facilities in two passes. The first pass validates every
 * FacilityLandInfo and returns at the first failure before anything moves. Each entry must have a
 * DataId that is known and matches the user's model. An entry taken out of storage also faces the
 * deco, green-point and Melvator limits, and every entry must pass IsLandable. The second pass
 * then writes position, rotation and IsStored = false to each model and runs the DecoMove mission
 * for decorations.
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
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Facility {
    [ActionInfo(RequestType.Facility_LandAll, typeof(ResponseBase))]
    public class FacilityLandAllAction : ActionBase {
        /// <summary>
        /// Each entry names an object, its DataId, its rotation and its target cell.
        /// </summary>
        public List<FacilityLandInfo> Info { get; set; }
        /// <summary>
        /// Ids given to every IsLandable call of the batch.
        /// </summary>
        public HashSet<string> ExceptObjectId { get; set; }

        public FacilityLandAllAction(BaseSessionContext context, List<FacilityLandInfo> info, HashSet<string> exceptObjectId)
            : base(context) {
            Info = info;
            ExceptObjectId = exceptObjectId;
        }

        public override ResponseBase Execute() {
            var res = new ResponseBase();

            UserSchema userSchema = Context.User;

            // Validation pass: nothing is changed in this loop.
            for (int infoIndex = 0; infoIndex < Info.Count; ++infoIndex) {
                string dataId = Info[infoIndex].DataId;

                FacilityData data = null;

                if (dataId == null) {
                    Logger.Instance.LogWarningFormat("FacilityLandAction", "DataId user: {0} obj: {1} data: {2} more: {3} {4} {5}", userSchema, Info[infoIndex].ObjectId, dataId, Info[infoIndex].Rotate, Info[infoIndex].Col, Info[infoIndex].Row);

                    // A null DataId stops the whole batch with Invalid, as it does in the
                    // single-facility action.
                    return ResultType.Invalid;
                }

                if (!ConstData.Instance.Facility.TryGetValue(dataId, out data)) {
                    Logger.Instance.LogErrorFormat("FacilityLandAction", "ConstData user: {0} obj: {1} data: {2} more: {3} {4} {5}", userSchema, Info[infoIndex].ObjectId, dataId, Info[infoIndex].Rotate, Info[infoIndex].Col, Info[infoIndex].Row);

                    return ResultType.NotExistsData;
                }

                if (!userSchema.Facility.ContainsKey(Info[infoIndex].ObjectId)) {
                    Logger.Instance.LogErrorFormat("FacilityLandAction", "ObjectId user: {0} obj: {1} data: {2} more: {3} {4} {5}", userSchema, Info[infoIndex].ObjectId, dataId, Info[infoIndex].Rotate, Info[infoIndex].Col, Info[infoIndex].Row);

                    return ResultType.NotExistsModel;
                }

                // A DataId that differs from the user's model is answered with Invalid here, where
                // FacilityLandAction answers NeedSync.
                if (userSchema.Facility[Info[infoIndex].ObjectId].DataId != dataId)
                    return ResultType.Invalid;

                // 보관함에서 꺼내는 시설은 한 개씩 설치할 때(FacilityLandAction)와 같은 제한을 받는다.
                if (userSchema.Facility[Info[infoIndex].ObjectId].IsStored) {
                    if (data.Type == FacilityType.Deco) {
                        ResultType deco = FacilityBuyAction.CheckDecoLandable(Context, data.DecoType);
                        if (deco != ResultType.OK)
                            return deco;
                    }

                    if (data.GreenPoint < 0) {
                        int totalPoint;
                        int usedPoint;
                        userSchema.GetDP(out totalPoint, out usedPoint);
                        if (totalPoint - usedPoint < Math.Abs(data.GreenPoint))
                            return ResultType.NotEnoughGreenPoint;
                    }

                    // Every placed Melvator is counted; the entry itself is stored, so it is not
                    // among them. For example, with the fallback limit 10, ten placed Melvators
                    // refuse another.
                    if (data.Type == FacilityType.Melvator) {
                        int countOfMelvator = 0;
                        FacilityData tempData;
                        foreach (KeyValuePair<string, FacilityModel> it in userSchema.Facility) {
                            if (it.Value.IsStored || !ConstData.Instance.Facility.TryGetValue(it.Value.DataId, out tempData) || tempData.Type != FacilityType.Melvator)
                                continue;
                            ++countOfMelvator;
                        }
                        if (countOfMelvator >= SettingData.GetSettingValueAsInteger("MelvatorMaxCount", 10))
                            return ResultType.MelvatorMaxLimit;
                    }
                }

                var data2 = ConstData.Instance.Facility[dataId];
                int col = data2.ColSize;
                int row = data2.RowSize;
                // Rotation swaps the spans, as in FacilityLandAction.
                if (Info[infoIndex].Rotate) {
                    col = data2.RowSize;
                    row = data2.ColSize;
                }

                // Unlike FacilityLandAction, a Melvator-type entry is also tested with IsLandable
                // here.
                if (!userSchema.IsLandable(Info[infoIndex].Col, Info[infoIndex].Row, col, row, Info[infoIndex].ObjectId, ExceptObjectId, data))
                    return ResultType.NotLandable;
            }

            // Apply pass: every entry reached this point only because all entries passed
            // validation.
            for (int infoIndex = 0; infoIndex < Info.Count; ++infoIndex) {
                FacilityModel get = userSchema.Facility[Info[infoIndex].ObjectId];
                // The third argument is false here, while FacilityLandAction and FacilityBuyAction
                // pass true.
                get.SetColRow(Info[infoIndex].Col, Info[infoIndex].Row, false);
                get.Rotate = Info[infoIndex].Rotate;
                get.IsStored = false;

                // The lookup by DataId is known to succeed because the first pass verified it.
                FacilityData data = ConstData.Instance.Facility[Info[infoIndex].DataId];

                // 데코이면
                if (data.Type == FacilityType.Deco) {
                    userSchema.CheckMission(MissionType.DecoMove, get.DataId);
                }
            }

            res.Result = Types.ResultType.OK;

            return res;

        }
    }
}
