/*
 * Requests acceptance of one gift from the gift box, named by its numeric GiftId. Execute returns
 * RunOnServer under the EmptyClient attribute, so the ResponseGiftBoxList reply and every state
 * change come from the server.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Log;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.GiftBox
{
	/// <summary>
	/// プレゼントを受け取る
	/// </summary>
	[ActionInfo(RequestType.GiftBox_Accept, typeof(ResponseGiftBoxList))]
	public class GiftBoxAcceptAction : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GiftBoxAcceptAction (BaseSessionContext context, long giftId) : base (context)
		{
			this.GiftId = giftId;
		}

		/// <summary>
		/// プレゼント識別用の一意なボックスのInfo
		/// </summary>
		public long GiftId {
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
