/*
 * Requests a new login linked to another social account, named by TargetSocialInfo, with Overwrite
 * defaulting to false. ActionInfo marks the request with BypassSessionValidation. Execute returns
 * RunOnServer under the EmptyClient attribute, so the ResponseUserPartInfo reply comes from the
 * server.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Structure;
using Melvator.Types;
using Melvator.Struct;

namespace Melvator.GameAction.Login
{
	using SocialInfo = Melvator.SocialInfo;
	
	/// <summary>
	/// 別のソーシャル連携して再ログインする
	/// </summary>
	[ActionInfo (RequestType.ConnectSocial, typeof(ResponseUserPartInfo), ActionInfoOption.BypassSessionValidation)]
	public class ConnectSocialAction : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ConnectSocialAction (BaseSessionContext context, SocialInfo targetSocialInfo, bool overwrite = false) : base (context) {
			this.TargetSocialInfo = targetSocialInfo;

			this.Overwrite = overwrite;
		}
		
		/// <summary>
		/// 遷移先ソーシャル
		/// </summary>
		public SocialInfo TargetSocialInfo
		{
			get;
			set;
		}
		


		/// <summary>
		/// 上書き
		/// </summary>
		public bool Overwrite
		{
			get;
			set;
		}
		
		/// <summary>
		/// Execute this instance.
		/// </summary>
		[RunOnServer (RunOnServerType.EmptyClient)]
		public override ResponseBase Execute () {
			return ResultType.RunOnServer;
		}
	}
}
