/*
 * Per-level settings for request quests: the reward count range, weights for how many reward kinds
 * appear, caps on vegetable, food, fruit and livestock product counts, and point weights.
 * ConstData loads these rows into AdvQuest.
 */
using System.Collections.Generic;

namespace Melvator.Data {
    /// <summary>
    /// 依頼クエストデータ
    /// </summary>
    public class AdvQuestData {
        public string Id { get; set; }              // ID
        public int Level { get; set; }              // レベル
        public int MinReward { get; set; }          // 報酬:最低数
        public int MaxReward { get; set; }          // 報酬:最大数
        public List<int> Cntprobability { get; set; }       // 報酬:種類数
        public int VegetableMaxCount { get; set; }  // 報酬:野菜の最大値
        public int FoodMaxCount { get; set; }       // 報酬:加工品の最大値
        public int FruitMaxCount { get; set; }      // 報酬:果物の最大値
        public int LivestockProductMaxCount { get; set; }   // 報酬:畜産物の最大値
        public List<int> MelvatorPointWeight { get; set; }     // 報酬:ポイントと同品目数の重み
    }
}
