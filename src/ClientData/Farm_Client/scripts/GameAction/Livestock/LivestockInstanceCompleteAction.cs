/*
 * Finishes a livestock facility's current production at once in exchange for cash. It looks up the
 * facility and its first producing item and works out the remaining time. It then charges
 * Calculator.TimeToCashValue of that time through CashHelper. Finally it moves ProducingAt back by
 * one production time so the product counts as finished.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Schema;
using Melvator.Network;
using Melvator.Response;
using Melvator.Model;
using Melvator.Data;
using Melvator.Util;
using Melvator.Types;
using Melvator.Log;

namespace Melvator.GameAction.Livestock
{
	/// <summary>
	/// 家畜の生産時間即完了
	/// </summary>
	[ActionInfo(RequestType.Livestock_InstantComplete, typeof(ResponseBase))]
	public class LivestockInstanceCompleteAction : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LivestockInstanceCompleteAction (BaseSessionContext context, string objectId, int clientRemains) : base (context) {
			this.ObjectId = objectId;
			this.ClientRemains = clientRemains;
		}

		/// <summary>
		/// オブジェクトID
		/// </summary>
		public string ObjectId {
			get;
			set;
		}

		/// <summary>
		/// 再提出用余り時間
		/// </summary>
		public int ClientRemains {
			get;
			set;
		}
				
		/// <summary>
		/// Execute this instance.
		/// </summary>
		public override ResponseBase Execute () {
			ResponseBase res = new ResponseBase ();
			UserSchema schema = Context.User;
			
			FacilityModel facilityModel = null;
			if (!schema.Facility.TryGetValue(ObjectId, out facilityModel))
			{
				return ResultType.NotExistsData;
			}
			if (null == facilityModel)
			{
				return ResultType.NotExistsData;
			}

			ItemData itemData = null;
			// An empty Producing list leaves itemData null, and that case is reported as Invalid
			// rather than as missing data.
			if (facilityModel.Producing.Count > 0 && !ConstData.Instance.Item.TryGetValue(facilityModel.Producing[0], out itemData))
			{
				return ResultType.NotExistsData;
			}
			if (null == itemData)
			{
				return ResultType.Invalid;
			}

			// The code takes the larger of the client's and the server's remaining time, never
			// below 0. For example, with ProducingAt 1000, ProductionTime 300 and now 1200,
			// dataRemain is 100, and a ClientRemains of 150 makes remain 150.
			long dataRemain = facilityModel.ProducingAt + itemData.ProductionTime - Timer.GetTimestamp ();
			int remain = (int)Math.Max ((long)this.ClientRemains, Math.Max (0L, dataRemain));
			int cost = Calculator.TimeToCashValue (remain);

			// 必要な分のキャッシュを持っているか確認する
			if (cost > 0) {
				// When the cost is 0, no cash is spent and no spend event is raised.
				if (!CashHelper.GetHelper ().SpendCash (Context, cost, CashHelper.CashSpendType.LIVESTOCK_INST_COMP, itemData.Id)) {
					return ResultType.NotEnoughCash;
				}

				// キャッシュ消費イベントをObjectIdに登録
				schema.EventSpendCurrency (GameObject, "10200000", cost);
			}

			// Shifting the start back by ProductionTime makes the finish time equal the old start
			// time; in the example, 1000 becomes 700, so the product is due at 1000, which has
			// already passed.
			facilityModel.ProducingAt -= itemData.ProductionTime;
				
			res.Result = ResultType.OK;
			return res;
		}
	}
}
