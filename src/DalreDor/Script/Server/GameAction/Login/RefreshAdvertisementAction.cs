/*
 * Carries an advertisement refresh request with a single instant-refresh flag; the class is named
 * RefreshAdvertisement, without the Action suffix used by the other classes. Execute returns the
 * RunOnServer result.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;

namespace Melvator.GameAction.Login
{
	[ActionInfo(RequestType.Advertisement_Refresh, typeof(ResponseRefreshAdvertisement), ActionInfoOption.Default)]
	public class RefreshAdvertisement : ActionBase
	{
		public bool IsInstantRefresh { get; set; }

		public RefreshAdvertisement(BaseSessionContext context, bool isInstantRefresh)
			: base(context)
		{
			this.IsInstantRefresh = isInstantRefresh;
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute()
		{
			return Types.ResultType.RunOnServer;
		}
	}
}
