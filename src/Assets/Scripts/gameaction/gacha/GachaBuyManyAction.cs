/*
 * Buys multiple gacha draws in one request under Gacha_BuyMany, with ResponseGachaBuyMany as the
 * response. The request carries a GachaBuyType and a gacha id. Execute changes no local state and
 * returns ResultType.RunOnServer under the RunOnServer(EmptyClient) attribute.
 */
#region Using Directives

using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

#endregion

namespace Melvator.GameAction.Gacha
{
    [ActionInfo(RequestType.Gacha_BuyMany, typeof(ResponseGachaBuyMany))]
    public class GachaBuyManyAction : ActionBase
    {
        #region Constructors

        public GachaBuyManyAction(
            BaseSessionContext context, 
            GachaBuyType type, 
            string gachaId)
            : base(context)
        {
            this.Type = type;
            this.GachaId = gachaId;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Kind of purchase passed with the request.
        /// </summary>
        public GachaBuyType Type { get; set; }

        public string GachaId { get; set; }

        #endregion

        #region Methods

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
        #endregion
    }
}
