/*
 * Restocks a fruit tree that has reached its top level. Execute requires the tree to exist and its
 * Level to be at or above GetFruitTreeMaxLevel, and it finds the first item tied to the tree's
 * facility. It then sets Level to one below the top, restarts the production time, and adds as
 * many copies of the fruit as IntParams gives for that level.
 */
#region Using Directives

using System;

using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Util;

#endregion

namespace Melvator.GameAction.FruitTree
{
    [ActionInfo(RequestType.FruitTree_Revive, typeof(ResponseBase))]
    public class FruitTreeReviveAction : ActionBase
    {
        #region Constructors

        public FruitTreeReviveAction(
            BaseSessionContext context, 
            string objectId) : base(context)
        {
            this.ObjectId = objectId;
        }
        #endregion

        #region Properties

        public string ObjectId { get; set; }

        #endregion

        #region Methods

        public override ResponseBase Execute()
        {
            FacilityModel treeModel;
            ResponseBase response = new ResponseBase();
            if (!this.Context.User.Facility.TryGetValue(ObjectId, out treeModel)) {
                return ResultType.NotExistsData;
            }
            int top = treeModel.GetFruitTreeMaxLevel();
            if (treeModel.Level < top) {
                return ResultType.Invalid;
            }
            // Items are linked to the tree through FacilityId, and if no item matches, nothing is
            // changed.
            ItemData item = ConstData.Instance.Item.Find((ItemData x) =>
            {
                return x.FacilityId.Equals(treeModel.DataId);
            });
            if (item == null) {
                return ResultType.NotExistsData;
            }
            treeModel.ProducingAt = Timer.GetTimestamp();
            // Dropping to top minus one lets FruitTreeGatherAction pick this batch and raise the
            // level back to the top, where restocking stops again.
            treeModel.Level = top - 1;
            for (int amount = ConstData.Instance.Facility[treeModel.DataId].IntParams[treeModel.Level]; amount > 0; amount--) {
                treeModel.Producing.Add(item.Id);
            }
            response.Result = ResultType.OK;
            return response;
        }
        #endregion
    }
}
