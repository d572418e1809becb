using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Util;
using Melvator.Response;

namespace Melvator.GameAction.Market
{
	[ActionInfo(RequestType.Market_BuySlot, typeof(ResponseBase), ActionInfoOption.Default)]
	public class MarketBuySlotAction : ActionBase
	{
		public MarketBuySlotAction(BaseSessionContext context) : base(context)
		{
		}

		/// <summary>
		/// Execute only returns RunOnServer and changes no local state.
		/// </summary>
		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute() { return Types.ResultType.RunOnServer; }
	}
}
