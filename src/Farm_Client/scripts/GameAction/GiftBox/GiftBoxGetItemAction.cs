/*
 * Hands every pending gift box entry to the player at once and then empties the list. Each entry
 * is routed by ObjectType to the matching earn call on the user schema or on CashHelper. A null or
 * empty list is rejected as Invalid.
 */
using System;

using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Log;
using Melvator.Util;

namespace Melvator.GameAction.GiftBox
{
	/// <summary>
	/// プレゼント受け取りが失敗したときのアクション
	/// </summary>
	[ActionInfo(RequestType.GiftBoxGetItem, typeof(ResponseBase))]
	public class GiftBoxGetItemAction : ActionBase
	{
		/// <summary>
		/// GetItemAction
		/// </summary>
		public GiftBoxGetItemAction (BaseSessionContext context) : base (context)
		{
		}

		/// <summary>
		/// Execute this instance.
		/// </summary>
		public override ResponseBase Execute ()
		{

			ResponseBase res = new ResponseBase ();
				
			UserSchema schema= Context.User;

			if (null == schema.GiftBoxItem || schema.GiftBoxItem.Count <= 0) {
				return ResultType.Invalid;
			}

			foreach (var info in schema.GiftBoxItem) {
				switch (info.ObjectType) {
				case ObjectType.Facility:
					schema.EarnDeco (info.DataId, info.Count);
					break;
				case ObjectType.Item:
					var id = info.DataId;
					// The count before earning is kept so that the log line can record both the
					// old and the new count of the item.
					var itemCount = schema.GetItemCount (id);
					schema.EarnItem (info.DataId, info.Count, true);

					// ギフトコインのアイテム受け取り
					var memo = String.Format("GiftCoin {0}", SettingData.GetSettingValueAsInteger("GiftBoxExchangeRequiredCoin", 2000));
					// The log memo carries the GiftBoxExchangeRequiredCoin setting, with 2000
					// passed as the default.
					Logger.Instance.WriteRdbChangeItemLog (Context, id, itemCount, info.Count, schema.GetItemCount (id), memo);
					break;
				case ObjectType.Currency:
					schema.EarnCurrency (info.DataId, info.Count, "giftbox_item_get");
					break;
				case ObjectType.Cash:
					CashHelper.GetHelper ().EarnCash (Context, info.Count, CashHelper.FreeCashEarnType.GIFTCOIN_BOX);
					break;
				case ObjectType.Various:
					switch (VariousTypeHelper.GetSubType(info.DataId)) {
					case SubType.Affect_AddHappySecondCnt:
						// One entry of this subtype raises both today's remaining and today's
						// added HappySeconds counts by info.Count.
						schema.HappySecondsRemainCountOnToday += info.Count;
						schema.HappySecondsAddCountOnToday += info.Count;
						break;
					}
					break;
				}
			}

			// Clearing only after the loop keeps the collection unchanged while it is enumerated,
			// and empties the box once every entry has been handled.
			schema.GiftBoxItem.Clear ();
			res.Result = ResultType.OK;

			return res;
		}
	}
}
