/*
 * Carries a polling request with a full-sync flag and a locale string, declaring ResponsePolling
 * as its response type; Execute does nothing locally and returns the RunOnServer result.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Util;

namespace Melvator.GameAction.Login
{
	[ActionInfo(RequestType.Polling, typeof(ResponsePolling), ActionInfoOption.Default)]
	public class PollingAction : ActionBase
	{
		public bool FullSync { get; set; }
		public string Locale { get; set; }

		public PollingAction(BaseSessionContext context, bool fullSync, string locale)
			: base(context)
		{
			this.FullSync = fullSync;
			this.Locale = locale;
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() { return Types.ResultType.RunOnServer; }
	}
}
