/*
 * Carries a listing of Quantity units of ItemID at Price into shop slot Index, with IsAdvertise as
 * a flag for advertising the listing. Execute makes no local change and returns RunOnServer, and
 * the registered response type is ResponseUserShopList.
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
    [ActionInfo(RequestType.UserShop_Sell, typeof(ResponseUserShopList), ActionInfoOption.Default)]
    public class UserShopSellAction : ActionBase
    {
        public int Index { get; set; }
        public string ItemID { get; set; }
        public int Quantity { get; set; }
        public int Price { get; set; }
        public bool IsAdvertise { get; set; }

        public UserShopSellAction(BaseSessionContext context, int index, string itemID, int quantity, int price, bool isAdvertise) : base(context)
        {
            this.Index = index;
            this.ItemID = itemID;
            this.Quantity = quantity;
            this.Price = price;
            this.IsAdvertise = isAdvertise;
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
