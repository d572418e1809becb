namespace Melvator.Data {
    /// <summary>
    /// 難易度のパターンデータ
    /// </summary>
    public class BoardQuestDifficultyData
    {	
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// プレイヤーのレベル
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 難易度最小
        /// </summary>
        public int MinDifficulty {get;set;}

        /// <summary>
        /// 難易度最大
        /// </summary>
        public int MaxDifficulty {get;set;}
    }
}
