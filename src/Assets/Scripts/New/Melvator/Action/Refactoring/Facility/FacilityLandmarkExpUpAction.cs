using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Misc;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Facility {
    /// <summary>
    /// Server-only landmark combine. The count of material object ids drives the exp, and the
    /// client's EarnedExp is sent for the server to compare.
    /// </summary>
    [ActionInfo(RequestType.Facility_LandmarkExpUp, typeof(ResponseLandmarkExpUp))]
    public class FacilityLandmarkExpUpAction : ActionBase {
        /// <summary>
        /// 조합을 시도한 랜드마크 아이템의 데이터 ID
        /// </summary>
        public string LandmarkId { get; set; }
        /// <summary>
        /// 재료 랜드마크의 ObjectId 값 목록, ObjectId의 수가 경험치 양에 영향을 끼침.
        /// </summary>
        public List<string> ObjectIds { get; set; }
        /// <summary>
        ///  클라에서 보고한 획득 경험치(정합성 체크)
        /// </summary>
        public int EarnedExp { get; set; }

        public FacilityLandmarkExpUpAction(BaseSessionContext context, string landmarkId, List<string> objectIds, int earnedExp) : base(context) {
            LandmarkId = landmarkId;
            ObjectIds = objectIds;
            EarnedExp = earnedExp;
        }
        
        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute() {
            // Returns only the RunOnServer result. No landmark is consumed locally.
            return ResultType.RunOnServer;
        }
    }
}
