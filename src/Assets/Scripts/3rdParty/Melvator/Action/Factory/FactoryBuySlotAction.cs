/*
 * Buys one permanent production slot for a factory. The cash price comes from a comma-separated
 * setting list, indexed by how many slots the factory already has beyond the default count. After
 * payment, if more jobs are running than there were permanent slots, a disposable slot credit is
 * handed back before SlotCount goes up. The factory model is returned in the response.
 */
using Melvator.Attribute;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Util;
using Melvator.Context;

namespace Melvator.GameAction.Factory
{
    [ActionInfo(RequestType.Factory_BuySlot, typeof(ResponseFacility))]
    public class FactoryBuySlotAction : ActionBase
    {
        public FactoryBuySlotAction(BaseSessionContext context, string objectId)
            : base(context)
        {
            ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            ResponseFacility response = new ResponseFacility();

            Melvator.Schema.UserSchema user = Context.User;
            if (user.Facility.ContainsKey(ObjectId) == false)
            {
                return ResultType.NotExistsModel;
            }

            Melvator.Model.FacilityModel factory = user.Facility[ObjectId];
            // 최대 Slot 수
            if (factory.SlotCount >= Define.FactoryMaxSlotCount)
            {
                return ResultType.NotEnoughSlotCapacity;
            }

            // The default slot count (2 when the setting is missing) is subtracted from SlotCount
            // to find the index into the price list.
            int settingSlotCount = Data.SettingData.GetSettingValueAsInteger("FacilitySlotDefaultCount", 2);

            // Cash 가격
            string priceList = Data.SettingData.GetSettingValue("FacilitySlotCashPriceList", null);
            if (priceList == null)
            {
                return ResultType.Invalid;
            }

            // Spaces are removed before splitting. With a default of 2 and a list of "10, 20, 30",
            // a factory at 2 slots pays 10 and one at 3 slots pays 20.
            string[] splitted = priceList.Replace(" ", string.Empty).Split(',');
            int need = int.Parse(splitted[factory.SlotCount - settingSlotCount]);
            // A price of zero or less gives the slot for free, with no cash spent and no spend
            // event.
            if (need > 0)
            {
                if (CashHelper.GetHelper().SpendCash(Context, need, CashHelper.CashSpendType.FACTORY_SLOT_BUY, factory.DataId) == false)
                {
                    return ResultType.NotEnoughCash;
                }

                this.Context.User.EventSpendCurrency(GameObject, "10200000", need);
            }

            // Disposable 복구
            int disposable;
            // Only the count of unfinished jobs is used here; the out value is ignored.
            int completedCount = factory.GetCompletedCount(user, out disposable);
            int producing = factory.Producing.Count - completedCount;
            // When more jobs are running than there are permanent slots, at least one of them took
            // a disposable slot in FactoryProduceAction. The new permanent slot now covers it, so
            // that disposable slot is returned. For example, 3 slots with 4 jobs running gives
            // DisposableSlotCount + 1.
            if ((producing - factory.SlotCount) > 0)
            {
                factory.DisposableSlotCount++;
            }

            factory.SlotCount++;

            response.Model = factory;
            response.Result = ResultType.OK;
            return response;
        }
    }
}
