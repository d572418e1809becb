/*
 * Carries a request for shop slot AdSlotIndex together with the client's own ClientRemains value.
 * Execute returns RunOnServer without local changes, with ResponseUserShopList as the registered
 * response.
 */
using UnityEngine;

using Melvator.Types;
using Melvator.Context;
using Melvator.Network;
using Melvator.Attribute;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Data;
using Melvator.Model;
using Melvator.Util;

namespace Melvator.GameAction.UserShop
{
    [ActionInfo(RequestType.UserShop_ShortenTime, typeof(ResponseUserShopList), ActionInfoOption.Default)]
    public class UserShopShortenTimeAction : ActionBase
    {
        public int AdSlotIndex { get; set; }
        public int ClientRemains { get; set; }

        public UserShopShortenTimeAction(BaseSessionContext context, int adSlotIndex, int clientRemains) : base(context)
        {
            this.AdSlotIndex = adSlotIndex;
            this.ClientRemains = clientRemains;
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
