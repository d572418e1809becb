/*
 * Turns a user's finished facility into its active state and grants the experience tied to that
 * facility. The facility is looked up by ObjectId in Context.User.Facility, and only when
 * GetBuildState reports Complete do Activate, EarnExp and the EventEarnExp report run.
 * ExecuteLocal runs the same logic.
 */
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
    [ActionInfo(RequestType.Facility_Activate, typeof(ResponseBase))]
    public class FacilityActivateAction : ActionBase {
        /// <summary>
        /// 시설 유니크 아이디
        /// </summary>
        public string ObjectId { get; set; }

        public FacilityActivateAction(BaseSessionContext context, string objectId) : base(context) {
            ObjectId = objectId;
        }

        public override ResponseBase Execute() {
            var res = new ResponseBase();

            var userSchema = Context.User;

            FacilityModel facility = userSchema.Facility[ObjectId];
            if (facility.GetBuildState() == FacilityState.Complete) {
                facility.Activate();

                //경험치 획득
                int expValue = userSchema.GetFacilityExp(facility.DataId);
                // EarnExp is given the response object, and its return value, not expValue, is
                // what EventEarnExp receives as the earned amount.
                int earnedExp = userSchema.EarnExp(expValue, Context, res);

                userSchema.EventEarnExp(GameObject, expValue, earnedExp);
            }

            // OK is set even when the facility was not complete, so the result alone does not show
            // whether activation happened.
            res.Result = Types.ResultType.OK;
            return res;
        }

        public override ResponseBase ExecuteLocal() {
            return Execute();
        }
    }
}
