/*
 * Collects the item at the head of a factory's production queue once its production time has
 * passed, adding the item to the user's stock and granting experience. Producing and
 * ProducingFactoryAt are parallel lists: entry i holds a job's item id and its start timestamp, so
 * both are removed together at index 0. Storage space is checked before any state changes. When
 * the warehouse is full, the response carries that warehouse's id and nothing is taken. After the
 * item is given, the item log, mission counters and food total are updated.
 */
using System;

using Melvator.Attribute;
using Melvator.Network;
using Melvator.Types;
using Melvator.Data;
using Melvator.Util;
using Melvator.Context;

namespace Melvator.GameAction.Factory
{
    [ActionInfo(RequestType.Factory_Gather, typeof(Melvator.Response.ResponseObjectId))]
    public class FactoryGatherAction : ActionBase
    {
        public FactoryGatherAction(BaseSessionContext context, string objectId)
            : base(context)
        {
            ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override Melvator.Response.ResponseBase Execute()
        {
            if (this.Context.User.Facility.ContainsKey(ObjectId) == false)
            {
                return ResultType.NotExistsModel;
            }

            Melvator.Response.ResponseObjectId response = new Melvator.Response.ResponseObjectId();

            Melvator.Model.FacilityModel factory = this.Context.User.Facility[ObjectId];
            // Both lists must be non-empty because the head entry of each is read below.
            if (factory.Producing.Count == 0 || factory.ProducingFactoryAt.Count == 0)
            {
                return ResultType.Invalid;
            }

            long now = Timer.GetTimestamp();
            // Elapsed time is measured from the head job's start, in the units of
            // Timer.GetTimestamp. It must reach CalcProductionTime or the gather is Invalid.
            int elapsed = (int)(now - factory.ProducingFactoryAt[0]);

            string dataId = factory.Producing[0];
            Melvator.Data.ItemData dataItem = ConstData.Instance.Item[dataId];

            int productionTime = factory.CalcProductionTime(this.Context.User, dataId);
            if (elapsed < productionTime)
            {
                return ResultType.Invalid;
            }
            string fullWarehouseId;
            // LivestockFeed items come three at a time, and all others one at a time.
            int givenItemCount = (dataItem.Type == ItemType.LivestockFeed) ? 3 : 1;
            if (this.Context.User.CheckEarnItem(dataId, givenItemCount, out fullWarehouseId, true) == false)
            {
                response.CapacityFullWarehouseId = fullWarehouseId;
                response.Result = ResultType.FullStorage;
                return response;
            }

            // Queued jobs that share the head's start time are pushed back by one production time,
            // so they start counting when the head finishes. For example, starts [100, 100, 100]
            // with a time of 60 become [100, 160, 160] before the head is removed.
            for (int i = 1; i < factory.ProducingFactoryAt.Count; i++)
            {
                if (factory.ProducingFactoryAt[i] == factory.ProducingFactoryAt[0])
                {
                    factory.ProducingFactoryAt[i] = factory.ProducingFactoryAt[i] + productionTime;
                }
            }

            factory.Producing.RemoveAt(0);
            factory.ProducingFactoryAt.RemoveAt(0);

            var exp = dataItem.ProductionExp;
            exp = exp + Calculator.GetBonusExp(exp, factory.UpgradeInfo);
            int earnLevel = this.Context.User.EarnExp(exp, this.Context, response, false);
            this.Context.User.EventEarnExp(GameObject, exp, earnLevel);

            // The count is read before EarnItem and again afterwards, so the log records the old
            // count, the amount added and the new count.
            int oldCount = this.Context.User.GetItemCount(dataId);
            this.Context.User.EarnItem(dataId, givenItemCount, false);

            this.Context.User.EventEarnItem(GameObject, dataId, givenItemCount);

            string remark = string.Format("Factory:{0} elapsed:{1}", factory.DataId, elapsed);
            Melvator.Log.Logger.Instance.WriteRdbChangeItemLog(Context, dataId, oldCount, givenItemCount, this.Context.User.GetItemCount(dataId), remark);

            // Missions advance by 1 per gather, not by givenItemCount, so a three-item feed batch
            // counts once.
            this.Context.User.CheckMission(Types.MissionType.ItemGather, dataId, 1);
            this.Context.User.CheckMission(Types.MissionType.ItemRequest, dataId, 1);

            if (dataItem.Type == ItemType.Food)
            {
                this.Context.User.Status.TotalFoods++;
                this.Context.User.CheckMission(Types.MissionType.FoodGather, dataId, 1);
            }

            response.Result = ResultType.OK;
            return response;
        }
    }
}
