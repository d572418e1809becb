/*
 * Carries an in-app purchase request: the product, its currency code and its price are held as
 * properties. Execute does no local work and returns the RunOnServer result, marked by a
 * RunOnServer attribute with the EmptyClient option.
 */
using UnityEngine;

using Melvator.Types;
using Melvator.Context;
using Melvator.Network;
using Melvator.Attribute;
using Melvator.Response;
using Melvator.Log;

namespace Melvator.GameAction.User
{
    [ActionInfo(RequestType.PurchaseProduct, typeof(ResponseBase), ActionInfoOption.Default)]
    public class PurchaseProductAction : ActionBase
    {
        public IAP.Product Product { get; set; }
        public string CurrencyCode { get; set; }
        public double Price { get; set; }

        public PurchaseProductAction(BaseSessionContext context, IAP.Product product, string currencyCode, double price)
            : base(context)
        {
            this.Product = product;
            this.CurrencyCode = currencyCode;
            this.Price = price;
        }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
