/*
 * Adds a new item to a factory's production queue after checking slot capacity, that the recipe
 * belongs to this factory, the unlock levels and the user's materials. The slot limit is SlotCount
 * plus any IncreaseSlot upgrade effect; when every slot is busy, a disposable slot is used up
 * instead. GetProducingAt picks the new job's start time. The item id and that time are added to
 * the parallel Producing and ProducingFactoryAt lists.
 */
using System;
using System.Linq;

using Melvator.Attribute;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Model;
using Melvator.Util;
using Melvator.Types;
using Melvator.Context;

namespace Melvator.GameAction.Factory
{
    [ActionInfo(RequestType.Factory_Produce, typeof(ResponseBase))]
    public class FactoryProduceAction : ActionBase
    {
        public FactoryProduceAction(BaseSessionContext context, string objectId, string dataId)
            : base(context)
        {
            ObjectId = objectId;
            DataId = dataId;
        }

        public string ObjectId { get; set; }
        public string DataId { get; set; }

        public override ResponseBase Execute()
        {
            UserSchema user = this.Context.User;
            if (ObjectId == null || user.Facility.ContainsKey(ObjectId) == false)
            {
                return ResultType.NotExistsModel;
            }

            var factory = user.Facility[ObjectId];
            long now = Timer.GetTimestamp();

            // The out value of GetCompletedCount is passed to GetProducingAt, where 0 means the
            // new job starts now.
            int limited;
            int completedCount = factory.GetCompletedCount(user, out limited);
            int producing = factory.Producing.Count - completedCount;
            int maxSlot = factory.SlotCount;
            if (factory.UpgradeInfo != null)
            {
                maxSlot += factory.UpgradeInfo.GetUpgradeEffect(FacilityUpgradeType.IncreaseSlot);
            }

            // A full set of permanent slots is allowed only while a disposable slot remains. That
            // slot is used up later, after the material check, so a failed request keeps it. For
            // example, 2 slots with 2 jobs running and 1 disposable slot passes and ends with 0
            // disposable slots.
            if (producing >= maxSlot)
            {
                if (factory.DisposableSlotCount <= 0)
                {
                    return ResultType.NotEnoughSlotCapacity;
                }
            }

            ItemData dataItem;
            if (ConstData.Instance.Item.TryGetValue(DataId, out dataItem) == false)
            {
                return ResultType.NotExistsData;
            }

            if (dataItem.FacilityId != factory.DataId)
            {
                return ResultType.Invalid;
            }

            // Both the user's level and the factory's own Level must meet the recipe's
            // requirements.
            if (dataItem.UnlockLevel > (int)user.Info.Level || dataItem.FacilityLevel > factory.Level)
            {
                return ResultType.Invalid;
            }

            if (user.CheckMaterials(dataItem.Materials) == false)
            {
                return ResultType.NotEnoughItem;
            }

            if (producing >= maxSlot)
            {
                factory.DisposableSlotCount--;
            }

            user.SpendMaterials(dataItem.Materials, this.Context, "factory_produce");
            this.Context.User.EventSpendMaterials(GameObject, dataItem.Materials);

            // Both lists grow by one here, so index i in each still refers to the same job.
            factory.ProducingFactoryAt.Add(GetProducingAt(limited, now, factory));
            factory.Producing.Add(DataId);

            user.CheckMission(Types.MissionType.ItemProduce, DataId, 1);

            return Types.ResultType.OK;
        }

        public override ResponseBase ExecuteLocal()
        {
            return Execute();
        }

        /// <summary>
        /// Chooses a new job's start time: now when the remains value is 0, otherwise the start
        /// time of the last queued job.
        /// </summary>
        long GetProducingAt(int remains, long now, FacilityModel factory)
        {
            if (remains == 0)
            {
                return now;
            }

            // factory.ProducingFactoryAt 이 argument out of range 에러가 난 경우
            if (factory.ProducingFactoryAt == null)
            {
                Melvator.Log.Logger.Instance.LogWarningFormat("GetProducingAt", "factory.ProducingFactoryAt null");
                return now;
            }

            // A length mismatch between the two parallel lists is only logged and does not stop
            // the lookup below.
            if (factory.Producing.Count != factory.ProducingFactoryAt.Count)
            {
                Melvator.Log.Logger.Instance.LogWarningFormat("GetProducingAt", "factory.ProducingFactoryAt Count {0} {1}", factory.Producing.Count, factory.ProducingFactoryAt.Count);
            }

            // Reusing the last start time makes a job added behind running work share that
            // timestamp. FactoryGatherAction later shifts jobs that share the head's start time by
            // one production time. An empty list or a stored 0 makes LastOrDefault return 0, and
            // the method falls back to now.
            long recent = factory.ProducingFactoryAt.LastOrDefault();
            if (recent != 0)
            {
                return recent;
            }

            return now;
        }
    }
}
