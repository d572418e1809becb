/*
 * Declares the first-polling request, which takes no parameters beyond the session context;
 * Execute returns the RunOnServer result, implicitly converted to a ResponseBase.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Util;

namespace Melvator.GameAction.Login
{
	[ActionInfo(RequestType.FirstPolling, typeof(ResponseFirstPolling), ActionInfoOption.Default)]
	public class FirstPollingAction : ActionBase
	{
		public FirstPollingAction(BaseSessionContext context)
			: base(context)
		{
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() { return Types.ResultType.RunOnServer; }
	}
}
