/*
 * Plants a crop in an empty field plot. Execute checks that the plot exists and is idle, and that
 * the crop's item data lists materials. It spends those materials unless the crop is free, records
 * the crop in Producing with the current timestamp, and advances the item-produce mission.
 * ExecuteLocal does the same spending and planting without the checks or the mission update.
 */
#region Using Directives

using System;

using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

#endregion

namespace Melvator.GameAction.Field
{
    [ActionInfo(RequestType.Field_Produce, typeof(ResponseBase))]
    public class FieldProduceAction : ActionBase
    {
        #region Constructors

        public FieldProduceAction(
            BaseSessionContext context, 
            string objectId, 
            string dataId, 
            bool isFreeCrop)
            : base(context)
        {
            this.ObjectId = objectId;
            this.DataId = dataId;
            this.IsFreeCrop = isFreeCrop;
        }

        #endregion

        #region Properties

        public string ObjectId { get; set; }
        
        public string DataId { get; set; }

        /// <summary>
        /// When true, the material check and the spending are skipped, but the item must still list
        /// materials.
        /// </summary>
        public bool IsFreeCrop { get; set; }

        #endregion
        
        #region Methods

        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();

            UserSchema user = this.Context.User;
            FacilityModel target;
            if (!user.Facility.TryGetValue(this.ObjectId, out target)) {
                return ResultType.NotExistsModel;
            }
            // A null Producing list, or one that already holds a crop, is rejected, so a plot
            // grows one crop at a time.
            if (target.Producing == null || target.Producing.Count > 0) {
                return ResultType.Invalid;
            }
            ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(this.DataId, out itemData)) {
                return ResultType.NotExistsData;
            }
            // An item with no materials is treated as missing data and cannot be planted.
            if (itemData.Materials == null || itemData.Materials.Count <= 0) {
                return ResultType.NotExistsData;
            }
            if (!this.IsFreeCrop && !user.CheckMaterials(itemData.Materials)) {
                return ResultType.NotEnoughItem;
            }
            if (!this.IsFreeCrop) {
                user.SpendMaterials(itemData.Materials, null, null);
                user.EventSpendMaterials(this.GameObject, itemData.Materials);
            }
            // The start time set here is what FieldInstanceCompleteAction measures against
            // ProductionTime.
            target.Producing.Add(this.DataId);
            target.ProducingAt = Timer.GetTimestamp();

            // mission check
            user.CheckMission(MissionType.ItemProduce, this.DataId, 1);

            response.Result = ResultType.OK;
            return response;
        }

        /// <summary>
        /// Skips every check Execute makes, as well as the mission update; it sets ProducingAt and
        /// adds the crop in a different order from Execute, but the end state is the same.
        /// </summary>
        public override ResponseBase ExecuteLocal()
        {
            ResponseBase response = new ResponseBase();

            UserSchema user = this.Context.User;
            ItemData itemData = ConstData.Instance.Item[this.DataId];
            if (!this.IsFreeCrop) {
                user.SpendMaterials(itemData.Materials, null, null);
                user.EventSpendMaterials(this.GameObject, itemData.Materials);
            }
            FacilityModel target = user.Facility[this.ObjectId];
            target.ProducingAt = Timer.GetTimestamp();
            target.Producing.Add(this.DataId);

            response.Result = ResultType.OK;
            return response;
        }
        #endregion
    }
}
