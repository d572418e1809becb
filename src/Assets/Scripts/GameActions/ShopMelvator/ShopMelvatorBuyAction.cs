/*
 * Buys one melvator facility for the user and creates its melvator state. The data ID must exist
 * in both the facility data and the level-1 melvator data, and it must pass the per-facility
 * limit, the cap on placed melvators and the user's purchase check. Each check returns before this
 * method writes any state. Then a new facility model and a MelvatorModel with a filled queue are
 * both stored under the same new object ID.
 */
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Data;
using Melvator.Log;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Util;
using Melvator.Helper;

namespace Melvator.GameAction.ShopMelvator
{
	/// <summary>
	/// 全国ショップしょんから商品を１つ購入する。
	/// </summary>
	[ActionInfo(RequestType.ShopMelvator_Buy, typeof(ResponseObjectId))]
	public class ShopMelvatorBuyAction : ActionBase
	{
		/// <summary>
		/// Number of queue items built for a new melvator; each item after the first is created
		/// from the previous item's DataId.
		/// </summary>
		private const int QUEUE_COUNT = 5;

		/// <summary>
		/// データ指定のコンストラクタ。
		/// </summary>
		/// <param name="context">セッションのコンテキスト</param>
		/// <param name="dataId">購入する商品のデータID</param>
		public ShopMelvatorBuyAction(Context.BaseSessionContext context, string dataId, string locale) : base(context)
		{
			DataId = dataId;
			Locale = locale;
		}

		/// <summary>
		/// 購入する商品のデータID。
		/// </summary>
		public string DataId
		{
			get; set;
		}

		public string Locale
		{
			get; set;
		}

		/// <summary>
		/// アクションを実行する。
		/// </summary>
		/// <returns></returns>
		public override ResponseBase Execute()
		{
			var result = new ResponseObjectId();
			var user = Context.User;

			if (!ConstData.Instance.Facility.ContainsKey(DataId))
			{
				return ResultType.NotExistsData;
			}

			// Only the level-1 row is used, because a newly bought melvator starts at level 1; its
			// Time gives the first finishAt.
			var melvatorData = ConstData.Instance.Qltons.Find(x => x.DataId == DataId && x.Level == 1);
			if (melvatorData == null)
			{
				return ResultType.NotExistsData;
			}

			if (user.IsFacilityLimit(DataId))
			{
				return ResultType.ExceedCountLimit;
			}

			int melvatorCount = 0;
			FacilityData facilityData;
			// Counts only facilities whose data type is Melvator and that are not stored; entries
			// with no facility data are skipped. For example, 3 placed melvators plus 1 stored one
			// give a count of 3.
			foreach (KeyValuePair<string, FacilityModel> target in user.Facility)
			{
				var model = target.Value;
				if (!ConstData.Instance.Facility.TryGetValue(model.DataId, out facilityData) || facilityData.Type != FacilityType.Melvator || model.IsStored)
				{
					continue;
				}

				melvatorCount++;
			}

			// 10 is passed as the fallback when the setting is absent; with that value, a user who
			// already has 10 placed melvators is rejected.
			var melvatorMaxCount = SettingData.GetSettingValueAsInteger("MelvatorMaxCount", 10);

			if (melvatorCount >= melvatorMaxCount)
			{
				return ResultType.MelvatorMaxLimit;
			}

			var buyResult = user.CheckBuyFacility(DataId);
			if (buyResult != ResultType.OK)
			{
				return buyResult;
			}

			var timestamp = Timer.GetTimestamp();

			result.objectId = user.NewFacilityObjectId();
			var model2 = new FacilityModel()
			{
				DataId = DataId,
				CreateAt = timestamp
			};
			model2.Activate();

			// Uses the same object ID that keys the facility and the melvator entries.
			Facility.FacilityBuyAction.BuyProcess(Context, DataId, result.objectId, GameObject);

			user.Facility.Add(result.objectId, model2);

			//全国ショップしょんから
			if (user.Qltons == null)
			{
				user.Qltons = new System.Collections.Generic.Dictionary<string, Model.MelvatorModel>();
			}
			// Melvator state is only created when none exists under this object ID, so an existing
			// entry is never overwritten.
			if (!user.Qltons.ContainsKey(result.objectId))
			{
				var finishAt = timestamp + melvatorData.Time;
				var melvator = new MelvatorModel(timestamp, finishAt, DataId, Locale);

				// Item 0 is created from an empty previous ID; item 1 is created from
				// Queue[0].DataId, and so on through item 4.
				for (var i = 0; i < QUEUE_COUNT; i++) {
					var predataId = i > 0 ? melvator.Queue [i - 1].DataId : string.Empty;
					melvator.Queue.Add(Melvator.Helper.QltonsHelper.CreateItem (user, predataId));
				}
			
				user.Qltons[result.objectId] = melvator;
			}

			result.Result = ResultType.OK;
			return result;
		}
	}
}
