/*
 * Picks one fruit from a fruit tree. Execute takes the first pending entry in the tree's Producing
 * list, checks storage room for one unit, and grants the item plus a share of its production
 * experience. It advances three missions and the daily gather counter. Once the last fruit is
 * picked, it raises the tree's level and restocks the tree, unless the tree has reached its top
 * level. It may also grant one expand material and log that change.
 */
#region Using Directives

using System;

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

namespace Melvator.GameAction.FruitTree
{
    [ActionInfo(RequestType.FruitTree_Gather, typeof(ResponseBase))]
    public class FruitTreeGatherAction : ActionBase
    {
        #region Constructors

        public FruitTreeGatherAction(
            BaseSessionContext context, 
            string objectId,
            string dataId)
            : base(context)
        {
            this.ObjectId = objectId;
            this.DataId = dataId;
        }

        #endregion

        #region Properties

        public string ObjectId { get; set; }

        public string DataId { get; set; }

        #endregion

        #region Methods

        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();

            // data
            UserSchema user = this.Context.User;
            FacilityModel target = user.Facility[this.ObjectId];
            FacilityData facilityData = ConstData.Instance.Facility[this.DataId];
            // An empty tree, or a level beyond the IntParams table, returns OK without changing
            // anything.
            if (target.Producing.Count <= 0 || 
                facilityData.IntParams.Count <= target.Level) {
                response.Result = ResultType.OK;
                return response;
            }
            string itemId = target.Producing[0];
            // IntParams[Level] is both the number of fruits stocked at this level and the divisor
            // that splits the item's experience across them.
            int time = facilityData.IntParams[target.Level];
            int top = target.GetFruitTreeMaxLevel();

            ItemData itemData = ConstData.Instance.Item[itemId];
            string capacityFullWarehouseId = string.Empty;
            if (!user.CheckEarnItem(itemId, 1, out capacityFullWarehouseId, true)) {
                response.CapacityFullWarehouseId = capacityFullWarehouseId;
                response.Result = ResultType.FullStorage;
                return response;
            }
            // The remainder goes to the last fruit so the shares add up to the whole;
            // ProductionExp 10 over 3 fruits gives 3, 3 and then 4.
            int exp = itemData.ProductionExp / time;
            if (target.Producing.Count == 1) {
                exp += (itemData.ProductionExp % time);
            }
            // earn item
            user.EarnItem(itemId, 1, false);
            user.EventEarnItem(this.GameObject, itemId, 1);

            // earn exp
            int earnedLevel = user.EarnExp(exp, this.Context, response, false);
            user.EventEarnExp(this.GameObject, exp, earnedLevel);

            target.Producing.RemoveAt(0);

            // mission count
            user.CheckMission(MissionType.ItemGather, itemId, 1);
            user.CheckMission(MissionType.FruitGather, itemId, 1);
            user.CheckMission(MissionType.ItemRequest, itemId, 1);

            // for counting gathering status
            user.GatherCountOnToday++;

            // change facility status
            if (target.Producing.Count == 0) {
                // The level rises after every full picking, but restocking happens only while the
                // new level is below the top; otherwise the tree stays empty until
                // FruitTreeReviveAction restocks it.
                target.Level++;
                if (top > target.Level) {
                    target.ProducingAt = Timer.GetTimestamp();
                    for (int i = facilityData.IntParams[target.Level]; i > 0; i--) {
                        target.Producing.Add(itemId);
                    }
                }
            }

            // expand material
            string expandMaterialId = ExpandMaterialHelper.GetExpandMaterialBasic(user, itemData.ProductionTime);
            // A non-null id grants one unit of that material, and the count before and after is
            // logged together with the running totals behind the award.
            if (expandMaterialId != null) {
                int previousValue = user.GetItemCount(expandMaterialId);
                user.EarnItem(expandMaterialId, 1, true);
                user.EventEarnItem(this.GameObject, expandMaterialId, 1, true, false, true);
                string message = string.Format("TT:{0} PT:{1} GC:{2} Today:{3}",
                    user.EarnExpandMaterialTotalTimeValue, itemData.ProductionTime, user.GatherCountOnToday, user.EarnExpandMaterialCountOnToday);
                Logger.Instance.WriteRdbChangeMaterialLog(this.Context, expandMaterialId, previousValue, 1, user.GetItemCount(expandMaterialId), message);
            }

            response.Result = ResultType.OK;
            return response;
        }
        #endregion
    }
}
