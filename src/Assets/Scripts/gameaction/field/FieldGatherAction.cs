/*
 * Harvests a field plot for the session's user. Execute checks that the plot exists, that it holds
 * a crop and that the crop's item data is known. It then checks there is storage room for two
 * units, grants those two units and the item's production experience, and empties the plot. After
 * that it updates the daily and lifetime gather counters, advances three mission types, and may
 * grant one expand material, logging the change in count. ExecuteLocal applies the same harvest
 * and counters but skips the checks, the missions and the expand material.
 */
#region Using Directives


using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Log;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

#endregion

namespace Melvator.GameAction.Field
{
    /// <summary>
    /// Binds this action to the Field_Gather request, with ResponseExpandMaterial as the response
    /// type that Execute fills.
    /// </summary>
    [ActionInfo(RequestType.Field_Gather, typeof(ResponseExpandMaterial))]
    public class FieldGatherAction : ActionBase
    {
        #region Constructors

        public FieldGatherAction(BaseSessionContext context, string objectId)
            : base(context)
        {
            this.ObjectId = objectId;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Key into the user's Facility map that names the plot to harvest.
        /// </summary>
        public string ObjectId { get; set; }

        #endregion

        #region Methods

        public override ResponseBase Execute()
        {
            ResponseExpandMaterial response = new ResponseExpandMaterial();

            UserSchema user = this.Context.User;
            FacilityModel target;
            if (!user.Facility.TryGetValue(this.ObjectId, out target)) {
                return ResultType.NotExistsModel;
            }
            // A plot counts as growing only while Producing has an entry, and only its first entry
            // is harvested.
            if (target.Producing == null || target.Producing.Count <= 0) {
                return ResultType.Invalid;
            }
            string producingType = target.Producing[0];
            ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(producingType, out itemData)) {
                return ResultType.NotExistsData;
            }
            string capacityFullWarehouseId = string.Empty;
            // Storage is checked before anything is granted, so a full warehouse leaves the user
            // and the plot unchanged and reports which warehouse blocked the harvest.
            if (!user.CheckEarnItem(producingType, 2, out capacityFullWarehouseId, true)) {
                response.CapacityFullWarehouseId = capacityFullWarehouseId;
                response.Result = ResultType.FullStorage;
                return response;
            }
            user.EarnItem(producingType, 2, false);
            // Experience is granted once per harvest, not once per unit; a level gain is raised as
            // an event with zero experience and the number of levels gained.
            int earnedLevel = user.EarnExp(itemData.ProductionExp, this.Context, response, false);
            if (earnedLevel > 0) {
                user.EventEarnExp(this.GameObject, 0, earnedLevel);
            }
            // Clearing Producing and zeroing ProducingAt puts the plot back in the idle state that
            // FieldProduceAction requires.
            target.Producing.Clear();
            target.ProducingAt = 0L;

            // for counting gathering status
            user.GatherCountOnToday++;
            user.Status.TotalCrops += 2;

            // for mission
            user.CheckMission(MissionType.ItemGather, producingType, 1);
            // The field-gather and item-request missions advance by the 2 units earned, while the
            // item-gather mission just above advances by 1.
            user.CheckMission(MissionType.FieldGather, producingType, 2);
            user.CheckMission(MissionType.ItemRequest, producingType, 2);

            // expand material
            string expandMaterialId = ExpandMaterialHelper.GetExpandMaterialBasic(user, itemData.ProductionTime);
            // GetExpandMaterialBasic chooses from the user and the crop's ProductionTime; the id
            // is copied to the response even when it is null or empty, which means nothing was
            // awarded.
            response.ExpandMaterialId = expandMaterialId;
            if (!string.IsNullOrEmpty(expandMaterialId)) {
                // The count before and after earning is logged, together with the running totals
                // that fed the award.
                int previousValue = user.GetItemCount(expandMaterialId);
                user.EarnItem(expandMaterialId, 1, true);
                string message = string.Format("TT:{0} PT:{1} GC:{2} Today:{3}", 
                    user.EarnExpandMaterialTotalTimeValue, itemData.ProductionTime, user.GatherCountOnToday, user.EarnExpandMaterialCountOnToday);
                Logger.Instance.WriteRdbChangeMaterialLog(this.Context, expandMaterialId, previousValue, 1, user.GetItemCount(expandMaterialId), message);
            }

            response.Result = ResultType.OK;
            return response;
        }

        /// <summary>
        /// Repeats Execute's harvest using direct indexing, with no existence, storage or data
        /// checks, so it relies on the plot being known and growing.
        /// </summary>
        public override ResponseBase ExecuteLocal()
        {
            ResponseExpandMaterial response = new ResponseExpandMaterial();

            UserSchema user = this.Context.User;
            FacilityModel target = user.Facility[this.ObjectId];
            string method = target.Producing[0];
            ItemData itemData = ConstData.Instance.Item[method];
            user.EarnItem(method, 2, false);
            int earnedLevel = user.EarnExp(itemData.ProductionExp, this.Context, response, false);
            if (earnedLevel > 0) {
                user.EventEarnExp(this.GameObject, 0, earnedLevel);
            }
            target.Producing.Clear();
            target.ProducingAt = 0L;

            // for counting gathering status
            user.GatherCountOnToday++;
            user.Status.TotalCrops += 2;

            response.Result = ResultType.OK;
            return response;
        }
        #endregion
    }
}
