/*
 * Requests collection of all stored HappySeconds rewards at once; it takes no parameters and does
 * nothing locally. Execute returns RunOnServer under the EmptyClient RunOnServer attribute, and
 * the reply is typed as ResponseHappySeconds.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Event;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;
using Melvator.Struct;
using Melvator.Farm;
using Melvator.Log;

namespace Melvator.GameAction.HappySeconds
{
	/// <summary>
	/// ハピネス時間とはで貯まったネギクッキーを全て受け取る
	/// HappySecondsReceiveAll
	/// </summary>
	[ActionInfo(RequestType.HappySeconds_ReceiveAll, typeof(ResponseHappySeconds))]
	public class HappySecondsReceiveAllAction : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public HappySecondsReceiveAllAction (BaseSessionContext context)
			: base (context)
		{
		}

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
