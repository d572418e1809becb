/*
 * Requests the list of gift coin letters; Execute returns RunOnServer without doing any local
 * work, and the reply is typed as ResponseGiftCoinLetterList.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.GiftBox
{
	/// <summary>
	/// ギフトコイン手紙 から獲得したギフトコインを受け取る
	/// </summary>
	[ActionInfo(RequestType.GiftLetter_Fetch, typeof(ResponseGiftCoinLetterList))]
	public class GiftCoinLetterFetchAction : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GiftCoinLetterFetchAction (BaseSessionContext context) : base (context)
		{}

		/// <summary>
		/// サーバ上で実行する必要があります。
		/// </summary>
		public override ResponseBase Execute ()
		{
			return ResultType.RunOnServer;
		}
	}
}
