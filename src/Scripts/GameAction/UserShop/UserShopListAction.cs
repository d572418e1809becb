/*
 * Requests the shop list of the user given by VisitingUserId. Execute makes no local change and
 * returns RunOnServer, and the response is registered as ResponseUserShopList.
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
    [ActionInfo(RequestType.UserShop_List, typeof(ResponseUserShopList), ActionInfoOption.Default)]
    public class UserShopListAction : ActionBase
    {
        public string VisitingUserId { get; set; }

        public UserShopListAction(BaseSessionContext context, string visitingUserId) : base(context)
        {
            this.VisitingUserId = visitingUserId;
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
