using System.Collections.Generic;

namespace Melvator.Data {
    /// <summary>
    /// 主人公クエスト(掲示板)報酬リストデータ
    /// </summary>
    public class BoardQuestLevelRewardData {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// クエストレベル
        /// 100 = 100%
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 最低獲得数
        /// </summary>
        public int MinReward { get; set; }

        /// <summary>
        /// 最大獲得量
        /// </summary>
        public int MaxReward { get; set; }

        /// <summary>
        /// 報酬品の基本量[float]
        /// </summary>
        public float RewardF { get; set; }

        /// <summary>
        /// 報酬数の割合
        /// </summary>
        public List<int> CntProbability { get; set; }

         /// <summary>
        /// 報酬候補の重み(フルセット：2%/ハーフセット：15%/単品：83%)[%]
        /// </summary>
        public List<int> ItemCandidateProbability { get; set; }

        /// <summary>
        /// 野菜の最大値 [-1]
        /// </summary>
        public int VegetableMaxCount{ get; set; }

        /// <summary>
        /// 加工品の最大値 [-1]
        /// </summary>
        public int FoodMaxCount{ get; set; }

        /// <summary>
        /// 果物の最大値 [-1]
        /// </summary>
        public int FruitMaxCount{ get; set; }

        /// <summary>
        /// 畜産品の最大値 [-1]
        /// </summary>
        public int LiveStockProductMaxCount{ get; set; }
		
		/// <summary>
		/// ゲーム内通貨の最低割合[%]
		/// </summary>
        public int GameMoneyMinRate{ get; set; }
		
		/// <summary>
		/// ゲーム内通貨の最大割合[%]
		/// </summary>
        public int GameMoneyMaxRate{ get; set; } 

        /// <summary>
        /// [自動発生]ポイントと品物数による出現重み。[同じ品物を何個獲得できるか]
        /// </summary>
        public List<int> MelvatorPointWeight { get; set; }
    }
}
