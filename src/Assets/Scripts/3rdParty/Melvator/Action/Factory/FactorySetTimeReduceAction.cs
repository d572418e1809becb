/*
 * Links a decoration to a factory by copying a percentage from the decoration's data onto the
 * factory, or removes the deco's link when no factory id is given. The link is kept on both sides:
 * the deco stores the factory's object id in TimeReduceFacilityObjectId, and the factory stores
 * the deco's id in TimeReduceDecoObjectId and the percent in TimeReducePercent. All checks run
 * before any field changes. Both the factory the deco was linked to and the new factory must have
 * no jobs still running.
 */
using System;

using Melvator.Attribute;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Context;

namespace Melvator.GameAction.Factory
{
    [ActionInfo(RequestType.Factory_SetTimeReduce, typeof(ResponseBase))]
    public class FactorySetTimeReduceAction : ActionBase
    {
        public FactorySetTimeReduceAction(BaseSessionContext context, string decoObjectId, string factoryObjectId)
            : base(context)
        {
            DecoObjectId = decoObjectId;
            FactoryObjectId = factoryObjectId;
        }

        public string DecoObjectId { get; set; }
        public string FactoryObjectId { get; set; }

        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();

            // A deco id is required. An empty factory id is allowed and means the deco is only
            // unlinked.
            if (string.IsNullOrEmpty(DecoObjectId))
            {
                return ResultType.Invalid;
            }

            if (this.Context.User.Facility.ContainsKey(DecoObjectId) == false)
            {
                return ResultType.NotExistsModel;
            }

            if (string.IsNullOrEmpty(FactoryObjectId) == false)
            {
                if (this.Context.User.Facility.ContainsKey(FactoryObjectId) == false)
                {
                    return ResultType.NotExistsModel;
                }
            }

            var deco = this.Context.User.Facility[DecoObjectId];

            Melvator.Data.FacilityData dataDeco;
            // Only Landmarks, or SRare decorations with at least one IntParams value, qualify;
            // anything else returns NotExistsData.
            if (ConstData.Instance.Facility.TryGetValue(deco.DataId, out dataDeco) == false ||
                ((dataDeco.Rank != Deco_Rank.SRare || dataDeco.IntParams == null || dataDeco.IntParams.Count <= 0) && dataDeco.DecoType != DecoType.Landmark))
            {
                return ResultType.NotExistsData;
            }

            Melvator.Model.FacilityModel factory = null;

            if (string.IsNullOrEmpty(FactoryObjectId) == false)
            {
                factory = this.Context.User.Facility[FactoryObjectId];

                // Only jobs that are still running block the change; finished jobs waiting to be
                // gathered do not count.
                int completedCount = factory.GetCompletedCount(this.Context.User);
                int producing = factory.Producing.Count - completedCount;

                if (producing > 0)
                {
                    return ResultType.NotEmpty;
                }

                Melvator.Data.FacilityData dataFactory;
                // Only First-track factories can take a deco. A factory with no table data skips
                // this check.
                if (ConstData.Instance.Facility.TryGetValue(factory.DataId, out dataFactory))
                {
                    if (dataFactory.Track != FactoryTrackType.First)
                    {
                        return ResultType.NotFactory;
                    }
                }
            }

            // reset old facility
            Melvator.Model.FacilityModel oldFactory = null;
            // The factory this deco is linked to now must also have no running jobs, because its
            // percent is cleared below. An id that no longer exists in the user's facilities
            // returns NotExistsData.
            if (string.IsNullOrEmpty(deco.TimeReduceFacilityObjectId) == false)
            {
                if (this.Context.User.Facility.ContainsKey(deco.TimeReduceFacilityObjectId) == false)
                {
                    return ResultType.NotExistsData;
                }

                oldFactory = this.Context.User.Facility[deco.TimeReduceFacilityObjectId];

                int completedCount = oldFactory.GetCompletedCount(this.Context.User);
                int producing = oldFactory.Producing.Count - completedCount;

                if (producing > 0)
                {
                    return ResultType.NotEmpty;
                }
            }

            // The old link is cleared only after every check has passed, so a rejected request
            // leaves it in place.
            if (oldFactory != null)
            {
                oldFactory.TimeReduceDecoObjectId = string.Empty;
                oldFactory.TimeReduceFacilityObjectId = string.Empty;
                oldFactory.TimeReducePercent = 0;
            }

            if (factory != null)
            {
                // If the new factory already carries a different deco, that deco's link is
                // cleared, but only when that deco really points at this factory.
                if (string.IsNullOrEmpty(factory.TimeReduceDecoObjectId) == false &&
                    factory.TimeReduceDecoObjectId != this.DecoObjectId &&
                    this.Context.User.Facility.ContainsKey(factory.TimeReduceDecoObjectId))
                {
                    var prevDeco = this.Context.User.Facility[factory.TimeReduceDecoObjectId];
                    if (prevDeco.TimeReduceFacilityObjectId == FactoryObjectId)
                    {
                        prevDeco.TimeReduceFacilityObjectId = string.Empty;
                    }
                }

                factory.TimeReduceDecoObjectId = this.DecoObjectId;
                factory.TimeReduceFacilityObjectId = string.Empty;
                // The percent is the first IntParams value; a Landmark without params gives 0.
                factory.TimeReducePercent = dataDeco.IntParams == null || dataDeco.IntParams.Count <= 0 ? 0 : dataDeco.IntParams[0];
            }

            // set new facility
            deco.TimeReduceDecoObjectId = string.Empty;
            deco.TimeReduceFacilityObjectId = FactoryObjectId;
            deco.TimeReducePercent = 0;

            response.Result = ResultType.OK;
            return response;
        }
    }
}
