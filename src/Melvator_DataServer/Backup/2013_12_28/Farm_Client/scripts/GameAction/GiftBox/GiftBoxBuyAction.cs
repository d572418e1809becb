/*
 * Requests the purchase of a gift; it takes no parameters, and Execute returns RunOnServer under
 * the EmptyClient attribute with ResponseGiftContent as the reply type.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Log;

namespace Melvator.GameAction.GiftBox
{
	/// <summary>
	/// プレゼント購入
	/// </summary>
	[ActionInfo(RequestType.GiftBoxBuy, typeof(ResponseGiftContent))]
	public class GiftBoxBuyAction : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GiftBoxBuyAction (BaseSessionContext context) : base (context)
		{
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
