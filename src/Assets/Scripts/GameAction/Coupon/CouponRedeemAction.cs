using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.Coupon
{
    /// <summary>
    /// Redeems a coupon code: the server checks the code and puts its reward in the gift box.
    /// </summary>
    [ActionInfo(RequestType.Coupon_Redeem, typeof(ResponseGiftBoxList))]
    public class CouponRedeemAction : ActionBase
    {
        public CouponRedeemAction(BaseSessionContext context, string code)
            : base(context)
        {
            this.Code = code;
        }

        /// <summary>
        /// The coupon code the player typed.
        /// </summary>
        public string Code { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
