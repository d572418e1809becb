/*
 * Buys one upgrade step for a factory type. It finds the user's facility for a data id, checks
 * that the chosen upgrade is allowed, and charges up to five jewel materials from the cost-table
 * row for the current TotalLevel. It then raises that upgrade's level on every facility with the
 * same data id. State is shared through the session user (facilities, materials) and the static
 * ConstData tables. Materials are spent and levels raised only after every check has passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.GameAction;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Facility
{
    [ActionInfo(RequestType.Facility_Upgrade, typeof(ResponseBase))]
    public class FacilityUpgradeAction : ActionBase
    {
        public FacilityUpgradeAction(BaseSessionContext context, string dataId, FacilityUpgradeType upgradeType)
            : base(context)
        {
            DataId = dataId;
            UpgradeType = upgradeType;
        }

        public string DataId { get; set; }
        public FacilityUpgradeType UpgradeType { get; set; }

        public override ResponseBase Execute()
        {
            Melvator.Model.FacilityModel facility;
            ResponseBase response = new ResponseBase();
            UserSchema user = Context.User;

            // Upgrades are keyed by data id, not object id. GetFacilityObjectId picks the one
            // facility used for the checks and the cost lookup, and a null result means the user
            // owns none.
            string objectId = user.GetFacilityObjectId(DataId);
            if (objectId == null)
            {
                return ResultType.NotExistsModel;
            }

            if (user.Facility.TryGetValue(objectId, out facility) == false)
            {
                return ResultType.NotExistsModel;
            }

            // A missing UpgradeInfo is created here, before the data checks, so the TotalLevel and
            // per-type level reads below always have an object.
            if (facility.UpgradeInfo == null)
            {
                facility.UpgradeInfo = new Melvator.Struct.FacilityUpgradeInfo();
            }

            Melvator.Data.FacilityData facilityData;
            if (ConstData.Instance.Facility.TryGetValue(DataId, out facilityData) == false)
            {
                return ResultType.NotExistsData;
            }

            if (facilityData.Type != FacilityType.Factory)
            {
                return ResultType.Invalid;
            }

            // The Define.FishFarmId facility refuses every upgrade. FeedFactoryId and
            // FishFeedMillId refuse only IncreaseGameMoneyReward, and their other upgrade types go
            // on to the checks below.
            if (DataId == Define.FishFarmId)
            {
                return ResultType.Invalid;
            }
            if (DataId == Define.FeedFactoryId || DataId == Define.FishFeedMillId)
            {
                if (UpgradeType == FacilityUpgradeType.IncreaseGameMoneyReward)
                {
                    return ResultType.Invalid;
                }
            }

            Melvator.Data.SettingData setting;

            if (UpgradeType == FacilityUpgradeType.ReduceTime)
            {
                if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeTimeReduceUnlockLevel", out setting) == false)
                {
                    return ResultType.NotExistsData;
                }

                // A time-reduce level unlocks once per block of setting-sized total levels, using
                // integer division. With a setting of 5, TotalLevel 6 gives (6-1)/5 = 1, so
                // ReduceTimeLevel 0 may rise to 1. TotalLevel 5 gives 4/5 = 0, so the request is
                // refused.
                bool isValid = ((facility.UpgradeInfo.TotalLevel - 1) / int.Parse(setting.Value)) > facility.UpgradeInfo.ReduceTimeLevel;
                if (isValid == false)
                {
                    return ResultType.Invalid;
                }
            }
            else if (UpgradeType == FacilityUpgradeType.IncreaseSlot)
            {
                if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeSlotUnlockLevel", out setting) == false)
                {
                    return ResultType.NotExistsData;
                }

                // This uses the same unlock rule as time-reduce, with the slot setting and
                // IncreaseSlotLevel. The two reward upgrades have no such level gate.
                bool isValid = ((facility.UpgradeInfo.TotalLevel - 1) / int.Parse(setting.Value)) > facility.UpgradeInfo.IncreaseSlotLevel;
                if (isValid == false)
                {
                    return ResultType.Invalid;
                }
            }

            var materilals = new List<CountData>();
            // The cost row is matched on the facility's data id and its current TotalLevel.
            // FirstOrDefault returns null when no row matches, so a level with no cost row can't
            // be upgraded.
            var data = ConstData.Instance.FacilityUpgradeCost.Where(x => x.Value.DataId == facility.DataId && x.Value.Level == facility.UpgradeInfo.TotalLevel).Select(x => x.Value).FirstOrDefault();
            if (data == null)
            {
                return ResultType.NotExistsData;
            }

            // Each of the five jewel columns maps to its own fixed material id. Columns with a
            // count of zero or less are left out of the list.
            if (data.Jewel1 > 0)
            {
                materilals.Add(new CountData()
                {
                    DataId = "20602000",
                    Count = data.Jewel1
                });
            }

            if (data.Jewel2 > 0)
            {
                materilals.Add(new CountData()
                {
                    DataId = "20602010",
                    Count = data.Jewel2
                });
            }

            if (data.Jewel3 > 0)
            {
                materilals.Add(new CountData()
                {
                    DataId = "20602020",
                    Count = data.Jewel3
                });
            }

            if (data.Jewel4 > 0)
            {
                materilals.Add(new CountData()
                {
                    DataId = "20602030",
                    Count = data.Jewel4
                });
            }

            if (data.Jewel5 > 0)
            {
                materilals.Add(new CountData()
                {
                    DataId = "20602040",
                    Count = data.Jewel5
                });
            }

            // All materials are checked together before any are spent, so a shortage in one jewel
            // spends none of them.
            if (user.CheckMaterials(materilals) == false)
            {
                return ResultType.NotEnoughItem;
            }

            user.SpendMaterials(materilals, null, null);
            user.EventSpendMaterials(GameObject, materilals);

            // Levels are raised on every facility that shares this data id, not just the one found
            // above, so copies of the same factory keep the same upgrade levels. ToList collects
            // the matching entries before the loop changes them.
            var factorys = user.Facility.Where(x => x.Value.DataId == DataId).ToList();

            foreach (var factory in factorys)
            {
                // Other copies may not have an UpgradeInfo yet either, so each one gets one before
                // its level is raised.
                if (factory.Value.UpgradeInfo == null)
                {
                    factory.Value.UpgradeInfo = new Melvator.Struct.FacilityUpgradeInfo();
                }

                var upgradeInfo = factory.Value.UpgradeInfo;

                // Only the level matching UpgradeType is raised, by one.
                switch (UpgradeType)
                {
                    case FacilityUpgradeType.IncreaseGameMoneyReward:
                        upgradeInfo.IncreaseGameMoneyRewardLevel++;
                        break;
                    case FacilityUpgradeType.IncreaseExpReward:
                        upgradeInfo.IncreaseExpRewardLevel++;
                        break;
                    case FacilityUpgradeType.ReduceTime:
                        upgradeInfo.ReduceTimeLevel++;
                        break;
                    case FacilityUpgradeType.IncreaseSlot:
                        upgradeInfo.IncreaseSlotLevel++;
                        break;
                }
            }

            response.Result = ResultType.OK;
            return response;
        }
    }
}
