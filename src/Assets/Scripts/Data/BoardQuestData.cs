namespace Melvator.Data {
    /// <summary>
    /// [自動発生]長期稼働クエストシステム　
    /// </summary>
    public class BoardQuestData
    {
        /// <summary>
        /// ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// プレイヤーのレベル
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// レベル補正値
        /// 200 = 200%
        /// </summary>
        public int LevelOffset { get; set; }

        /// <summary>
        /// リロール最大回数
        /// </summary>
        public int RefreshMax { get; set; }

        /// <summary>
        /// とても簡単を出現確率[%]
        /// </summary>
        public int EasyProb { get; set; }

        /// <summary>
        /// 普通の出現確率[%]
        /// </summary>
        public int NormalProb { get; set; }

        /// <summary>
        /// 難しいの出現確率[%]
        /// </summary>
        public int HardProb { get; set; }

        /// <summary>
        /// Stored as a whole-number percent, so fractional percentages cannot be expressed here.
        /// </summary>
        public int QuantityPercent { get; set; }
    }
}
