/*
 * Carries a guest access key request with an add-user-list flag. Like the login request, it allows
 * anonymous callers and bypasses session validation; Execute only returns the RunOnServer result.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Util;

namespace Melvator.GameAction.Login
{
	[ActionInfo(RequestType.RequestGuestAccessKey, typeof(ResponseGuestAccessKey), ActionInfoOption.AllowAnonymous | ActionInfoOption.BypassSessionValidation)]
	public class RequestGuestAccessKeyAction : ActionBase
	{
		public bool AddUserList { get; set; }

		public RequestGuestAccessKeyAction(BaseSessionContext context, bool addUserList) : base(context)
		{
			this.AddUserList = addUserList;
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() { return Types.ResultType.RunOnServer; }
	}
}
