/*
 * Removes a fruit tree from the user's farm at the cost of one item. Execute reads the facility
 * data from the request's DataId and requires at least one of the item named in StrParams[0]. It
 * grants IntParams[0] experience, spends one of that item, and then deletes the object from the
 * Facility map.
 */
#region Using Directives

using System.Collections.Generic;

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

namespace Melvator.GameAction.FruitTree
{
    [ActionInfo(RequestType.FruitTree_Destroy, typeof(ResponseBase))]
    public class FruitTreeDestroyAction : ActionBase
    {
        #region Constructors

        public FruitTreeDestroyAction(
            BaseSessionContext context, 
            string objectId,
            string dataId)
            : base(context)
        {
            this.ObjectId = objectId;
            this.DataId = dataId;
        }

        #endregion

        #region Properties

        public string ObjectId { get; set; }

        public string DataId { get; set; }

        #endregion

        #region Methods

        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();

            UserSchema user = this.Context.User;
            // item consume
            FacilityData data = ConstData.Instance.Facility[this.DataId];
            string itemId = data.StrParams[0];
            if (user.GetItemCount(itemId) == 0) {
                return ResultType.NotEnoughItem;
            }
            // exp earn
            response.EarnedLevel = this.Context.User.EarnExp(data.IntParams[0], this.Context, response, false);

            // The item is spent only after experience is granted, and the response's EarnedLevel
            // holds the levels gained.
            user.SpendItem(itemId, 1);
            user.EventSpendItem(this.GameObject, itemId, 1);
            user.Facility.Remove(this.ObjectId);

            response.Result = ResultType.OK;
            return response;
        }
        #endregion
    }
}
