/*
 * Requests acceptance of every gift in the box; it takes no parameters, and Execute returns
 * RunOnServer under the EmptyClient attribute with ResponseGiftBoxList as the reply type.
 */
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
	/// プレゼントを全て受け取る
	/// </summary>
	[ActionInfo(RequestType.GiftBox_AcceptAll, typeof(ResponseGiftBoxList))]
	public class GiftBoxAcceptAllAction : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GiftBoxAcceptAllAction (BaseSessionContext context) : base (context)
		{}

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
