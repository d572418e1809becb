/*
 * Removes one placed obstacle from a grid cell, consuming one unit of a material and granting
 * experience. The obstacle id is split on '_', and its first part keys the Facility table. That
 * row's StrParams[0] names the material and its IntParams[0] gives the experience. Every check
 * runs before the obstacle is removed or the item spent, so a failed request changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Log;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Obstacle
{
    [ActionInfo(RequestType.Obstacle_Destroy, typeof(ResponseBase))]
    public class ObstacleDestroyAction : ActionBase
    {
        /// <summary>
        /// DataId groups obstacles of one kind; Col and Row pick which placed instance of that kind
        /// is destroyed.
        /// </summary>
        public ObstacleDestroyAction(BaseSessionContext context, string dataId, int col, int row) : base(context) { DataId = dataId; Col = col; Row = row; }
        public string DataId { get; set; }
        public int Col { get; set; }
        public int Row { get; set; }

        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();
            var user = Context.User;

            // Positions are stored as (Col, Row) pairs inside each DataId's collection, so the
            // same pair is used for the lookup here and the removal later.
            var position = new KeyValuePair<int, int>(Col, Row);
            if (user.Obstacles == null || !user.Obstacles.ContainsKey(DataId) || !user.Obstacles[DataId].Contains(position))
            {
                return ResultType.NotExistsModel;
            }

            // Only the text before the first '_' becomes the facility key; an id with no '_' uses
            // the whole string.
            var split = DataId.Split('_');
            FacilityData facilityData;
            // Both parameter lists need at least one entry because index 0 of each is read below.
            if (!ConstData.Instance.Facility.TryGetValue(split[0], out facilityData) || facilityData.StrParams == null || facilityData.StrParams.Count <= 0 || facilityData.IntParams == null || facilityData.IntParams.Count <= 0)
            {
                return ResultType.NotExistsData;
            }

            // The cell is checked as a 1x1 footprint against the facility row; failure stops
            // before anything is spent.
            if (!user.IsLandable(Col, Row, 1, 1, null, facilityData))
            {
                return ResultType.NotAvailableArea;
            }

            string materialId = facilityData.StrParams[0];
            if (!user.CheckSpendItem(materialId, 1))
            {
                return ResultType.NotEnoughItem;
            }

            user.Obstacles[DataId].Remove(position);

            string itemId = materialId;
            // The count is read before spending so the material log can record before, the -1
            // change and after.
            var beforeCount = user.GetItemCount(itemId);
            user.SpendItem(materialId, 1);
            user.EventSpendItem(GameObject, materialId, 1);

            var detail = string.Format("ObstacleDestroy {0} ({1},{2})", split[0], Col, Row);
            Logger.Instance.WriteRdbChangeMaterialLog(Context, itemId, beforeCount, -1, user.GetItemCount(itemId), detail);

            // EarnExp's return value becomes EarnedLevel in the response.
            response.EarnedExp = facilityData.IntParams[0];
            response.EarnedLevel = user.EarnExp(response.EarnedExp, Context, response, false);
            // Mission progress is keyed by the facility id, not the full DataId.
            user.CheckMission(Types.MissionType.DestroyObstacle, split[0], 1);
            response.Result = ResultType.OK;

            return response;
        }
    }
}
