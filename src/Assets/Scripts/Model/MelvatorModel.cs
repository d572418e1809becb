/*
 * Per-facility state: level, experience, energy and a timed action, saved as JSON. A new instance
 * from the full constructor starts at level 1 with zero exp and energy, Idle, and empty Queue and
 * Reward lists. StartAction sets the state and finish time, CheckCoolDown compares a time against
 * that finish time, and EndAction returns to Idle and clears FinishAt and Reward. Exp and energy
 * gains are capped by a maximum the caller supplies. CheckFullExp reads the level table in
 * ConstData.Instance.Qltons for this DataId. Properties with a DefaultValue plus
 * DefaultValueHandling.Ignore are left out of the JSON while they hold that default.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Melvator.Data;
using Melvator.Struct;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Melvator.Model
{
    public class MelvatorModel
    {
        public MelvatorModel()
        {
        }

        public MelvatorModel(long now, long finishAt, string dataId, string locale)
        {
            Level = 1;
            Exp = 0;
            Energy = 0;

            DataId = dataId;
            Name = L.Facility(dataId);
            State = MelvatorState.Idle;
            FinishAt = finishAt;
            CreatedAt = now;
            Queue = new List<DataInfo>();
            Reward = new List<DataInfo>();
            ActionCount = 0;
        }

        /// <summary>
        /// Level, Exp, Energy and Name have no DefaultValue attributes, so Newtonsoft writes them
        /// every time, even when they are zero.
        /// </summary>
        public ObscuredInt Level { get; set; }
        public ObscuredInt Exp { get; set; }
        public ObscuredInt Energy { get; set; }
        public ObscuredString Name { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string DataId { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public MelvatorState State { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long FinishAt { get; set; }

        /// <summary>
        /// With Ignore, a CreatedAt of 0 is left out of the JSON and reads back as the default 0.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public long CreatedAt { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<DataInfo> Queue { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<DataInfo> Reward { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(0)]
        public int ActionCount { get; set; }

        public void StartAction(MelvatorState state, long finishAt)
        {
            State = state;
            FinishAt = finishAt;
        }

        /// <summary>
        /// Setting Reward to null matches its DefaultValue(null), so after this call Reward is left
        /// out of the JSON. Code that reads Reward must handle null.
        /// </summary>
        public void EndAction()
        {
            State = MelvatorState.Idle;
            FinishAt = 0;
            Reward = null;
        }

        /// <summary>
        /// Only the upper bound is enforced: with Exp 90, exp 20 and maxExp 100, Exp ends at 100. A
        /// negative exp can push Exp below zero.
        /// </summary>
        public void EarnExp(int exp, int maxExp)
        {
            Exp += exp;
            if (Exp > maxExp) Exp = maxExp;
        }

        /// <summary>
        /// Resets Exp to 0 without checking CheckFullExp. The caller decides when a level-up is
        /// allowed.
        /// </summary>
        public void EarnLevel()
        {
            ++Level;
            Exp = 0;
        }

        /// <summary>
        /// Same cap rule as EarnExp: with Energy 8, energy 5 and maxEnergy 10, Energy ends at 10.
        /// </summary>
        public void EarnEnergy(int energy, int maxEnergy)
        {
            Energy += energy;
            if (Energy > maxEnergy) Energy = maxEnergy;
        }

        public bool CheckSpendEnergy(int energy)
        {
            return Energy >= energy;
        }

        /// <summary>
        /// Clamps at zero instead of failing. Energy 3 minus 5 gives 0, so callers should call
        /// CheckSpendEnergy first when a shortfall must block the action.
        /// </summary>
        public void SpendEnergy(int energy)
        {
            Energy -= energy;
            if (Energy < 0) Energy = 0;
        }

        /// <summary>
        /// Because EndAction sets FinishAt to 0, an idle facility passes this check for any now of
        /// 0 or more.
        /// </summary>
        public bool CheckCoolDown(long now)
        {
            return now >= FinishAt;
        }

        /// <summary>
        /// Returns false when the table has no rows for this DataId, no row for the current level,
        /// or no row for level+1, so a facility at the top level never counts as full. Otherwise it
        /// compares Exp with the current level's Exp threshold. Example: at level 2 with a
        /// threshold of 50 and a level-3 row present, Exp 50 returns true.
        /// </summary>
        public bool CheckFullExp()
        {
            var allLevelData = ConstData.Instance.Qltons.FindAll(x => x.DataId == DataId);
            if (allLevelData == null || allLevelData.Count <= 0)
            {
                return false;
            }

            var currentLevelData = allLevelData.Find(x => x.Level == Level);
            if (currentLevelData == null)
            {
                return false;
            }

            var nextLevelData = allLevelData.Find(x => x.Level == Level + 1);
            if (nextLevelData == null)
            {
                return false;
            }

            return Exp >= currentLevelData.Exp;
        }
    }

}
