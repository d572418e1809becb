/*
 * Collects one finished product from a mine facility of the session user. Producing acts as a
 * queue: MineMiningAction appends jewel ids, and each gather takes the id at index 0, grants one
 * of it and removes it. The facility must exist and have level 1 or more, and a full warehouse
 * stops the gather with the queue left as it was.
 */
using System;
using System.Linq;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Util;
using Melvator.Schema;
using Melvator.Model;

namespace Melvator.GameAction.Mine
{
	[ActionInfo(RequestType.Mine_Gather, typeof(ResponseBase), ActionInfoOption.Default)]
	public class MineGatherAction : ActionBase
	{
		public string ObjectId { get; set; }

		public MineGatherAction(BaseSessionContext context, string objectId)
			: base(context)
		{
			this.ObjectId = objectId;
		}

		public override ResponseBase Execute()
		{
			var result = new ResponseBase();
			var user = Context.User;

			if (!user.Facility.ContainsKey(ObjectId))
				return Types.ResultType.NotExistsModel;

			var mine = user.Facility[ObjectId];

			if (mine.Level < 1)
				return Types.ResultType.Invalid;

			if (mine.Producing == null || mine.Producing.Count <= 0)
				return Types.ResultType.NotEnoughItem;
						
			string gainedItemId = mine.Producing[0];
			string warehouseId = string.Empty;
			if (!user.CheckEarnItem(gainedItemId, 1, out warehouseId, true))
			{
				result.CapacityFullWarehouseId = warehouseId;
				result.Result = Types.ResultType.FullStorage;
				return result;
			}

			user.EarnItem(gainedItemId, 1, false);
			user.EventEarnItem(this.GameObject, gainedItemId, 1);

			// Removal comes after the grant, so a failed storage check leaves the item queued.
			mine.Producing.RemoveAt(0);
			
			result.Result = Types.ResultType.OK;
			return result;
		}
	}
}
