/*
 * Carries a reconnect request holding a session id. It bypasses session validation but, unlike
 * login, does not set AllowAnonymous; Execute returns only the RunOnServer result.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Util;

namespace Melvator.GameAction.Reconnect.Login
{
	[ActionInfo(RequestType.Reconnect, typeof(ResponseReconnect), ActionInfoOption.BypassSessionValidation)]
	public class ReconnectAction : ActionBase
	{
		public string SessionId { get; set; }

		public ReconnectAction(BaseSessionContext context, string sessionId)
			: base(context)
		{
			this.SessionId = sessionId;
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() { return Types.ResultType.RunOnServer; }
	}
}
