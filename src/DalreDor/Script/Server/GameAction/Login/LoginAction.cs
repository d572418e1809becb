/*
 * Carries the login request with social account info and the app version. Its ActionInfo options
 * allow anonymous callers and bypass session validation; Execute only returns the RunOnServer
 * result.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;

namespace Melvator.GameAction.Login
{
	[ActionInfo(RequestType.Login, typeof(ResponseLogin), ActionInfoOption.AllowAnonymous | ActionInfoOption.BypassSessionValidation)]
	public class LoginAction : ActionBase
	{
		public SocialInfo SocialInfo { get; set; }
		public AppVersion AppVersion { get; set; }

		public LoginAction(BaseSessionContext context, SocialInfo socialInfo, AppVersion appVersion)
			: base(context)
		{
			this.SocialInfo = socialInfo;
			this.AppVersion = appVersion;
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute()
		{
			return Types.ResultType.RunOnServer;
		}
	}
}
