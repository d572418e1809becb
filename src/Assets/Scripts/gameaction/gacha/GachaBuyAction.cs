/*
 * Buys a single gacha draw, described by a GachaBuyType and a data id, under Gacha_Buy with
 * ResponseGachaBuy as the response. Execute changes no local state and returns
 * ResultType.RunOnServer under the RunOnServer(EmptyClient) attribute.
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
    [ActionInfo(RequestType.Gacha_Buy, typeof(ResponseGachaBuy))]
    public class GachaBuyAction : ActionBase
    {
        #region Constructors

        public GachaBuyAction(
            BaseSessionContext context, 
            GachaBuyType type, 
            string dataId)
            : base(context)
        {
            this.Type = type;
            this.DataId = dataId;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Kind of purchase passed with the request.
        /// </summary>
        public GachaBuyType Type { get; set; }

        public string DataId { get; set; }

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
