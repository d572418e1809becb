/*
 * Gathers the event configuration tables into one shared object reached through Instance. The
 * private constructor fills each table property with JsonStore.Load for its row type, and Instance
 * returns the Value of a Util.Lazy wrapper held in a static field. ReloadInstance puts a new
 * wrapper into that field, so reads after it get a newly built object.
 */
using System;
using UnityEngine;

using Melvator.Util;

namespace Melvator.Data
{
    public class EventConstData
    {
        private EventConstData()
        {
            HarvestSetting = JsonStore.Load<HarvestSettingData>();
            HarvestEPReward = JsonStore.Load<HarvestEPRewardData>();
            HarvestRankReward = JsonStore.Load<HarvestRankRewardData>();
            HarvestCountBonus = JsonStore.Load<HarvestCountBonusData>();
            HarvestBoostDeco = JsonStore.Load<HarvestBoostDecoData>();
            CoworkSetting = JsonStore.Load<CoworkSettingData>();
            CoworkReward = JsonStore.Load<CoworkRewardData>();
            EventNewYearWeight = JsonStore.Load<EventNewYearWeightData>();
        }

        /// <summary>
        /// Not readonly because ReloadInstance swaps this field; code that kept an earlier Instance
        /// keeps pointing at the old object and its tables.
        /// </summary>
        private static Util.Lazy<EventConstData> instance = new Util.Lazy<EventConstData>();
        public static EventConstData Instance
        {
            get => instance.Value;
        }

        // 全イベント：収穫祭ボーナス設定
        public JsonStore<HarvestSettingData> HarvestSetting { get; set; }
        // 全イベント：EP交換リスト
        public JsonStore<HarvestEPRewardData> HarvestEPReward { get; set; }
        // 全イベント：ランキング報酬リスト
        public JsonStore<HarvestRankRewardData> HarvestRankReward { get; set; }
        // 全イベント：カウントボーナス設定
        public JsonStore<HarvestCountBonusData> HarvestCountBonus { get; set; }
        // 全イベント：家具ブースト設定
        public JsonStore<HarvestBoostDecoData> HarvestBoostDeco { get; set; }
        // 全イベント：協力会設定
        public JsonStore<CoworkSettingData> CoworkSetting { get; set; }
        // 全イベント：協力会報酬リスト
        public JsonStore<CoworkRewardData> CoworkReward { get; set; }

        // 全イベント：新年ガチャウェイトテーブル
        public JsonStore<EventNewYearWeightData> EventNewYearWeight { get; set; }


        public static void ReloadInstance(bool lazy = true)
        {
            var tmp = new Util.Lazy<EventConstData>();
            if (!lazy)
            {
                // When lazy is false, Value is read before the swap, so the new tables are
                // obtained here rather than on the next Instance read; tmp2 itself is not used.
                var tmp2 = tmp.Value;
            }
            instance = tmp;
        }
    }
}
