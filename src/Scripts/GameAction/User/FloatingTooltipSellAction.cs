/*
 * Sells stored items for currency id 10100000 at a price the code recomputes itself. Execute
 * checks that the item exists in static data, sits in one of the user's warehouses and is stocked
 * in at least Quantity. It requires the client-sent Price to equal its own figure. Only then does
 * it remove the items, credit the currency, raise both events and write a change log.
 */
using UnityEngine;

using Melvator.Types;
using Melvator.Context;
using Melvator.Network;
using Melvator.Attribute;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Data;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Log;

namespace Melvator.GameAction.User
{
    [ActionInfo(RequestType.FloatingUISell, typeof(ResponseBase), ActionInfoOption.Default)]
    public class FloatingTooltipSellAction : ActionBase
    {
        public string ItemId { get; set; }
        public int Quantity { get; set; }
        public int Price { get; set; }

        public FloatingTooltipSellAction(BaseSessionContext context, string itemId, int quantity, int price) : base(context)
        {
            this.ItemId = itemId;
            this.Quantity = quantity;
            this.Price = price;
        }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();
            var schema = this.Context.User;

            ItemData itemData = null;
            var exist = Data.ConstData.Instance.Item.TryGetValue(this.ItemId, out itemData);
            if (!exist)
                return ResultType.NotExistsData;

            var warehouseId = schema.FindWarehouseId(ItemId);
            if (string.IsNullOrEmpty(warehouseId))
                return ResultType.Invalid;

            var itemCount = 0;
            var wareHouseStorage = schema.Warehouse[warehouseId].Storage;
            // An item with no entry in its warehouse storage gives NotExistsModel, which is
            // distinct from NotEnoughItem for too few.
            if (!wareHouseStorage.TryGetValue(ItemId, out itemCount))
                return ResultType.NotExistsModel;

            if (this.Quantity > itemCount)
                return ResultType.NotEnoughItem;

            // The unit price is two fifths of GameMoneyMax, with integer division before
            // multiplying. GameMoneyMax 12 gives 24/5 = 4, so Quantity 3 yields 12.
            var price = Quantity * (itemData.GameMoneyMax * 2 / 5);
            // Any mismatch with the client's price rejects the sale before anything is spent.
            if (price != this.Price)
                return ResultType.Invalid;

            schema.SpendItem(this.ItemId, this.Quantity);
            schema.EventSpendItem(this.GameObject, this.ItemId, Quantity);
            schema.EarnCurrency("10100000", price, string.Empty);
            schema.EventEarnCurrency(this.GameObject, "10100000", price, true);

            var updateAmountStr = string.Format("{0} {1}", Quantity, price);
            // The log records the count read before the sale, the negative change, the count
            // after, and "quantity price" as text.
            Logger.Instance.WriteRdbChangeItemLog(this.Context, ItemId, itemCount, -Quantity, schema.GetItemCount(ItemId), updateAmountStr);

            response.Result = ResultType.OK;
            return response;
        }
    }
}
