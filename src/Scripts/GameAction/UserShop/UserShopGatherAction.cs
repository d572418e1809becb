/*
 * Requests gathering from the shop slot at Index. Execute makes no local change and returns
 * RunOnServer, registered with ResponseUserShopList as its response.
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
using Melvator.Helper;

namespace Melvator.GameAction.UserShop
{
    [ActionInfo(RequestType.UserShop_Gather, typeof(ResponseUserShopList), ActionInfoOption.Default)]
    public class UserShopGatherAction : ActionBase
    {
        public int Index { get; set; }

        public UserShopGatherAction(BaseSessionContext context, int index) : base(context)
        {
            this.Index = index;
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
