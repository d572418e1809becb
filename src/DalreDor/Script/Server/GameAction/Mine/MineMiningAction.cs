/*
 * Converts one source item into random jewels queued on a mine facility. The source's Worth is a
 * budget that random draws among unlocked jewels spend until nothing affordable is left. The
 * user's saved random state is restored for the draws and written back afterwards. Then one source
 * item is spent and logged, and the drawn ids are appended to Producing for MineGatherAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Util;
using Melvator.Data;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Log;

namespace Melvator.GameAction.Mine
{
    [ActionInfo(RequestType.Mine_Mining, typeof(ResponseMineMining), ActionInfoOption.Default)]
    public class MineMiningAction : ActionBase
	{
		public string ObjectId { get; set; }
		public string ItemId { get; set; }

        public MineMiningAction(BaseSessionContext context, string objectId, string itemId)
            : base(context)
        {
            this.ObjectId = objectId;
			this.ItemId = itemId;
        }

        public override ResponseBase Execute()
		{
            var result = new ResponseMineMining();
            var user = Context.User;

            if (!user.Facility.ContainsKey(ObjectId))
                return Types.ResultType.NotExistsModel;

			var mine = user.Facility[ObjectId];

			if(mine.Level < 1)
				return Types.ResultType.Invalid;

			ItemData sourceData;
			if(!ConstData.Instance.Item.TryGetValue(ItemId, out sourceData) || sourceData.Worth <= 0)
				return Types.ResultType.NotExistsData;

			var looseData = ConstData.Instance.Item.FindAll(x => x.Type == ItemType.Jewel && x.UnlockLevel <= user.Info.Level && x.Worth > 0);

			if(looseData == null || looseData.Count <= 0)
				return Types.ResultType.NotExistsData;

			if(!user.CheckSpendItem(ItemId, 1))
				return Types.ResultType.NotEnoughItem;

			looseData = looseData.OrderBy(x => x.Worth).ToList();
			List<ItemData> buffer = new List<ItemData>(looseData);
			
			Util.RandomWrapper randomWrapper = user.RandomRestore(user.RandomWrapperState);
			int remainWorth = sourceData.Worth;
			List<string> result_list = new List<string>();

			while(buffer.Count != 0)
			{
				int randomIdx = randomWrapper.Next(buffer.Count);
				ItemData itemData = buffer[randomIdx];

				// Only the first draw can overshoot, because later buffers hold only jewels within
				// the budget; an overshoot there yields nothing.
				remainWorth -= itemData.Worth;
				if (remainWorth >= 0)
					result_list.Add(itemData.Id);
				else
					break;

				// Using the ascending sort, this rebuild keeps the prefix of jewels that still fit
				// and stops after one equal to the budget. Example with Worth 10 and jewels worth
				// 2, 3 and 5: drawing 5 leaves 5 and a buffer of [2,3,5]; drawing 3 leaves 2 and a
				// buffer of [2]; drawing 2 leaves 0, so the rebuilt list is empty and the result
				// is 5, 3, 2.
				var newList = new List<ItemData>();
				for (int i = 0; i < buffer.Count; ++i)
				{
					if (remainWorth < buffer[i].Worth)
						break;

					newList.Add(buffer[i]);

					if (remainWorth == buffer[i].Worth)
						break;
				}

				if (newList.Count <= 0)
					break;					

				buffer = newList;
			}

			user.RandomWrapperState = user.RandomSave(randomWrapper);
            user.SpendItem(ItemId, 1);
			user.EventSpendItem(this.GameObject, ItemId, 1);
			// The count is read after spending, so beforeAmount + 1 is the count before the spend.
			int beforeAmount = user.GetItemCount(ItemId);
			Logger.Instance.WriteRdbChangeMaterialLog(this.Context, ItemId, beforeAmount + 1, 1, beforeAmount, "mine_produce");

			mine.Producing.AddRange(result_list);

            result.Result = Types.ResultType.OK;
            return result;
        }
    }
}
