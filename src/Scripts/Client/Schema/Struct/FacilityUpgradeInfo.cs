/*
 * Holds the four upgrade levels of a facility and derives figures from them: a combined level, the
 * level or effect for one upgrade type, and which type rose between two snapshots. An effect
 * multiplies a level by an integer that SettingData returns for a per-type key, so effect values
 * depend on the loaded settings. GetUpgradedType treats this instance as the newer state and
 * compares it with an earlier copy passed in.
 */
using Melvator.Data;
using Melvator.Types;
using Melvator.Log;

namespace Melvator.Struct
{
    public class FacilityUpgradeInfo
    {
        /// <summary>
        /// The constructor sets each level to 0, and TotalLevel sums all four.
        /// </summary>
        public int IncreaseGameMoneyRewardLevel;
        public int IncreaseExpRewardLevel;
        public int ReduceTimeLevel;
        public int IncreaseSlotLevel;

        public FacilityUpgradeInfo ()
        {
            IncreaseGameMoneyRewardLevel = 0;
            IncreaseExpRewardLevel = 0;
            ReduceTimeLevel = 0;
            IncreaseSlotLevel = 0;
        }
        
        /// <summary>
        /// This is the sum of the four levels plus one. A facility with no upgrades reports 1, and
        /// levels 2, 1, 0 and 3 give 7.
        /// </summary>
        public int TotalLevel
        {
            get {
                return IncreaseGameMoneyRewardLevel + IncreaseExpRewardLevel + ReduceTimeLevel + IncreaseSlotLevel + 1;
            }
        }

        public int GetUpgradeLevel (FacilityUpgradeType type)
        {
            // Each listed type maps to its own level field.
            switch (type)
            {
            case FacilityUpgradeType.IncreaseGameMoneyReward:
                return IncreaseGameMoneyRewardLevel;
                
            case FacilityUpgradeType.IncreaseExpReward:
                return IncreaseExpRewardLevel;
                
            case FacilityUpgradeType.ReduceTime:
                return ReduceTimeLevel;
                
            case FacilityUpgradeType.IncreaseSlot:
                return IncreaseSlotLevel;
            }

            return IncreaseSlotLevel;
        }

        /// <summary>
        /// The fields are checked in a fixed order: money, exp, time, slot. The method returns the
        /// first type whose level is higher here than in before, so when several rose, only the
        /// earliest in that order is reported. Levels that are equal or lower are passed over.
        /// </summary>
        public FacilityUpgradeType GetUpgradedType (FacilityUpgradeInfo before)
        {
            if (before.IncreaseGameMoneyRewardLevel < IncreaseGameMoneyRewardLevel)
            {
                return FacilityUpgradeType.IncreaseGameMoneyReward;    
            }
            else if (before.IncreaseExpRewardLevel < IncreaseExpRewardLevel)
            {
                return FacilityUpgradeType.IncreaseExpReward;    
            }
            else if (before.ReduceTimeLevel < ReduceTimeLevel)
            {
                return FacilityUpgradeType.ReduceTime;    
            }
            else if (before.IncreaseSlotLevel < IncreaseSlotLevel)
            {
                return FacilityUpgradeType.IncreaseSlot;    
            }

            // This is reached when no level rose. The error is logged, and IncreaseGameMoneyReward
            // is returned anyway.
            Logger.Instance.LogError ("Facility Upgrade", "not upgraded");
            return FacilityUpgradeType.IncreaseGameMoneyReward;
        }

        /// <summary>
        /// The level for the type is multiplied by the integer that SettingData returns for that
        /// key. For example, level 4 with a setting value of 3 gives 12. A type not listed in the
        /// switch gives 0.
        /// </summary>
        public int GetUpgradeEffect (FacilityUpgradeType type)
        {
            switch (type)
            {
            case FacilityUpgradeType.IncreaseGameMoneyReward:
                return IncreaseGameMoneyRewardLevel * SettingData.GetSettingValueAsInteger ("FacilityUpgradeGameMoneyEffect", 3);
                
            case FacilityUpgradeType.IncreaseExpReward:
                return IncreaseExpRewardLevel * SettingData.GetSettingValueAsInteger ("FacilityUpgradeExpEffect", 3);
                
            case FacilityUpgradeType.ReduceTime:
                return ReduceTimeLevel * SettingData.GetSettingValueAsInteger ("FacilityUpgradeTimeReduceEffect", 2);
                
            case FacilityUpgradeType.IncreaseSlot:
                return IncreaseSlotLevel * SettingData.GetSettingValueAsInteger ("FacilityUpgradeSlotEffect", 1);
            }
          
            return 0;
        }
    }
}
