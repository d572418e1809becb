namespace Melvator.Data {
    /// <summary>
    /// Settings for one cowork event. The four dates are raw strings, so every row must use one
    /// format for whatever parses them. By their labels they run teaser start, event start, event
    /// end, then result end.
    /// </summary>
    public class CoworkSettingData {

        /// <summary>
        /// プライマリーキー
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 開放条件レベル
        /// </summary>
        public int UnlockLevel { get; set; }

        /// <summary>
        /// イベント開始日時(アドベンチャー画面に表示される日時)
        /// </summary>
        public string TeaserStartDate { get; set; }

        /// <summary>
        /// イベント開始日時
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// イベント終了日時
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 最終結果日時
        /// </summary>
        public string ResultEndDate { get; set; }

        /// <summary>
        /// 皆に到達で地球値獲得
        /// </summary>
        public int AchieveGlobalEP { get; set; }

        /// <summary>
        /// 最終報酬表示用ストーリーのID
        /// </summary>
        public string StoryId { get; set; }

        /// <summary>
        /// アドベンチャー画面のNPC名前
        /// </summary>
        public string NpcName { get; set; }
    }
    
    /// <summary>
    /// イベント内報酬データ
    /// </summary>
    public class CoworkRewardData {

        /// <summary>
        /// プライマリーキー
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// クエストイベントID
        /// </summary>
        public int EventId { get; set; }

        /// <summary>
        /// クエスト報酬の種類
        /// </summary>
        public Types.CoworkRewardType EventRewardType { get; set; }

        /// <summary>
        /// 獲得個人EPが必要になる量
        /// </summary>
        public int NeedEP { get; set; }

        /// <summary>
        /// 動産種類
        /// </summary>
        public Types.ObjectType RewardType { get; set; }

        /// <summary>
        /// 産物ID
        /// </summary>
        public string RewardId { get; set; }

        /// <summary>
        /// 獲得数量
        /// </summary>
        public int RewardCount { get; set; }
    }
}
