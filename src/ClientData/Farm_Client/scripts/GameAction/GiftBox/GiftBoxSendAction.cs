/*
 * Carries the request to send a gift, holding the GiftInfo and the receiving friend's user id, and
 * has no local effect. Execute only returns RunOnServer, and the RunOnServer attribute with
 * EmptyClient marks it as server-side work; ActionInfo pairs the request type with the
 * ResponseGiftSend reply.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Struct;
using Melvator.Response;
using Melvator.Types;
using Melvator.Log;

namespace Melvator.GameAction.GiftBox
{
	/// <summary>
	/// プレゼントを送る
	/// </summary>
	[ActionInfo(RequestType.GiftBox_Send, typeof(ResponseGiftSend))]
	public class GiftBoxSendAction : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GiftBoxSendAction (BaseSessionContext context, GiftInfo giftInfo, string friendUserId) : base (context)
		{
			this.GiftInfo = giftInfo;
			this.FriendUserId = friendUserId;
		}

		/// <summary>
		/// ギフト情報
		/// </summary>
		public GiftInfo GiftInfo {
			get;
			set;
		}

		/// <summary>
		/// プレゼント相手のUserId
		/// </summary>
		public String FriendUserId {
			get;
			set;
		}

		/// <summary>
		/// Execute this instance.
		/// </summary>
		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute ()
		{
			return ResultType.RunOnServer;
		}
	}
}
