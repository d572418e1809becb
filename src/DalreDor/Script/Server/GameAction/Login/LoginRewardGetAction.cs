/*
 * Declares the login-reward claim request, which has no parameters; Execute returns the
 * RunOnServer result, and the declared response type is the plain ResponseBase.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Util;

namespace Melvator.GameAction.Login
{
	[ActionInfo(RequestType.LoginReward_Get, typeof(ResponseBase), ActionInfoOption.Default)]
	public class LoginRewardGetAction : ActionBase
	{
		public LoginRewardGetAction(BaseSessionContext context)
			: base(context)
		{
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() { return Types.ResultType.RunOnServer; }
	}
}
