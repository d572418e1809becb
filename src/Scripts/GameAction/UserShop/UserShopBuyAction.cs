/*
 * Carries a purchase from a friend's shop: the friend's user id, the slot index, the chosen slot
 * model and a LackGameMoney amount that defaults to 0. Execute does nothing locally and returns
 * RunOnServer, with ResponseUserShopList as the registered response type.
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
    [ActionInfo(RequestType.UserShop_Buy, typeof(ResponseUserShopList), ActionInfoOption.Default)]
    public class UserShopBuyAction : ActionBase
    {
        public string FriendUserId { get; set; }
        public int Index { get; set; }
        public UserShopModel SelectedSlot { get; set; }
        public int LackGameMoney { get; set; }

        public UserShopBuyAction(BaseSessionContext context, string friendUserId, int index, UserShopModel selectedSlot, int lackGameMoney = 0) : base(context)
        {
            this.FriendUserId = friendUserId;
            this.Index = index;
            this.SelectedSlot = selectedSlot;
            this.LackGameMoney = lackGameMoney;
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
