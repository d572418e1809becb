/*
 * Collects one stored HappySeconds reward, chosen by Key, and marks it as received. The entry is
 * looked up in ReceivedHappySeconds on Farm.User.Instance, and its ReceivedAt timestamp serves as
 * the received flag: 0 means the reward is still waiting.
 */
using System;
using System.Linq;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Event;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Log;

namespace Melvator.GameAction.HappySeconds
{
	/// <summary>
	/// ハピネス時間とはで貯まったネギクッキーを受け取る
	/// HappySecondsReceive
	/// </summary>
	[ActionInfo(RequestType.HappySeconds_Receive, typeof(ResponseBase))]
	public class HappySecondsReceiveAction : ActionBase
	{
		/// <summary>
		/// HappySecondsReceiveAction
		/// </summary>
		public HappySecondsReceiveAction (BaseSessionContext context, long key) : base (context)
		{
			this.Key = key;
		}

		/// <summary>
		/// 受け取るキー
		/// </summary>
		public long Key {
			get;
			set;
		}

		/// <summary>
		/// アクションの実行
		/// </summary>
		public override ResponseBase Execute()
		{
			ResponseBase res = new ResponseBase ();
			
			Farm.User user = Farm.User.Instance;
			long now = Timer.GetTimestamp ();
			// When no pair matches Key, FirstOrDefault yields a default pair whose Value is null,
			// and the next check turns that into Invalid.
			HappySecondsInfo info = user.ReceivedHappySeconds.FirstOrDefault (x => x.Key == Key).Value;

			if (info == null) {
				return ResultType.Invalid;
			}
			// Any nonzero ReceivedAt means the reward was already collected, so a repeat call
			// earns nothing.
			if (info.ReceivedAt != 0L) {
				return ResultType.AlreadyCompleted;
			}
			
			// 受け取った時間
			info.ReceivedAt = now;
			
			// ネギクッキーを付与
			user.EarnCurrency ("10500000", 1, String.Empty);
			// The earn of one unit above is mirrored as an earn event on GameObject, using the
			// same currency id and amount.
			user.EventEarnCurrency (GameObject, "10500000", 1, true);

			res.Result = ResultType.OK;

			return res;
		}
	}
}
