/*
 * Claims the gift coins that one sender left in the player's GiftCoinList, pays them out as
 * currency "10500000", and removes that sender's entry. A null list, or no entry for SendUserId,
 * returns NotExistsModel.
 */
using System;
using System.Collections.Generic;

using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.GiftBox
{
	/// <summary>
	/// ギフトコイン手紙 から獲得したギフトコインを受け取る支援者単位のアクション
	/// </summary>
	[ActionInfo(RequestType.GiftLetter_Accept, typeof(ResponseBase))]
	public class GiftCoinLetterAcceptAction : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GiftCoinLetterAcceptAction (BaseSessionContext context, string sendUserId) : base (context)
		{
			this.SendUserId = sendUserId;
		}

		/// <summary>
		/// 送ってくれたユーザのid
		/// </summary>
		public string SendUserId {
			get;
			set;
		}

		/// <summary>
		/// アクションの実行
		/// </summary>
		public override ResponseBase Execute ()
		{
			// ギフトコイン送ってきてくれた人のリストから取得
			// このリストはFetchして受け取るのに使う。
			var list = Context.User.GiftCoinList;
			if (list == null)
				return ResultType.NotExistsModel;
	
			// Find returns the first entry whose UserId matches, so each call handles only one
			// entry even if a sender appears twice.
			var info = list.Find (x => x.UserId == SendUserId);

			if (info == null)
				return ResultType.NotExistsModel;
	
			// ギフトコインをもらっても使えるのはネギクッキーのみ
			if (info.CoinAmount > 0)
			{
				// A zero or negative CoinAmount grants nothing, but the entry is still removed
				// below.
				Context.User.EarnCurrency ("10500000", info.CoinAmount, String.Empty);
				Context.User.EventEarnCurrency (GameObject, "10500000", info.CoinAmount, true);
			}
			
			// クライアント側ではセッションの最後にセーブするので、一応 fetchのレスポンスで受け取った物の情報を
			// primaryのリストの方からも取り除いておく。
			list.Remove (info);
				
			var res = new ResponseBase () { Result = ResultType.OK };
			return res;
		}
	}
}
