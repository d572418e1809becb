/*
 * Requests the use of a HappySeconds action on a decoration. The request is identified by the
 * friend's user id, the decoration's object id and master data id, and a locale string. These four
 * values are only stored in properties. Execute returns RunOnServer under the EmptyClient
 * attribute, so no local state changes and the ResponseHappySeconds reply comes from the server.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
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
	/// ハピネス時間とはのアクションをつかうリクエスト
	/// HappySecondsTouch
	/// </summary>
	[ActionInfo(RequestType.HappySeconds_Touch, typeof(ResponseHappySeconds))]
	public class HappySecondsTouchAction : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public HappySecondsTouchAction (BaseSessionContext context, string friendUserId, string decoObjectId, string decoDataId, string locale) : base (context)
		{
			this.FriendUserId = friendUserId;
			this.DecoObjectId = decoObjectId;
			this.DecoDataId = decoDataId;
			this.Locale = locale;
		}

		/// <summary>
		/// 支援者のユーザID
		/// </summary>
		public string FriendUserId {
			get;
			set;			
		}

		/// <summary>
		/// 使用するデコのオブジェクトID
		/// </summary>
		public string DecoObjectId {
			get;
			set;			
		}
		
		/// <summary>
		/// 使用するデコのマスターデータID
		/// </summary>
		public string DecoDataId {
			get;
			set;			
		}

		/// <summary>
		/// ロケール
		/// </summary>
		public string Locale {
			get;
			set;			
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
