/*
 * Buys the item in one market slot of the session user with game currency. Checks run in a fixed
 * order before anything changes: the market exists, the slot holds data, it is not yet purchased,
 * the item id is in item master data, and storage has room. Only then is currency spent, the item
 * granted, events raised and the slot flagged as purchased.
 */
using System;
using System.Linq;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Util;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Model;
using Melvator.Data;
using Melvator.Types;
using Melvator.Message;
using Melvator.Log;

namespace Melvator.GameAction.Market
{
	[ActionInfo(RequestType.Market_BuyItem, typeof(ResponseBase), ActionInfoOption.Default)]
	public class MarketBuyItemAction : ActionBase
	{
		public int SlotIdx { get; set; }

		public MarketBuyItemAction(BaseSessionContext context, int slotIdx) : base(context)
		{
			this.SlotIdx = slotIdx;
		}

		public override ResponseBase Execute()
		{
			ResponseBase resp = new ResponseBase();
			var user = Context.User;

			if (user.Market == null || user.Market.Count <= 0)
				return Types.ResultType.Invalid;

			// An index equal to or past Market.Count, for example 3 when there are three slots, is
			// reported as a missing model rather than Invalid.
			if (SlotIdx >= user.Market.Count || user.Market[SlotIdx].Data == null)
				return Types.ResultType.NotExistsModel;

			MarketModel model = user.Market[SlotIdx];

			if (model.IsPurchased)
				return Types.ResultType.AlreadyCompleted;

			ItemData targetData;
			if (!ConstData.Instance.Item.TryGetValue(model.Data.DataId, out targetData))
				return Types.ResultType.NotExistsData;

			{
				string warehouseId = string.Empty;
				if (!Context.User.CheckEarnItem(model.Data.DataId, model.Data.Count, out warehouseId, true))
				{
                    resp.CapacityFullWarehouseId = warehouseId;
					resp.Result = ResultType.FullStorage;
					return resp;
				}
			}
			// Storage is checked before this spend, so a full warehouse never costs currency.
			if (!user.SpendCurrency("10100000", model.Price, "market_buyItem"))
				return Types.ResultType.NotEnoughGameMoney;

			user.EventSpendCurrency(this.GameObject, "10100000", model.Price);

            user.EarnItem(model.Data.DataId, model.Data.Count, false);
			user.EventEarnItem(this.GameObject, model.Data.DataId, model.Data.Count);

			model.IsPurchased = true;

			resp.Result = Types.ResultType.OK;
			return resp;
		}
	}	
}
