/*
 * Places a new fruit tree for the session's user. Execute first validates the facility data, the
 * footprint at the requested cell and the purchase itself. It then builds a FacilityModel stamped
 * with the current time and fills its Producing list with the tree's fruit item. Next it advances
 * two missions and runs the shared facility purchase step. Last, it adds the model to the user's
 * Facility map under a newly issued object id.
 */
#region Using Directives

using System.Collections.Generic;

using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.GameAction.Facility;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

#endregion

namespace Melvator.GameAction.FruitTree
{
    [ActionInfo(RequestType.FruitTree_Buy, typeof(ResponseFacility))]
    public class FruitTreeBuyAction : ActionBase
    {
        #region Constructors

        public FruitTreeBuyAction(
            BaseSessionContext context, 
            string dataId, 
            bool rotate, 
            int col, 
            int row)
            : base(context)
        {
            this.DataId = dataId;
            this.Rotate = rotate;
            this.Col = col;
            this.Row = row;
        }

        #endregion

        #region Properties

        public string DataId { get; set; }

        public bool Rotate { get; set; }

        public int Col { get; set; }

        public int Row { get; set; }

        #endregion

        #region Methods

        public override ResponseBase Execute()
        {
            if (!ConstData.Instance.Facility.ContainsKey(this.DataId)) {
                return ResultType.NotExistsData;
            }
            FacilityData data = ConstData.Instance.Facility[this.DataId];
            int colSize = data.ColSize;
            int rowSize = data.RowSize;
            // Rotation swaps the footprint, so a 2 by 3 tree occupies 3 by 2 cells.
            if (this.Rotate) {
                colSize = data.RowSize;
                rowSize = data.ColSize;
            }
            UserSchema user = this.Context.User;
            if (!user.IsLandable(this.Col, this.Row, colSize, rowSize, string.Empty, data)) {
                return ResultType.NotLandable;
            }
            // Any purchase result other than OK is passed back unchanged.
            ResultType checkBuyFacility = user.CheckBuyFacility(DataId);
            if (checkBuyFacility != ResultType.OK) {
                return checkBuyFacility;
            }

            // response
            ResponseFacility response = new ResponseFacility();
            // The id is issued first so that BuyProcess and the final map insert use the same key.
            response.objectId = user.NewFacilityObjectId();

            // model
            FacilityModel model = new FacilityModel() {
                DataId = this.DataId,
                Rotate = this.Rotate
            };
            model.SetColRow(this.Col, this.Row, true);
            long now = Timer.GetTimestamp();
            model.CreateAt = now;
            model.ProducingAt = now;
            model.Activate();
            // Only the first item whose FacilityId matches the tree is used, and it is added
            // IntParams[Level] times; a value of 3 gives three pending fruits, and no matching
            // item leaves Producing empty.
            foreach(KeyValuePair<string, ItemData> kv in ConstData.Instance.Item){
                if (kv.Value.FacilityId != DataId) {
                    continue;
                }
                for(int i=0;i<ConstData.Instance.Facility[DataId].IntParams[model.Level];i++){
                    model.Producing.Add(kv.Key);
                }
                break;
            }

            // mission check
            user.CheckMission(MissionType.FacilityCount, DataId, 1);
            user.CheckMission(MissionType.FruitTreeBuy, DataId, 1);

            // process
            FacilityBuyAction.BuyProcess(this.Context, this.DataId, response.objectId, this.GameObject);

            // update
            user.Facility.Add(response.objectId, model);
            response.Result = ResultType.OK;
            return response;
        }
        #endregion
    }
}
