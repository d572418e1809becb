/*
 * Finishes one unfinished job in a factory's queue at once for cash, handing out its item,
 * experience and mission progress without waiting. GetCompletedCount gives the number of finished
 * jobs at the front of the queue and, through its out value, the remaining time used to price the
 * rush. The job at that index is the one completed. Storage space is checked before cash is spent,
 * and cash is charged before any item is given. Jobs queued behind the completed one have their
 * start times reset to now, and then the job is removed from both parallel lists.
 */
using System;

using Melvator.Attribute;
using Melvator.Data;
using Melvator.Log;
using Melvator.Network;
using Melvator.Types;
using Melvator.Util;
using Melvator.Context;

namespace Melvator.GameAction.Factory
{
    [ActionInfo(RequestType.Factory_InstantComplete, typeof(Melvator.Response.ResponseBase))]
    public class FactoryInstanceCompleteAction : ActionBase
    {
        public FactoryInstanceCompleteAction(BaseSessionContext context, string objectId, int clientRemains)
            : base(context)
        {
            ObjectId = objectId;
            ClientRemains = clientRemains;
        }

        public string ObjectId { get; set; }
        public int ClientRemains { get; set; }

        public override Melvator.Response.ResponseBase Execute()
        {
            Melvator.Response.ResponseBase response = new Melvator.Response.ResponseBase();
            var user = this.Context.User;

            if (user.Facility.ContainsKey(ObjectId) == false)
            {
                return ResultType.Invalid;
            }

            var factory = user.Facility[ObjectId];

            Melvator.Data.FacilityData facilityData;
            if (ConstData.Instance.Facility.TryGetValue(factory.DataId, out facilityData) == false)
            {
                return ResultType.NotExistsData;
            }

            if (factory.Producing.Count == 0)
            {
                return ResultType.Invalid;
            }

            int disposable;
            int completedCount = factory.GetCompletedCount(user, out disposable);
            // If every queued job is already finished, there is nothing to rush, so the request is
            // Invalid.
            if (completedCount >= factory.Producing.Count)
            {
                return ResultType.Invalid;
            }
            string productionDataId = factory.Producing[completedCount];
            ItemData dataItem = ConstData.Instance.Item[productionDataId];

            string fullWarehouseId;
            int givenItemCount = (dataItem.Type == ItemType.LivestockFeed) ? 3 : 1;
            if (user.CheckEarnItem(productionDataId, givenItemCount, out fullWarehouseId, true) == false)
            {
                response.CapacityFullWarehouseId = fullWarehouseId;
                response.Result = ResultType.FullStorage;
                return response;
            }

            bool isSecond = (facilityData.Track == FactoryTrackType.Second);
            float cashPricePerMinute = SettingData.GetSettingValueAsFloat("ProduceInstanceCompletePriceFactor", 2.0f);
            // The cash cost comes from the remaining time, the factory's track and a per-minute
            // factor (2.0 when the setting is missing). A cost of zero or less completes the job
            // without spending.
            int cash = Calculator.TimeToCashValue(disposable, isSecond, cashPricePerMinute);
            if (cash > 0)
            {
                if (CashHelper.GetHelper().SpendCash(Context, cash, CashHelper.CashSpendType.FACTORY_INST_COMP, productionDataId) == false)
                {
                    return ResultType.NotEnoughCash;
                }

                this.Context.User.EventSpendCurrency(GameObject, "10200000", cash);
            }

            int oldCount = user.GetItemCount(productionDataId);
            user.EarnItem(productionDataId, givenItemCount, false);

            this.Context.User.EventEarnItem(GameObject, productionDataId, givenItemCount);

            long now = Timer.GetTimestamp();
            // This elapsed value is measured from the head of the queue, not from the completed
            // job, and it is used only in the log remark.
            int elapsed = (int)(now - factory.ProducingFactoryAt[0]);

            string remark = string.Format("Factory:{0} elapsed:{1} cash:{2}", factory.DataId, elapsed, cash);
            Melvator.Log.Logger.Instance.WriteRdbChangeItemLog(Context, productionDataId, oldCount, givenItemCount, user.GetItemCount(productionDataId), remark);

            var exp = dataItem.ProductionExp;
            exp = exp + Calculator.GetBonusExp(exp, factory.UpgradeInfo);
            int earnLevel = user.EarnExp(exp, this.Context, response, false);
            this.Context.User.EventEarnExp(GameObject, exp, earnLevel);

            user.CheckMission(MissionType.ItemGather, productionDataId, 1);
            user.CheckMission(MissionType.ItemRequest, productionDataId, 1);

            if (dataItem.Type == ItemType.Food)
            {
                user.Status.TotalFoods++;
                user.CheckMission(Types.MissionType.FoodGather, productionDataId, 1);
            }

            // Jobs behind the completed one restart their timers at now. For example, with
            // completedCount 1 in a four-job queue, entries 2 and 3 are reset, while the finished
            // entry 0 keeps its time.
            for (int i = completedCount + 1; i < factory.ProducingFactoryAt.Count; i++)
            {
                factory.ProducingFactoryAt[i] = now;
            }

            // Removal comes last because the loop above uses completedCount as an index into the
            // full lists. Both parallel lists lose the same entry.
            factory.Producing.RemoveAt(completedCount);
            factory.ProducingFactoryAt.RemoveAt(completedCount);

            response.Result = ResultType.OK;
            return response;
        }
    }
}
