/*
 * Collects the finished product from a livestock facility. Execute checks that the facility
 * exists, that it has a product in Producing with master data, and that storage can take one more
 * unit. It then earns one item and the item's ProductionExp, resets the facility to idle, and
 * updates the ItemGather and ItemRequest missions. ExecuteLocal performs the same earn and reset
 * without the checks, the storage test or the missions.
 */
using System;
using System.Linq;

using Melvator.Attribute;
using Melvator.Context;
using Melvator.Event;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Data;
using Melvator.Types;
using Melvator.Util;
using Melvator.Log;

namespace Melvator.GameAction.Livestock
{
	/// <summary>
	/// 収穫リクエスト (家畜)
	/// </summary>
	[ActionInfo(RequestType.Livestock_Gather, typeof(ResponseBase))]
	public class LivestockGatherAction : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LivestockGatherAction (BaseSessionContext context, string objectId) : base (context)		
		{
			ObjectId = objectId;
		}

		/// <summary>
		/// オブジェクトID
		/// </summary>
		public string ObjectId
		{
			get;
			set;
		}
		
		/// <summary>
		/// Execute this instance.
		/// </summary>
		public override ResponseBase Execute ()
		{
			ResponseBase res = new ResponseBase ();

			UserSchema schema = Context.User;
				
			FacilityModel facilityModel;
			if (!schema.Facility.TryGetValue(ObjectId, out facilityModel)) {
				return ResultType.NotExistsModel;
			}

			if (null == facilityModel.Producing || facilityModel.Producing.Count <= 0) {
				return ResultType.Invalid;
			}

			// Only the first producing entry is gathered, and exactly one unit of it.
			string itemId = facilityModel.Producing[0];

			ItemData itemData;
			if (!ConstData.Instance.Item.TryGetValue(itemId, out itemData))
			{
				return ResultType.NotExistsData;
			}

			string dummy = string.Empty;
			// When storage is full, CheckEarnItem reports the full warehouse id through its out
			// parameter, and the response carries it back with FullStorage before anything
			// changes.
			if (!schema.CheckEarnItem (itemId, 1, out dummy, true)) {
				res.CapacityFullWarehouseId = dummy;
				res.Result = ResultType.FullStorage;
				return res;
			}

			schema.EarnItem (itemId, 1, false);
			schema.EventEarnItem (GameObject, itemId, 1);

			// The earn event receives both the requested ProductionExp and the amount that EarnExp
			// returned.
			int earnExp = schema.EarnExp (itemData.ProductionExp, Context, res);
			schema.EventEarnExp (GameObject, itemData.ProductionExp, earnExp);
				
			// Clearing Producing and zeroing ProducingAt return the facility to the idle state
			// that LivestockProduceAction requires before it starts a new product.
			facilityModel.Producing.Clear ();
			facilityModel.ProducingAt = 0;

			schema.CheckMission (MissionType.ItemGather, itemId,1);
			schema.CheckMission (MissionType.ItemRequest, itemId,1);
				
			res.Result = ResultType.OK;
			return res;
		}

		/// <summary>
		/// ローカルでのデータ設定用
		/// </summary>
		public override ResponseBase ExecuteLocal()
		{
			ResponseBase res = new ResponseBase ();

			UserSchema schema = Context.User;
			// Indexing assumes that the facility exists and is producing; none of the checks from
			// Execute run here.
			FacilityModel facilityModel = schema.Facility[ObjectId];
				
			string itemId = facilityModel.Producing[0];
			ItemData itemData = ConstData.Instance.Item[itemId];
				
			schema.EarnItem (itemId, 1, false);
			schema.EventEarnItem (GameObject, itemId, 1);

			int earnExp = schema.EarnExp (itemData.ProductionExp, Context, res);
			schema.EventEarnExp (GameObject, itemData.ProductionExp, earnExp);
				
			facilityModel.Producing.Clear ();
			facilityModel.ProducingAt = 0;
				
			res.Result = ResultType.OK;
			return res;
		}
	}
}
