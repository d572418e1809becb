/*
 * Requests a shop extension and takes no parameters. Execute returns RunOnServer, and the
 * registered response is a ResponseUserShopList.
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
    [ActionInfo(RequestType.UserShop_Extend, typeof(ResponseUserShopList), ActionInfoOption.Default)]
    public class UserShopExtendAction : ActionBase
    {
        public UserShopExtendAction(BaseSessionContext context) : base(context) { }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
