using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;

namespace Melvator.GameAction.Area
{
    /// <summary>
    /// Opens a new area of the farm: the area must be expandable (its bridge repaired), and the n-th expansion costs the
    /// materials of FarmAreaUnlock row n from its UnlockLevel on.
    /// </summary>
    [ActionInfo(RequestType.Area_Expand, typeof(ResponseBase))]
    public class AreaExpandAction : ActionBase
    {
        public AreaExpandAction(BaseSessionContext context, string areaId)
            : base(context)
        {
            this.AreaId = areaId;
        }

        /// <summary>
        /// The area to open.
        /// </summary>
        public string AreaId { get; set; }

        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();
            UserSchema user = this.Context.User;

            if (!user.IsExpandableArea(this.AreaId))
            {
                return ResultType.NotAvailableArea;
            }

            FarmAreaUnlockData unlock;
            if (!ConstData.Instance.FarmAreaUnlock.TryGetValue(user.Area.ExpandedAreas.Count + 1, out unlock) || unlock == null)
            {
                return ResultType.NotExistsData;
            }
            if (user.Info.Level < unlock.UnlockLevel)
            {
                return ResultType.UnlockLevel;
            }
            if (unlock.Materials != null)
            {
                if (!user.CheckMaterials(unlock.Materials))
                {
                    return ResultType.NotEnoughItem;
                }
                user.SpendMaterials(unlock.Materials, this.Context, string.Format("area_expand {0}", this.AreaId));
                user.EventSpendMaterials(this.GameObject, unlock.Materials);
            }

            user.Area.ExpandedAreas.Add(this.AreaId);
            user.CheckMission(MissionType.FarmExpand, this.AreaId, 1);

            response.Result = ResultType.OK;
            return response;
        }
    }
}
