/*
 * Carries a request to empty the shop slot at SlotIndex. Execute makes no local change and returns
 * RunOnServer, and the registered response type is ResponseUserShopList.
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
    [ActionInfo(RequestType.UserShop_Empty, typeof(ResponseUserShopList), ActionInfoOption.Default)]
    public class UserShopEmptyAction : ActionBase
    {
        public int SlotIndex { get; set; }

        public UserShopEmptyAction(BaseSessionContext context, int slotIndex) : base(context)
        {
            this.SlotIndex = slotIndex;
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
