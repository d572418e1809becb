using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Event
{
    /// <summary>
    /// Trades the cash-shop bonus tickets of the cash-shop event for its reward: the server checks the open event, takes the
    /// tickets and puts the reward (CashShopEventRewardId, a random box for a Various reward) in the gift box; the earned
    /// items come back in EventEarnedItem.
    /// </summary>
    [ActionInfo(RequestType.CashShop_GetReward, typeof(ResponseBase))]
    public class CashShopGetRewardAction : ActionBase
    {
        public CashShopGetRewardAction(BaseSessionContext context, string locale)
            : base(context)
        {
            this.Locale = locale;
        }

        /// <summary>
        /// The player's locale, for the gift box message.
        /// </summary>
        public string Locale { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
