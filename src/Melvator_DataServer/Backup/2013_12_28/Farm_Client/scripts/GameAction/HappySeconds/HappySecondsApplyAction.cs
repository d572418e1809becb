/*
 * Requests that HappySeconds be applied; it carries no parameters, and Execute returns RunOnServer
 * under the EmptyClient attribute, leaving the ResponseHappySeconds reply to the server.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;
using Melvator.Log;

namespace Melvator.GameAction.HappySeconds
{
	/// <summary>
	/// ハピネス時間適用リクエスト
	/// HappySecondsApply
	/// </summary>
	[ActionInfo(RequestType.HappySeconds_Apply, typeof(ResponseHappySeconds))]
	public class HappySecondsApplyAction : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public HappySecondsApplyAction (BaseSessionContext context)
			: base (context)
		{}

		/// <summary>
		/// アクションの実行
		/// </summary>
		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute ()
		{
			return ResultType.RunOnServer;
		}
	}
}
