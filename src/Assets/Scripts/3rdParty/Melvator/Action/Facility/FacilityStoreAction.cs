/*
 * Takes placed facilities off the map by marking them stored and resetting their grid position,
 * either one facility with a type check or many decorations at once. Both actions read the session
 * user's facility dictionary and the shared ConstData facility table, and change the facility
 * models in place. FacilityStoreAction checks a single id before changing it.
 * FacilityStoreAllAction either sweeps every facility and quietly skips the ones that don't
 * qualify, or checks a given id list in full before touching any entry, so one bad id leaves every
 * facility unchanged.
 */
using System;
using System.Collections.Generic;

using Melvator.Attribute;
using Melvator.Network;
using Melvator.Context;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Data;

namespace Melvator.GameAction.Facility
{
    [ActionInfo(RequestType.Facility_Store, typeof(ResponseBase))]
    public class FacilityStoreAction : ActionBase
    {
        public FacilityStoreAction(BaseSessionContext context, string objectId)
            : base(context)
        {
            ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();

            UserSchema user = Context.User;
            // The key check and the null check below are separate because a key can map to a null
            // model; both cases return NotExistsModel, which is converted implicitly into a
            // response.
            if (user.Facility.ContainsKey(ObjectId) == false)
            {
                return ResultType.NotExistsModel;
            }

            Melvator.Model.FacilityModel facilityModel = user.Facility[ObjectId];
            if (facilityModel == null)
            {
                return ResultType.NotExistsModel;
            }

            Melvator.Data.FacilityData facilityData;
            if (ConstData.Instance.Facility.TryGetValue(facilityModel.DataId, out facilityData) == false)
            {
                return ResultType.NotExistsData;
            }

            // Only three cases can be stored: any Deco, any Melvator, or a Factory on the Second
            // track whose build state is Idle. For example, a First-track factory, or a
            // Second-track one that isn't Idle, returns Invalid.
            bool isValid = (facilityData.Type == FacilityType.Deco
                || facilityData.Type == FacilityType.Melvator
                || (facilityData.Type == FacilityType.Factory && facilityData.Track == FactoryTrackType.Second && facilityModel.GetBuildState() == Model.FacilityState.Idle));
            if (isValid == false)
            {
                return ResultType.Invalid;
            }

            facilityModel.IsStored = true;
            // The stored flag and the (-1, -1) position are set together, so a stored facility no
            // longer keeps its old cell.
            facilityModel.SetColRow(-1, -1, true);

            response.Result = ResultType.OK;
            return response;
        }
    }

    [ActionInfo(RequestType.Facility_StoreAll, typeof(ResponseBase))]
    public class FacilityStoreAllAction : ActionBase
    {
        /// <summary>
        /// Leaving the id list at its default of null makes Execute use the sweep mode instead of
        /// the per-id mode.
        /// </summary>
        public FacilityStoreAllAction(BaseSessionContext context, List<string> objectIds = null)
            : base(context)
        {
            ObjectIds = objectIds;
        }

        public List<string> ObjectIds { get; set; }

        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();

            UserSchema user = Context.User;

            if (ObjectIds == null)
            {
                // The sweep never fails. Entries without table data, non-Deco types and facilities
                // that are already stored are skipped, so the result is OK even when nothing gets
                // stored.
                foreach (KeyValuePair<string, Melvator.Model.FacilityModel> kv in user.Facility)
                {
                    Melvator.Model.FacilityModel facility = kv.Value;

                    Melvator.Data.FacilityData data;
                    if (ConstData.Instance.Facility.TryGetValue(facility.DataId, out data) == false)
                    {
                        continue;
                    }

                    if (data.Type != FacilityType.Deco || facility.IsStored)
                    {
                        continue;
                    }

                    // SRare or Landmark decorations that are linked to a factory through
                    // TimeReduceFacilityObjectId stay in place. Unlinked ones are stored like any
                    // other decoration.
                    if (data.Rank == Deco_Rank.SRare || data.DecoType == DecoType.Landmark)
                    {
                        if (!string.IsNullOrEmpty(facility.TimeReduceFacilityObjectId))
                        {
                            continue;
                        }
                    }

                    facility.IsStored = true;
                    facility.SetColRow(-1, -1, true);
                }
            }
            else
            {
                // The first pass only checks. Every id must be non-null, map to a non-null model,
                // have table data and be a Deco. Returning at the first failure, before the second
                // loop runs, means a partly valid list stores nothing.
                for (int i = 0; i < ObjectIds.Count; i++)
                {
                    Melvator.Model.FacilityModel facility;
                    if (ObjectIds[i] == null || user.Facility.TryGetValue(ObjectIds[i], out facility) == false || facility == null)
                    {
                        return ResultType.NotExistsModel;
                    }

                    Melvator.Data.FacilityData data;
                    if (ConstData.Instance.Facility.TryGetValue(facility.DataId, out data) == false)
                    {
                        return ResultType.NotExistsData;
                    }

                    if (data.Type != FacilityType.Deco)
                    {
                        return ResultType.Invalid;
                    }
                }

                // The second pass can index the dictionary directly because the first pass proved
                // that each id exists. This path does not look at IsStored or the time-reduce link
                // the way the sweep does, and a repeated id is just stored again.
                for (int i = 0; i < ObjectIds.Count; i++)
                {
                    Melvator.Model.FacilityModel facility = user.Facility[ObjectIds[i]];
                    facility.IsStored = true;
                    facility.SetColRow(-1, -1, true);
                }
            }

            response.Result = ResultType.OK;
            return response;
        }
    }
}
