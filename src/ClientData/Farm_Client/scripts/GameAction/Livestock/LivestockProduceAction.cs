/*
 * Starts producing one livestock product in an idle facility by spending its materials. Execute
 * checks that the facility exists and is idle, and that the item is a LivestockProduct with a
 * nonempty materials list the player can cover. It then spends the materials, records the product
 * in Producing with the current time in ProducingAt, and updates the LivestockFeed mission.
 * ExecuteLocal repeats the state changes without any check or mission update.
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
	/// 生産リクエスト(家畜)
	/// </summary>
	[ActionInfo(RequestType.Livestock_Produce, typeof(ResponseBase))]
	public class LivestockProduceAction : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LivestockProduceAction (BaseSessionContext context, string objectId, string dataId) : base (context)		
		{
			ObjectId = objectId;
			DataId = dataId;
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
		/// 生産したい畜産物のID
		/// </summary>
		public string DataId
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
			if (!schema.Facility.TryGetValue(ObjectId, out facilityModel))
			{
				return ResultType.NotExistsModel;
			}
			// A facility holds only one product at a time, so any entry already in Producing makes
			// the request Invalid; a null list is rejected too.
			if (null == facilityModel.Producing || facilityModel.Producing.Count > 0)
			{
				return ResultType.Invalid;
			}

			ItemData itemData;
			if (!ConstData.Instance.Item.TryGetValue (DataId, out itemData) || itemData.Type != ItemType.LivestockProduct || null == itemData.Materials || itemData.Materials.Count <= 0)
			{
				return ResultType.NotExistsData;
			}

			// All materials are checked before any are spent, so a shortfall returns before the
			// inventory is touched.
			if (!schema.CheckMaterials (itemData.Materials))
			{
				return ResultType.NotEnoughItem;
			}

			schema.SpendMaterials(itemData.Materials);
			schema.EventSpendMaterials (GameObject, itemData.Materials);

			facilityModel.Producing.Add (DataId);
			// ProducingAt is the start time to which LivestockInstanceCompleteAction adds
			// ProductionTime to find the remaining time.
			facilityModel.ProducingAt = Timer.GetTimestamp ();

			string materialId = (0 < itemData.Materials.Count) ? itemData.Materials [0].DataId : string.Empty;
			// The feed mission is keyed on the first material's DataId only.
			schema.CheckMission (MissionType.LivestockFeed, materialId);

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
			// Local execution assumes that the item and facility ids are valid and that Producing
			// is idle; nothing here checks them.
			ItemData itemData = ConstData.Instance.Item [DataId];

			schema.SpendMaterials (itemData.Materials);
			schema.EventSpendMaterials (GameObject, itemData.Materials);

			FacilityModel facilityModel = schema.Facility [ObjectId];
			facilityModel.Producing.Add (DataId);
			facilityModel.ProducingAt = Timer.GetTimestamp();
			
			res.Result = ResultType.OK;
			
			return res;
		}
	}
}
