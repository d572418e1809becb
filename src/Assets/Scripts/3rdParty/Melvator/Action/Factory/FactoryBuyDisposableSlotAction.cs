/*
 * Gives a factory one more disposable production slot in exchange for one unit of a fixed
 * currency, and returns the updated factory model in the response. The checks for existence, the
 * slot ceiling and the balance all run before anything is spent.
 */
using Melvator.Attribute;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Context;

namespace Melvator.GameAction.Factory
{
    [ActionInfo(RequestType.Factory_BuyDisposableSlot, typeof(ResponseFacility))]
    public class FactoryBuyDisposableSlotAction : ActionBase
    {
        public FactoryBuyDisposableSlotAction(BaseSessionContext context, string objectId)
            : base(context)
        {
            ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            ResponseFacility response = new ResponseFacility();

            // A null id is rejected first, so ContainsKey is never called with null.
            if (ObjectId == null || Context.User.Facility.ContainsKey(ObjectId) == false)
            {
                return ResultType.NotExistsModel;
            }

            Melvator.Model.FacilityModel factory = Context.User.Facility[ObjectId];
            // Permanent and disposable slots together are capped at 50. For example, 48 + 2 is
            // refused with NotEnoughSlotCapacity, while 48 + 1 is allowed.
            if (factory.SlotCount + factory.DisposableSlotCount >= 50)
            {
                return ResultType.NotEnoughSlotCapacity;
            }

            if (Context.User.CheckCurrency("10600000", 1) == false)
            {
                return ResultType.NotEnoughSlotTicket;
            }

            // The currency is spent with a remark naming the factory's data id, and the matching
            // spend event is raised right after with the same id and amount.
            Context.User.SpendCurrency("10600000", 1, string.Format("Factory_BuyDisposableSlot {0}", factory.DataId));
            this.Context.User.EventSpendCurrency(GameObject, "10600000", 1);

            factory.DisposableSlotCount++;

            response.Model = factory;
            response.Result = ResultType.OK;
            return response;
        }
    }
}
