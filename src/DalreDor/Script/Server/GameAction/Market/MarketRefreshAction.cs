using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Util;
using Melvator.Farm;

namespace Melvator.GameAction.Market
{
	[ActionInfo(RequestType.Market_Refresh, typeof(ResponseMarketList), ActionInfoOption.Default)]
	public class MarketRefreshAction : ActionBase
	{
		/// <summary>
		/// The client's cash figure is only carried. Execute never reads it.
		/// </summary>
		public int ClientCashAmount { get; set; }

		public MarketRefreshAction(BaseSessionContext context, int clientCashAmount) : base(context)
		{
			ClientCashAmount = clientCashAmount;
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() { return Types.ResultType.RunOnServer; }
	}
}
