/*
 * Raises a melvator's level by one. It looks up the data row for the melvator's current level,
 * checks every material against the user's currencies or items, and only then spends the
 * materials, raises the spend event and calls EarnLevel.
 */
using System.Linq;
using Melvator.Attribute;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.ShopMelvator
{
	[ActionInfo(RequestType.Melvator_LevelUp, typeof(ResponseBase))]
	public class MelvatorLevelUpAction : ActionBase
	{
		public MelvatorLevelUpAction(Context.BaseSessionContext context, string objectId) : base(context)
		{
			ObjectId = objectId;
		}

		public string ObjectId
		{ get; set; }

		public override ResponseBase Execute()
		{
			var result = new ResponseBase();
			var user = Context.User;

			if (!user.Qltons.ContainsKey(ObjectId))
			{
				return ResultType.NotExistsModel;
			}

			var melvator = user.Qltons[ObjectId];

			var melvatorData = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level);
			if (melvatorData == null)
			{
				return ResultType.NotExistsData;
			}

			for (var i = 0; i < melvatorData.Materials.Count; i++) {
				var material = melvatorData.Materials[i];
				CurrencyData currencyData;
				// Materials found in the currency data are checked as currency; a shortfall
				// returns a result specific to MelvatorPoint or GameMoney. All other materials are
				// checked as items.
				if (ConstData.Instance.Currency.TryGetValue (material.DataId, out currencyData)) {
					if (!user.CheckCurrency (material.DataId, material.Count)) {
						if (currencyData.Type == CurrencyType.MelvatorPoint) {
							return ResultType.NotEnoughMelvatorPoint;
						} else if (currencyData.Type == CurrencyType.GameMoney) {
							return ResultType.NotEnoughGameMoney;
						}
					}
				} else {
					if (!user.CheckSpendItem (material.DataId, material.Count)) {
						return ResultType.NotEnoughItem;
					}
				}
			}
			// Spending comes after the whole check loop, so when any material falls short, nothing
			// is spent.
			user.SpendMaterials(melvatorData.Materials);
			user.EventSpendMaterials(GameObject, melvatorData.Materials);
			melvator.EarnLevel();

			result.Result = ResultType.OK;
			return result;
		}
	}
}
