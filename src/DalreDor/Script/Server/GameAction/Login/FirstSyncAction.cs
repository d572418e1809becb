/*
 * Carries the first-sync request with a profile URL and a device token, both stored as given by
 * the constructor; Execute does no local work and returns the RunOnServer result.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Util;

namespace Melvator.GameAction.Login
{
	[ActionInfo(RequestType.FirstSync, typeof(ResponseFirstSync), ActionInfoOption.Default)]
	public class FirstSyncAction : ActionBase
	{
		public string ProfileUrl { get; set; }
		public string DeviceToken { get; set; }

		public FirstSyncAction(BaseSessionContext context, string profileUrl, string deviceToken)
			: base(context)
		{
			this.ProfileUrl = profileUrl;
			this.DeviceToken = deviceToken;
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() { return Types.ResultType.RunOnServer; }
	}
}
