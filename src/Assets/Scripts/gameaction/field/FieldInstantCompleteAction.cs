/*
 * Finishes a growing field crop early for the session's user and charges cash for the time left.
 * Execute reads the crop from the plot's Producing list and prices the larger of two values: the
 * remaining seconds reported by the client and the remaining seconds computed on the server. It
 * spends that cash when the price is above zero. It then moves the plot's start time back so the
 * crop reads as fully grown.
 */
#region Using Directives

using System;

using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

#endregion

namespace Melvator.GameAction.Field
{
    [ActionInfo(RequestType.Field_InstantComplete, typeof(ResponseBase))]
    public class FieldInstanceCompleteAction : ActionBase
    {
        #region Constructors

        public FieldInstanceCompleteAction(
            BaseSessionContext context, 
            string objectId,
            int clientRemains)
            : base(context)
        {
            this.ObjectId = objectId;
            this.ClientRemains = clientRemains;
        }

        #endregion

        #region Properties

        public string ObjectId { get; set; }
        
        public int ClientRemains { get; set; }

        #endregion
        
        #region Methods

        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();

            UserSchema user = this.Context.User;
            FacilityModel target = user.Facility[this.ObjectId];
            if (target.Producing == null || target.Producing.Count <= 0) {
                return ResultType.Invalid;
            }
            ItemData itemData;
            string method = target.Producing[0];
            if (!ConstData.Instance.Item.TryGetValue(method, out itemData)) {
                return ResultType.NotExistsData;
            }
            int clientRemains = this.ClientRemains;
            // If the client claims nothing remains while the server still sees the crop as
            // growing, the request is refused.
            if (clientRemains <= 0 && Timer.GetTimestamp() - target.ProducingAt < itemData.ProductionTime) {
                return ResultType.Invalid;
            }
            // Example: with ProducingAt 1000, ProductionTime 60 and now 1030, the server has 30
            // seconds left; a client value of 45 is larger, so 45 seconds are priced.
            int cash = Calculator.TimeToCashValue((int)Math.Max((long)clientRemains, target.ProducingAt + itemData.ProductionTime - Timer.GetTimestamp()));
            if (cash > 0) {
                if (!CashHelper.GetHelper().SpendCash(this.Context, cash, CashHelper.CashSpendType.FIELD_INST_COMP, itemData.Id)) {
                    return ResultType.NotEnoughCash;
                }
                user.EventSpendCurrency(this.GameObject, "10200000", cash);
            }
            // Subtracting twice ProductionTime pushes elapsed time past ProductionTime; in the
            // example ProducingAt becomes 880, so 150 seconds have elapsed against 60.
            target.ProducingAt -= (itemData.ProductionTime * 2);

            response.Result = ResultType.OK;
            return response;
        }
        #endregion
    }
}
