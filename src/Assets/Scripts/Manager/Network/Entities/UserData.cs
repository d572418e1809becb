using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Melvator.Context;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameEvent;
using Melvator.Helper;
using Melvator.Log;
using Melvator.Model;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Melvator.Schema
{
    /// <summary>
    /// ユーザーデータ構造定義
    /// </summary>
    public class UserSchema
    {
        /// <summary>
        /// ユーザーに紐づくセッションコンテキスト
        /// </summary>
        [JsonIgnore]
        public BaseSessionContext SessionContext;

        /// <summary>
        /// Builds an empty player record: counters are zero, models and most collections are
        /// created empty, and every slot where null means nothing is in progress is set to null.
        /// Members not assigned here keep their type defaults. ClientVersion is therefore 0, so
        /// EarnExp and EarnLevelUpBonus take their 11314-or-lower branches until it is set.
        /// Obstacles, GiftBoxItem, GiftCoinList, SocialInfo and UserId stay null, and IsLandable
        /// tests Obstacles for null before reading it.
        /// </summary>
        public UserSchema()
        {
            // A zero key, zero login counters and a zero last login time are the starting values
            // for a record that has not logged in yet.
            Key = 0L;
            LoginCount = 0;
            LoginCountToday = 0;
            LastLoginTime = 0L;
            IsLazyDownloadDone = false;
            // Info, Status, Recommend, CashDiscount and Area are created here. EarnExp,
            // EarnCurrency and the placement checks dereference Info, Status and Area without
            // testing them for null.
            Info = new UserInfoModel();
            Status = new UserStatusModel();
            Recommend = new RecommendModel();
            CashDiscount = new CashDiscountInfo();
            BoughtCashDiscountIds = new HashSet<int>();
            Area = new AreaModel();
            // Warehouse starts empty. Until entries are added, FindWarehouse returns null, and
            // CheckEarnItem and CheckSpendItem report false for every item.
            Warehouse = new Dictionary<string, WarehouseModel>();
            BoardQuest = new Dictionary<string, BoardQuestModel>();
            BoardQuestAuxiliary = new BoardQuestAuxiliaryInfo();
            // Facility maps keys issued by NewFacilityObjectId to placed or stored facility
            // models. FacilityCounter is not assigned here and starts at 0, so the first key
            // issued is "1".
            Facility = new Dictionary<string, FacilityModel>();
            // Achievement and AchievementDaily start empty. GetAchievement and GetAchievementDaily
            // add an entry the first time an id is looked up, so entries appear only for ids that
            // have been checked.
            Achievement = new Dictionary<string, AchievementModel>();
            AchievementDaily = new Dictionary<string, AchievementModel>();
            // Daily level 0 selects the daily achievements whose BeginLevel to EndLevel range
            // contains 0, in both CheckAchievementDaily and GetAchievementDailyTotal.
            AchievementDailyLevel = 0;
            WarehouseExpand = new Dictionary<string, int>();
            UserShopExpand = 0;
            UserShopExpandByFollow = 0;
            NpcRoadsideShop = new Dictionary<string, List<UserShopModel>>();
            SocialScoreUpdatedDay = 0;
            VisitedUserDaily = new List<string>();
            GachaDecoBuyCount = new Dictionary<string, Dictionary<string, int>>();
            GachaBuyManyCount = new Dictionary<string, int>();
            GachaBoughtInfos = new Dictionary<string, GachaBoughtInfo>();
            GachaDuplicationCheckList = new List<string>();
            GachaCompleteReward = new HashSet<string>();
            GatherCountOnToday = 0;
            EarnExpandMaterialCountOnToday = 0;
            EarnExpandMaterialCountByHappySecondsOnToday = 0;
            LastRefreshedDay = 0;
            this.TutorialStep = new Dictionary<int, int>();
            // Null here means no harvest, cowork, event quest, newbie event or adventure is in
            // progress. CheckEventQuest returns at once while EventQuestWeekly is null, and
            // CheckEventNewbie() creates EventNewbie only while it is still null.
            CurrentHarvest = null;
            CurrentCowork = null;
            EventQuest = null;
            EventQuestMonthly = null;
            EventQuestWeekly = null;
            EventNewbie = null;
            AdvQuest = null;
            GiftSendCountOnToday = 0;
            GiftBoxExchangeMaxCountPerDay = 0;
            HappySecondsBuyCountOnToday = 0;
            HappySecondsRemainCountOnToday = 0;
            HappySecondsTouchCountOnToday = new Dictionary<string, int>();
            RoadsideShopCountPerDay = new Dictionary<string, int>();
            // Quests starts empty. CreateQuest adds the first quest of each type, keyed by the
            // type name, once its unlock level and CheckPrevQuest allow it.
            Quests = new Dictionary<string, QuestModel>();
            NpcQuest = new List<NpcQuestModel>();
            InvitedKakaoUser = new Dictionary<string, long>();
            // The constructor sets 0, while the property's DefaultValue attribute is 1. Under
            // IgnoreAndPopulate, Json.NET writes 1 into the property when the member is missing
            // from the JSON, and omits the member on write when its value equals 1. A freshly
            // built object and a record read without this member therefore start from different
            // values.
            LoginRewardDay = 0;
            HasLoginReward = false;
            // The constructor picks NewUser, while the DefaultValue attribute names Normal. A
            // record deserialized without this member therefore gets Normal, and a NewUser value
            // is written out because it differs from the default.
            LoginRewardType = LoginRewardType.NewUser;
            LoginMonthlyRewardGroup = 0;
            LoginMonthlyRewardStartDay = 0;
            LoginMonthlyRewardCount = 0;
            HasLoginMonthlyReward = false;
            // The start time is 0 here against a DefaultValue of 1. As with LoginRewardDay, a
            // record read without this member gets 1 rather than 0.
            AdvDockRepairStartTime = 0L;
            AdvDockRepiarIsComplete = false;
            EventNewYearCompleteCount = 0;
            EventNewYear = new Dictionary<int, int>();
            Qltons = new Dictionary<string, MelvatorModel>();
            MineRepairComplete = false;
            Market = new List<MarketModel>();
            MarketRefreshedTime = 0L;
            // Seeds this user's generator by serializing the shared RandomHelper.Instance
            // generator as it stands at construction time. RandomNext works only on this string
            // from then on, so later draws on RandomHelper.Instance and draws for this user do not
            // affect each other.
            RandomWrapperState = RandomSave(RandomHelper.Instance);
        }

        /// <summary>
        /// ユーザーキー（プレイヤーID）
        /// </summary>
        public long Key { get; set; }

        /// <summary>
        /// ログイン回数
        /// ゲーム初回時に0とする。ログイン時に＋される。
        /// </summary>
        public int LoginCount { get; set; }

        /// <summary>
        /// 本日のログイン回数
        /// 日跨りでリセットする。
        /// </summary>
        public int LoginCountToday { get; set; }

        /// <summary>
        /// クライアントアプリケーション バージョンコード
        /// </summary>
        public int ClientVersion { get; set; }

        /// <summary>
        /// 最終ログイン日時
        /// UTC
        /// ログイン時に現在日時に更新。
        /// </summary>
        public long LastLoginTime { get; set; }

        /// <summary>
        /// 遅延データDL済み
        /// true:データダウンロード済み / false:未DL (初回起動)
        /// </summary>
        public bool IsLazyDownloadDone { get; set; }

        /// <summary>
        /// OS種別
        /// </summary>
        public OSType OsType { get; set; }

        /// <summary>
        /// ソーシャル情報
        /// </summary>
        public SocialInfo SocialInfo { get; set; }

        /// <summary>
        /// ユーザーID
        /// ゲーム接続外からのアクセス用の文言。
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// ユーザー情報
        /// </summary>
        public UserInfoModel Info { get; set; }

        /// <summary>
        /// ユーザーステータス情報 (後からの追加対応のため Optional)
        /// </summary>
        public UserStatusModel Status { get; set; }

        /// <summary>
        /// おすすめ情報
        /// </summary>
        public RecommendModel Recommend { get; set; }

        /// <summary>
        /// キャッシュ割引情報
        /// </summary>
        public CashDiscountInfo CashDiscount { get; set; }

        /// <summary>
        /// キャッシュ割引ID購入情報
        /// </summary>
        public HashSet<int> BoughtCashDiscountIds { get; set; }

        /// <summary>
        /// 農地情報
        /// </summary>
        public AreaModel Area { get; set; }

        /// <summary>
        /// ユーザー所有倉庫
        /// key: 倉庫ID
        /// </summary>
        public Dictionary<string, WarehouseModel> Warehouse { get; set; }

        /// <summary>
        /// 掲示板クエスト情報
        /// </summary>
        public Dictionary<string, BoardQuestModel> BoardQuest { get; set; }

        /// <summary>
        /// 掲示板クエスト補完情報
        /// </summary>
        public BoardQuestAuxiliaryInfo BoardQuestAuxiliary { get; set; }

        /// <summary>
        /// ユーザー所有施設
        /// key: オブジェクトID
        /// </summary>
        public Dictionary<string, FacilityModel> Facility { get; set; }

        /// <summary>
        /// オブジェクトID最大値
        /// 新しい施設を建てるごとにインクリメントしていく。
        /// </summary>
        public int FacilityCounter { get; set; }

        /// <summary>
        /// 障害物情報
        /// </summary>
        public Dictionary<string, HashSet<KeyValuePair<int, int>>> Obstacles { get; set; }

        /// <summary>
        /// 掲示板クリア回数
        /// </summary>
        public int BoardQuestClearCount { get; set; }

        /// <summary>
        /// 実績情報
        /// key: 実績ID
        /// </summary>
        public Dictionary<string, AchievementModel> Achievement { get; set; }

        /// <summary>
        /// デイリー実績情報
        /// </summary>
        public Dictionary<string, AchievementModel> AchievementDaily { get; set; }

        /// <summary>
        /// デイリー実績のレベル
        /// </summary>
        public int AchievementDailyLevel { get; set; }

        /// <summary>
        /// NPC露店情報
        /// </summary>
        public Dictionary<string, List<UserShopModel>> NpcRoadsideShop { get; set; }

        /// <summary>
        /// 露店の拡張数
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int UserShopExpand { get; set; }

        /// <summary>
        /// フォローによる拡張数
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate), DefaultValue(0)]
        public int UserShopExpandByFollow { get; set; }

        /// <summary>
        /// 倉庫拡張情報
        /// key: 倉庫ID
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, int> WarehouseExpand { get; set; }

        /// <summary>
        /// 本日訪問したユーザー
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public List<string> VisitedUserDaily { get; set; }

        /// <summary>
        /// 露店市場情報
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public List<MarketModel> Market { get; set; }

        /// <summary>
        /// 露店市場情報更新時刻
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate), DefaultValue(0)]
        public long MarketRefreshedTime { get; set; }

        /// <summary>
        /// ガチャ購入カウント
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, Dictionary<string, int>> GachaDecoBuyCount { get; set; }

        /// <summary>
        /// ガチャ回数券購入数
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate), DefaultValue(null)]
        public Dictionary<string, int> GachaBuyManyCount { get; set; }

        /// <summary>
        /// ガチャ購入情報
        /// キーはガチャカテゴリID
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, GachaBoughtInfo> GachaBoughtInfos { get; set; }

        /// <summary>
        /// ガチャ重複チェック用リスト
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public List<string> GachaDuplicationCheckList { get; set; }

        /// <summary>
        /// ガチャ完成報酬を受け取ったIDのリスト
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public HashSet<string> GachaCompleteReward { get; set; }

        /// <summary>
        /// プレゼントBOXのアイテム情報
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public List<DataInfo> GiftBoxItem { get; set; }

        /// <summary>
        /// プレゼントBOX情報
        /// key: プレゼントBOX種別
        /// value: 中身
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [Obsolete]
        public Dictionary<GiftBoxType, List<DataInfo>> GiftBoxContent { get; set; }

        /// <summary>
        /// ギフトコイン詳細情報
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public List<GiftCoinInfo> GiftCoinList { get; set; }

        /// <summary>
        /// チュートリアルステップ値
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<int, int> TutorialStep { get; set; }

        /// <summary>
        /// 収穫クエスト情報
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public HarvestInfo CurrentHarvest { get; set; }


        /// <summary>
        /// 共同クエスト情報
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public CoworkInfo CurrentCowork { get; set; }

        /// <summary>
        /// イベントクエスト情報
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public EventQuestInfo EventQuest { get; set; }


        /// <summary>
        /// 月間イベントクエスト情報
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public EventQuestMonthlyInfo EventQuestMonthly { get; set; }

        /// <summary>
        /// ウィークリーイベントクエスト情報
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public EventQuestWeeklyInfo EventQuestWeekly { get; set; }

        /// <summary>
        /// ニュービーイベント情報
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public EventNewbieInfo EventNewbie { get; set; }

        /// <summary>
        /// アドベンチャークエスト情報
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public AdvInfo AdvQuest { get; set; }

        /// <summary>
        /// 最終リフレッシュコマンド実行日
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int LastRefreshedDay { get; set; }

        /// <summary>
        /// 最終リフレッシュコマンド実行日（デバッグ機能による時間送りを反映対象とする）
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int LastRefreshedOffsetDay { get; set; }

        /// <summary>
        /// ソーシャルスコアを最後に更新した日
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int SocialScoreUpdatedDay { get; set; }

        /// <summary>
        /// 本日の収穫数
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int GatherCountOnToday { get; set; }

        /// <summary>
        /// 本日の拡張用素材獲得回数
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int EarnExpandMaterialCountOnToday { get; set; }

        /// <summary>
        /// 累計の拡張用素材獲得回数
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int EarnExpandMaterialTotalTimeValue { get; set; }

        /// <summary>
        /// 本日の拡張用素材獲得回数(ハピネスタイムによる獲得)
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int EarnExpandMaterialCountByHappySecondsOnToday { get; set; }

        /// <summary>
        /// 本日のギフト送信数
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int GiftSendCountOnToday { get; set; }

        /// <summary>
        /// 本日のギフトコイン交換上限数
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int GiftBoxExchangeMaxCountPerDay { get; set; }

        /// <summary>
        /// 本日のハピネスタイム追加回数
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int HappySecondsAddCountOnToday { get; set; }

        /// <summary>
        /// 本日のハピネスタイム購入回数
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int HappySecondsBuyCountOnToday { get; set; }

        /// <summary>
        /// 本日のハピネスタイム残り回数
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int HappySecondsRemainCountOnToday { get; set; }

        /// <summary>
        /// 本日のハピネスタイムのタッチ回数
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, int> HappySecondsTouchCountOnToday { get; set; }

        /// <summary>
        /// 本日の露店の出店回数
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, int> RoadsideShopCountPerDay { get; set; }

        /// <summary>
        /// 本日のトレジャー宝箱挑戦回数
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int TreasureBoxTryOnToday { get; set; }

        /// <summary>
        /// クエスト情報
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, QuestModel> Quests { get; set; }

        /// <summary>
        /// NPCクエスト情報
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public List<NpcQuestModel> NpcQuest { get; set; }

        /// <summary>
        /// フォロー数
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int FollowCount { get; set; }

        /// <summary>
        /// フォロワー数
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int FollowerCount { get; set; }

        /// <summary>
        /// フォロワー情報取得 APIのページング用
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public long FollowerMaxId { get; set; }

        /// <summary>
        /// ギフトボックス一覧取得 APIのページング用
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public long GiftBoxListMaxId { get; set; }

        /// <summary>
        /// カカオIDを招待リスト
        /// key: カカオID value: 招待送信時間
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, long> InvitedKakaoUser { get; set; }

        /// <summary>
        /// 本日のログインボーナス
        /// </summary>
        [DefaultValue(1), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int LoginRewardDay { get; set; }

        /// <summary>
        /// 今日もらうべきログインボーナス
        /// </summary>
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool HasLoginReward { get; set; }

        /// <summary>
        /// 今日もらうべきログインボーナスの種目
        /// </summary>
        [DefaultValue(LoginRewardType.Normal), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public LoginRewardType LoginRewardType { get; set; }

        /// <summary>
        /// 月間ログインボーナスの開始日
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int LoginMonthlyRewardStartDay { get; set; }

        /// <summary>
        /// 月間ログインボーナスの消化グループ
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int LoginMonthlyRewardGroup { get; set; }

        /// <summary>
        /// 今日までの月間ログインボーナスの消化数
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int LoginMonthlyRewardCount { get; set; }

        /// <summary>
        /// 今日もらうべき月間ログインボーナス
        /// </summary>
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool HasLoginMonthlyReward { get; set; }

        /// <summary>
        /// ドック修復クエスト開始時間
        /// </summary>
        [DefaultValue(1), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public long AdvDockRepairStartTime { get; set; }

        /// <summary>
        /// ドック修復クエスト完了フラグ
        /// </summary>
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool AdvDockRepiarIsComplete { get; set; }

        /// <summary>
        /// 本日のNewYear完成数
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int EventNewYearCompleteCount { get; set; }

        /// <summary>
        /// NewYearイベント情報
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<int, int> EventNewYear { get; set; }

        /// <summary>
        ///クルトン情報
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, MelvatorModel> Qltons { get; set; }

        /// <summary>
        /// 鉱山修理完了フラグ
        /// </summary>
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool MineRepairComplete { get; set; }

        /// <summary>
        /// 乱数の状態
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public string RandomWrapperState { get; set; }

        /// <summary>
        /// ドロップで得た経験値
        /// </summary>
        /// <param name="exp">経験値</param>
        /// <returns>ドロップで上がった経験値.</returns>
        public int EarnExp(int exp)
        {
            // In the 11314-or-lower branch no context is passed, so the four-argument overload
            // does not raise the board quest event. In the other branch it passes
            // User.Instance.Context, which the newer path hands to AddBoardQuestSlot. Both
            // branches pass a null response, so no level reward is ever written to a response from
            // this overload.
            if (ClientVersion <= 11314)
            {
                return EarnExp(exp, null, null, false);
            }
            // User.Instance.Context is read at call time; if it is null, AddBoardQuestSlot returns
            // without adding slots, but the experience and level changes still happen.
            return EarnExp(exp, User.Instance.Context, null, false);
        }

        /// <summary>
        /// プレイヤーの経験値を付与する
        /// </summary>
        /// <param name="exp">経験値</param>
        /// <param name="context">API コンテキスト</param>
        /// <param name="response">レスポンスの設定先</param>
        /// <param name="isNeedToSetLevelRewardResponse">true: リワードの受け取り対象の場合
        /// レベル上昇時の報酬をレスポンスにセットする</param>
        public int EarnExp(int exp, BaseSessionContext context, ResponseBase response, bool isNeedToSetLevelRewardResponse = false)
        {
            // Experience is granted only while both the current level and the next level have rows
            // in the Player table. At the top level there is no row for Level + 1, so the method
            // returns 0 before touching Info.Exp, and experience earned at the cap is dropped
            // rather than stored. IsMaxLevel uses the same Level + 1 test.
            ConstData constData = ConstData.Instance;
            if (!constData.Player.ContainsKey((int)Info.Level) || !constData.Player.ContainsKey((int)Info.Level + 1))
            {
                return 0;
            }

            // Info.Exp holds progress within the current level, not a lifetime total. The gain is
            // added first, converted to ObscuredInt, and the loop below subtracts each level's
            // requirement as that level is passed.
            Info.Exp += (ObscuredInt)exp;

            // Captured before the loop and passed on, as the level before the gain, to
            // EventEarnLevelAddData or AddBoardQuestSlot.
            ObscuredInt prevLevel = Info.Level;
            int earnLevel = 0;
            // For each level, playerData.Exp is the amount consumed to leave that level.
            PlayerData playerData = constData.Player[(int)Info.Level];
            // Several levels can be gained in one call. Example: level 3 needs 100 and level 4
            // needs 150, Info.Exp is 40 and exp is 180, so the total is 220. One pass leaves 120
            // at level 4, and since 150 is more than 120 the loop stops with earnLevel 1. With exp
            // 400 the total of 440 becomes 340 at level 4, then 190 at level 5, and the loop goes
            // on.
            while (playerData.Exp <= (int)Info.Exp)
            {
                // The requirement is subtracted before Level changes, so the leftover carries into
                // the next level.
                Info.Exp -= (ObscuredInt)playerData.Exp;
                Info.Level++;
                earnLevel++;

                // Bonuses are granted once for each level passed, using the new level number. A
                // jump from 3 to 5 grants the level 4 bonus and then the level 5 bonus.
                EarnLevelUpBonus((int)Info.Level, isNeedToSetLevelRewardResponse, response);

                // SessionContext is excluded from JSON by JsonIgnore and may be unset. In that
                // case the level-up record is not written, but the level still rises.
                if (SessionContext != null)
                {
                    Logger.Instance.WriteRdbLevelUp(SessionContext);
                }

                // If the new level has no table row, the loop ends with the leftover experience
                // still in Info.Exp, and the guard at the top then makes later calls return 0.
                if (!constData.Player.TryGetValue((int)Info.Level, out playerData))
                {
                    break;
                }
            }

            // Mission checks and the newbie and board quest handling run only when at least one
            // level was gained. They run once for the whole gain, with earnLevel as the count,
            // rather than once per level.
            if (earnLevel > 0)
            {
                // LevelUp adds earnLevel to the achievement and quest counters. For LevelCount
                // missions, CheckQuest ignores the count and stores the current level instead.
                CheckMission(MissionType.LevelUp, null, earnLevel);
                CheckMission(MissionType.LevelCount, null, earnLevel);
                // The newbie window is tested against the final level only. A gain that jumps over
                // the whole window in one call does not start the event.
                CheckEventNewbie();

                // The 11314-or-lower branch raises the board quest event only when both context
                // and response were supplied. The other branch adds slots directly and never
                // touches the response.
                if (ClientVersion <= 11314)
                {
                    if (context != null && response != null)
                    {
                        EventEarnLevelAddData(context, response, earnLevel, (int)prevLevel);
                    }
                }
                else
                {
                    this.AddBoardQuestSlot(context, (int)prevLevel);
                }
            }

            // Returns the number of levels gained. It is 0 when no threshold was crossed, and also
            // when the top-level guard returned early.
            return earnLevel;
        }

        /// <summary>
        /// おすすめアイテムの更新確認
        /// </summary>
        /// <returns>常にfalse</returns>
        public bool CheckRecommendItem()
        {
            // Always returns false without examining any recommend data.
            return false;
        }


        /// <summary>
        /// ニュービーイベントの開始条件を確認し、条件を満たしていればイベントを開始する
        /// </summary>
        private void CheckEventNewbie()
        {
            // The window bounds come from settings, with 3 and 4 passed as defaults; both ends of
            // the window are inclusive.
            int newbieMinLevel = SettingData.GetSettingValueAsInteger("EventNewbieMinLevel", 3);
            int newbieMaxLevel = SettingData.GetSettingValueAsInteger("EventNewbieMaxLevel", 4);
            // Example with the defaults: reaching level 3 or 4 opens the event, while level 2 or
            // level 5 does not.
            if (Info.Level < newbieMinLevel || Info.Level > newbieMaxLevel)
            {
                return;
            }
            // すでに進行中である。
            if (EventNewbie != null)
            {
                // This method never replaces an existing EventNewbie, whether it is still running
                // or already completed.
                return;
            }

            EventNewbie = new EventNewbieInfo();
        }

        /// <summary>
        /// 経験値獲得通知クライアントイベント
        /// </summary>
        /// <param name="sender">イベント発行者</param>
        /// <param name="earnExp">経験値の増分</param>
        /// <param name="earnLevel">レベルの増分</param>
        public void EventEarnExp(object sender, int earnExp, int earnLevel = 0)
        {
            // Only positive deltas raise events, so a call with both values at 0 does nothing.
            // These are client notifications and leave Info unchanged.
            if (earnExp > 0)
            {
                GameEvent.GameEvent.OnExp(sender, new ExpEventArgs(earnExp));
            }

            if (earnLevel > 0)
            {
                GameEvent.GameEvent.OnLevel(new LevelEventArgs(earnLevel));
            }
        }

        /// <summary>
        /// レベルアップ時の掲示板クエスト追加イベントを発行する。
        /// </summary>
        /// <param name="context">BaseSessionContext</param>
        /// <param name="response">ResponseBase</param>
        /// <param name="levelUpCount">レベルアップ回数</param>
        /// <param name="prevLevel">レベルアップ前のレベル</param>
        public void EventEarnLevelAddData(BaseSessionContext context, ResponseBase response, int levelUpCount, int prevLevel)
        {
            // The event arguments carry the context and the response together. If either is
            // missing, no event is raised.
            if (context == null || response == null)
            {
                return;
            }

            // The static AddBoardQuestSlot(object, AddBoardQuestEventArgs) in this class has the
            // handler shape for this event. It works on param.Context.User and returns early when
            // Response is null.
            GameEvent.GameEvent.OnLevelupAddQuest(this, new AddBoardQuestEventArgs(context, response, levelUpCount, prevLevel));
        }

        /// <summary>
        /// Instance counterpart of the static AddBoardQuestSlot, used by EarnExp when ClientVersion
        /// is above 11314. It fills free board quest slots for the new level, but never puts the
        /// new list on a response and ignores whether any slot was added. A null context does
        /// nothing.
        /// </summary>
        private void AddBoardQuestSlot(BaseSessionContext context, int prevLevel)
        {
            if (context == null)
            {
                return;
            }
            // Slot capacity depends on the level after the gain, and the free slots are that
            // capacity minus the quests already held. Example: a capacity of 6 with 4 BoardQuest
            // entries leaves 2 to fill, while a capacity of 6 with 6 or more entries returns
            // early.
            int boardQuestSlotCount = Melvator.Helper.BoardQuestHelper.GetSlotCount(Info.Level);
            int boardQuestSlotUsed = BoardQuest.Count;
            if (boardQuestSlotCount - boardQuestSlotUsed <= 0)
            {
                return;
            }
            // Factory object ids, grouped by data id and including stored copies, are passed to
            // AddSlot with the old level and the capacity. The result of AddSlot is not examined
            // here.
            Dictionary<string, List<string>> useFactoryIdList = UserSchema.GetUseFactoryIdList(this);
            Melvator.Helper.BoardQuestHelper.AddSlot(context, prevLevel, useFactoryIdList, boardQuestSlotCount);
        }

        /// <summary>
        /// レベルアップ時の報酬付与
        /// </summary>
        /// <param name="level">現在のレベル</param>
        private void EarnLevelUpBonus(int level, bool isNeedToSetLevelRewardResponse, ResponseBase response)
        {
            // A level with no Player row grants nothing, including the item unlocks below.
            PlayerData playerData;
            if (!ConstData.Instance.Player.TryGetValue(level, out playerData))
            {
                return;
            }

            // Newly unlocked vegetables and feed are handed out in this quantity, 6 unless the
            // setting says otherwise.
            int freeCount = SettingData.GetSettingValueAsInteger("FreeCountByUnlockLevel", 6);
            // Scans all item master data and acts only on items whose UnlockLevel equals the level
            // just reached, so each unlock is handled on exactly that level-up.
            foreach (KeyValuePair<string, ItemData> itemDataPair in ConstData.Instance.Item)
            {
                if (itemDataPair.Value.UnlockLevel != level)
                {
                    continue;
                }

                // Items for which the user holds no matching warehouse are skipped entirely,
                // including the NewItems bookkeeping below.
                WarehouseModel warehouse = FindWarehouse(itemDataPair.Value.Id);
                if (warehouse == null)
                {
                    continue;
                }

                // Vegetables and livestock feed are stocked with freeCount. The grant is also
                // written to the response only when ClientVersion is 11314 or lower, the caller
                // asked for level rewards, and a response was given.
                if (itemDataPair.Value.Type == ItemType.Vegetable || itemDataPair.Value.Type == ItemType.LivestockFeed)
                {
                    if (ClientVersion <= 11314 && isNeedToSetLevelRewardResponse && response != null)
                    {
                        response.SetEarnItem(itemDataPair.Value.Id, freeCount);
                    }
                    // Stocked with ignoreCapacity set, so a full warehouse still receives the
                    // unlock grant.
                    EarnItem(itemDataPair.Value.Id, freeCount, true);
                }

                // Food, fruit and livestock products are not granted. Their ids are queued in
                // BoardQuestAuxiliary.NewItems, which is created on first use. Item types outside
                // these two groups get neither treatment.
                if (itemDataPair.Value.Type == ItemType.Food || itemDataPair.Value.Type == ItemType.Fruit || itemDataPair.Value.Type == ItemType.LivestockProduct)
                {
                    if (BoardQuestAuxiliary.NewItems == null)
                    {
                        BoardQuestAuxiliary.NewItems = new List<string>();
                    }
                    BoardQuestAuxiliary.NewItems.Add(itemDataPair.Value.Id);
                }
            }

            // Fixed per-level bonus items from the Player row are added ignoring warehouse
            // capacity. Items for which the user has no warehouse are skipped without a response
            // entry.
            if (playerData.BonusItems != null)
            {
                foreach (CountData countData in playerData.BonusItems)
                {
                    WarehouseModel warehouse = FindWarehouse(countData.DataId);
                    if (warehouse == null)
                    {
                        continue;
                    }
                    // Only clients at 11314 or lower see the bonus on the response, and only when
                    // the caller asked for it. The stock change below happens for every client.
                    if (ClientVersion <= 11314)
                    {
                        if (isNeedToSetLevelRewardResponse && response != null)
                        {
                            response.SetEarnItem(countData.DataId, countData.Count);
                        }
                    }
                    EarnItem(countData.DataId, countData.Count, true);  // 倉庫容量を無視して付与
                }
            }

            // Each bonus facility is added as a new stored model at column and row -1 under a
            // fresh object id. It goes into storage rather than onto the map.
            if (playerData.BonusFacilityIds != null)
            {
                foreach (string facilityId in playerData.BonusFacilityIds)
                {
                    FacilityModel model = new FacilityModel();
                    model.DataId = facilityId;
                    model.IsStored = true;
                    model.SetColRow(-1, -1, true);
                    Facility.Add(NewFacilityObjectId(), model);
                }
            }
        }

        /// <summary>
        /// 最大レベルか
        /// </summary>
        public bool IsMaxLevel()
        {
            // True when the Player table has no row for Level + 1. That is the same condition
            // under which EarnExp stops accepting experience.
            PlayerData playerData;
            bool nextLevel = ConstData.Instance.Player.TryGetValue((int)Info.Level + 1, out playerData);
            return !nextLevel;
        }

        /// <summary>
        /// レベル、実績、クエストの判定式
        /// </summary>
        /// <param name="type">ミッション種別</param>
        /// <param name="paramId">ミッションパラメータID</param>
        /// <param name="count">カウント</param>
        public void CheckMission(MissionType type, string paramId, int count = 1)
        {
            // Passes one progress event to all five trackers, in this order and with the same
            // arguments. Each tracker filters by type and paramId itself and raises its own client
            // events, so one call can produce several notifications.
            CheckAchievement(type, paramId, count);
            CheckAchievementDaily(type, paramId, count);
            CheckQuest(type, paramId, count);
            CheckEventQuest(type, paramId, count);
            CheckEventNewbie(type, paramId, count);
        }

        /// <summary>
        /// 実績情報の集計
        /// </summary>
        public void CheckAllAchievement()
        {
            // Walks every MissionType value and re-reports stored achievement progress for each.
            // Counts are not changed, but GetAchievement may add empty entries along the way.
            foreach (MissionType t in Enum.GetValues(typeof(MissionType)))
            {
                CheckAchievementIncrement(t);
            }
        }

        /// <summary>
        /// 実績の進捗を外部へ通知する
        /// </summary>
        /// <param name="type">ミッション種別</param>
        /// <returns>なし</returns>
        private void CheckAchievementIncrement(MissionType type)
        {
            // The master store is indexed under the "Type" key, from a mission type to the ids of
            // achievements of that type. A missing index or type means there is nothing to report.
            JsonStore<AchievementData> jsonStore = ConstData.Instance.Achievement;
            if (jsonStore.Index == null || !jsonStore.Index.ContainsKey("Type") || !jsonStore.Index["Type"].ContainsKey(type))
            {
                return;
            }
            List<string> achievementIds = jsonStore.Index["Type"][type];
            foreach (string achievementId in achievementIds)
            {
                AchievementData achievementData = jsonStore[achievementId];
                if (achievementData.Type != type)
                {
                    continue;
                }
                // GetAchievement creates an empty model when the user has none, so this reporting
                // pass can still add entries to Achievement.
                AchievementModel achievementModel = GetAchievement(achievementId);
                if (achievementData.Levels.Count <= achievementModel.Level)
                {
                    continue; // 最終レベル完了済み
                }
                // 本番環境のみ適用する。
                if (Version.DeployTarget != DeployTarget.PRODUCTION_GLOBAL)
                {
                    // Outside the PRODUCTION_GLOBAL deploy target nothing is reported. In other
                    // builds this method has no effect beyond creating entries.
                    continue;
                }
                // Reports every level, from last to first, with the stored count multiplied by
                // that level's Scale and truncated by the int cast; for example, a product of 3.5
                // is sent as 3 for that level's code.
                for (int i = achievementData.Levels.Count - 1; i >= 0; i--)
                {
                    GameEvent.GameEvent.OnAchievementIncrement(null, new AchievementIncrementEventArgs(achievementId, achievementData.Levels[i].Code, (int)(achievementModel.Count * achievementData.Levels[i].Scale)));
                }
            }
            return;
        }

        /// <summary>
        /// 実績
        /// </summary>
        /// <param name="type">ミッション種別</param>
        /// <param name="paramId">ミッションパラメータID</param>
        /// <param name="count">カウント</param>
        /// <returns>達成キー</returns>
        public List<string> CheckAchievement(MissionType type, string paramId, int count)
        {
            // Returns null, not an empty list, both when no achievements exist for the type and
            // when no level was reached in this call.
            JsonStore<AchievementData> jsonStore = ConstData.Instance.Achievement;
            if (jsonStore.Index == null || !jsonStore.Index.ContainsKey("Type") || !jsonStore.Index["Type"].ContainsKey(type))
            {
                return null;
            }
            List<string> results = null;
            List<string> achievementIds = jsonStore.Index["Type"][type];
            foreach (string achievementId in achievementIds)
            {
                AchievementData achievementData = jsonStore[achievementId];
                if (achievementData.Type != type)
                {
                    continue;
                }
                // An achievement with no ParamId counts every event of its type. One with a
                // ParamId counts only events whose paramId matches it exactly.
                if (!string.IsNullOrEmpty(achievementData.ParamId) && achievementData.ParamId != paramId)
                {
                    continue;
                }
                AchievementModel achievementModel = GetAchievement(achievementId);
                // Fully completed achievements stop counting, so their Count stays at the value
                // that finished them.
                if (achievementData.Levels.Count <= achievementModel.Level)
                {
                    continue; // 最終レベル完了済み
                }
                // The count is added before the level targets are tested, and one call can pass
                // several levels.
                achievementModel.Count += count;

                // 本番環境のみ適用する。
                if (Version.DeployTarget == DeployTarget.PRODUCTION_GLOBAL)
                {
                    // As in CheckAchievementIncrement, progress for every level is reported only
                    // in the PRODUCTION_GLOBAL deploy target, here after the new count has been
                    // applied.
                    for (int i = achievementData.Levels.Count - 1; i >= 0; i--)
                    {
                        GameEvent.GameEvent.OnAchievementIncrement(null, new AchievementIncrementEventArgs(achievementId, achievementData.Levels[i].Code, (int)(achievementModel.Count * achievementData.Levels[i].Scale)));
                    }
                }

                // Starts at the first unreached level and keeps advancing while targets are met.
                // Example: targets 10, 30 and 50, with Level 0, Count 5 and count 30. Count
                // becomes 35, levels 0 and 1 are reached, Level becomes 2, Collected gains two
                // false entries, and the id is added to results twice. The target of 50 then ends
                // the loop.
                for (int level = achievementModel.Level; level < achievementData.Levels.Count; ++level)
                {
                    int target = achievementData.Levels[level].Count;
                    if (type == MissionType.DailyAchievement)
                    {
                        // Unlike CheckAchievementDaily, this target ignores AchievementDailyLevel
                        // and is taken from the size of the whole daily store.
                        target = ConstData.Instance.AchievementDaily.Count - 1;     // デイリーアチーブメントは常に残りすべてのデイリー任務を取得対象とする。そのため、デイリー任務の総数を渡す.
                    }
                    if (target <= achievementModel.Count)
                    {
                        //通知用。このコマンドが終わったらクライアントで通知。
                        if (results == null)
                        {
                            results = new List<string>();
                        }
                        results.Add(achievementId);

                        // Collected gets one false entry for each level reached, so
                        // Collected.Count equals the number of levels reached.
                        // HasCollectibleAchievement treats a false entry as a reward still to
                        // collect, and GetHouseLevel counts only the true entries.
                        achievementModel.Level++;
                        if (achievementData.Levels.Count >= achievementModel.Level)
                        {
                            achievementModel.Collected.Add(false);
                        }
                    }
                    else
                    {
                        break; // このレベルは未達成
                    }
                }
                // The model is already in the dictionary from GetAchievement; this assignment
                // stores the same reference again.
                Achievement[achievementId] = achievementModel;
            }
            if (results != null)
            {
                // Completion events are raised only after every achievement has been updated, one
                // event per level reached. An id that reached two levels in this call therefore
                // notifies twice.
                foreach (string achievementId in results)
                {
                    GameEvent.GameEvent.OnAchievementComplete(null, new AchievementEventArgs(achievementId, AchievementType.Main));
                }
            }
            return results;
        }

        /// <summary>
        /// デイリー実績
        /// </summary>
        /// <param name="type">ミッション種別</param>
        /// <param name="paramId">ミッションパラメータID</param>
        /// <param name="count">カウント</param>
        /// <returns>達成キー</returns>
        public List<string> CheckAchievementDaily(MissionType type, string paramId, int count)
        {
            // Daily counterpart of CheckAchievement, with three differences: the store itself may
            // be null, only entries whose level range includes AchievementDailyLevel are counted,
            // and no increment events are reported.
            JsonStore<AchievementDailyData> jsonStore = ConstData.Instance.AchievementDaily;
            if (jsonStore == null || jsonStore.Index == null || !jsonStore.Index.ContainsKey("Type") || !jsonStore.Index["Type"].ContainsKey(type))
            {
                return null;
            }
            List<string> results = null;
            List<string> achievementIds = jsonStore.Index["Type"][type];
            foreach (string achievementId in achievementIds)
            {
                AchievementDailyData achievementData = jsonStore[achievementId];
                if (achievementData.Type != type)
                {
                    continue;
                }
                // Both bounds are inclusive. Example: with AchievementDailyLevel 2, an entry for
                // levels 1 to 2 counts and an entry for levels 3 to 5 is skipped.
                if (achievementData.BeginLevel > this.AchievementDailyLevel || achievementData.EndLevel < this.AchievementDailyLevel)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(achievementData.ParamId) && achievementData.ParamId != paramId)
                {
                    continue;
                }
                AchievementModel achievementModel = GetAchievementDaily(achievementId);
                // Entries without Levels are skipped, after GetAchievementDaily has already
                // created an empty user model for them.
                if (achievementData.Levels == null)
                {
                    continue;
                }
                if (achievementData.Levels.Count <= achievementModel.Level)
                {
                    continue; // 最終レベル完了済み
                }
                achievementModel.Count += count;

                for (int level = achievementModel.Level; level < achievementData.Levels.Count; ++level)
                {
                    int target = achievementData.Levels[level].Count;
                    if (type == MissionType.DailyAchievement)
                    {
                        // Uses the level-filtered total from GetAchievementDailyTotal; with 6
                        // active daily entries the target is 5 for every level.
                        target = this.GetAchievementDailyTotal();     // デイリーアチーブメントは常に残りすべてのデイリー任務を取得対象とする。そのため、デイリー任務の総数を渡す.
                    }
                    if (target <= achievementModel.Count)
                    {
                        //通知用。このコマンドが終わったらクライアントで通知。
                        if (results == null)
                        {
                            results = new List<string>();
                        }
                        results.Add(achievementId);

                        achievementModel.Level++;
                        if (achievementData.Levels.Count >= achievementModel.Level)
                        {
                            achievementModel.Collected.Add(false);
                        }
                    }
                    else
                    {
                        break; // このレベルは未達成
                    }
                }
                // Stores the same reference that GetAchievementDaily returned.
                this.AchievementDaily[achievementId] = achievementModel;
            }
            if (results != null)
            {
                // Raised as AchievementType.Daily, one per level reached, after all entries have
                // been processed.
                foreach (string achievementId in results)
                {
                    GameEvent.GameEvent.OnAchievementComplete(null, new AchievementEventArgs(achievementId, AchievementType.Daily));
                }
            }
            return results;
        }

        /// <summary>
        /// 現在の実績クエスト数の取得
        /// </summary>
        public int GetAchievementDailyTotal()
        {
            // Counts the daily entries active at AchievementDailyLevel, meaning BeginLevel is at
            // most the level and EndLevel is at least it, and then subtracts one. For example, 6
            // active entries give 5, and no active entries give -1.
            return ConstData.Instance.AchievementDaily.FindAll(x => (x.BeginLevel <= this.AchievementDailyLevel && !(x.EndLevel < this.AchievementDailyLevel))).Count() - 1;     // NOTICE: 報酬まで含めて実績のレベルが上がる仕様にしてあるため1引く。サーバ返却用なので、クライアントでは実質使用しない.
        }

        /// <summary>
        /// デイリー実績のクエスト数、完了数、完了報酬受取数の取得（フィルタ有り。内部、外部向けカウンタの仕様を分けたい場合はここを変える）
        /// </summary>
        public void GetAchievementDailyStates(out int questTotalCount, out int completedCount, out int rewardAcceptedCount)
        {
            // フィルタ-->
            List<AchievementDailyData> questList = ConstData.Instance.AchievementDaily.FindAll(x => (x.BeginLevel <= this.AchievementDailyLevel && !(x.EndLevel < this.AchievementDailyLevel)));
            // <-- フィルタ
            questTotalCount = completedCount = rewardAcceptedCount = 0;
            if (questList == null)
            {
                return;
            }
            // questTotalCount sums the levels of every active daily entry. completedCount sums the
            // Collected lengths, which are the levels reached, and rewardAcceptedCount counts the
            // true entries. Example: two active entries with 3 and 2 levels, where the user
            // reached 2 levels of the first and took one reward, give 5, 2 and 1.
            for (int i = 0; i < questList.Count; ++i)
            {
                // Entries with no Levels add nothing at all. Entries the user has never touched
                // add only to questTotalCount.
                if (null == questList[i] || null == questList[i].Levels)
                {
                    continue;
                }
                questTotalCount += questList[i].Levels.Count;
                string achievementId = questList[i].Id;
                if (!this.AchievementDaily.ContainsKey(achievementId))
                {
                    continue;
                }
                completedCount += this.AchievementDaily[achievementId].Collected.Count;
                for (int j = 0, cnt = this.AchievementDaily[achievementId].Collected.Count; j < cnt; ++j)
                {
                    if (this.AchievementDaily[achievementId].Collected[j])
                    {
                        ++rewardAcceptedCount;
                    }
                }
            }
        }

        /// <summary>
        /// マイハウスレベル取得
        /// </summary>
        /// <returns>ユーザーのマイハウスレベル</returns>
        public int GetHouseLevel()
        {
            // Divisor for the house level, 40 unless the setting says otherwise.
            int exp = SettingData.GetSettingValueAsInteger("MyHouseExp", 40);
            int completeCount = 0;
            // Counts collected rewards, the true entries of Collected, over main achievements
            // only; daily achievements do not raise the house level.
            foreach (KeyValuePair<string, AchievementModel> info in Achievement)
            {
                for (int i = 0, cnt = info.Value.Collected.Count; i < cnt; i++)
                {
                    if (info.Value.Collected[i])
                    {
                        completeCount++;
                    }
                }
            }
            // Integer division plus one, clamped to 1..10. Example with the default 40: 0 to 39
            // collected gives 1, 85 gives 3, and 360 or more gives 10.
            int level = (completeCount / exp) + 1;
            if (level < 1)
            {
                level = 1;
            }
            else if (level > 10)
            {
                level = 10;
            }
            return level;
        }

        /// <summary>
        /// 完了した実績を取得
        /// </summary>
        /// <returns>ユーザーの実績達成情報（完了数のみ）</returns>
        public int GetCompleteAchievementsCount()
        {
            // Sums the Level of each achievement present in both master data and user data, so the
            // result counts levels reached rather than whole achievements. User entries whose id
            // is no longer in master data are ignored, and null models are skipped.
            int completeCount = 0;
            JsonStore<AchievementData> jsonStore = ConstData.Instance.Achievement;
            foreach (var data in jsonStore)
            {
                if (!Achievement.ContainsKey(data.Key))
                {
                    continue;
                }
                AchievementModel model = Achievement[data.Key];
                if (model == null)
                {
                    continue;
                }
                completeCount += model.Level;
            }
            return completeCount;
        }

        /// <summary>
        /// 全実績のレベルを取得
        /// </summary>
        /// <returns>全実績のレベル数</returns>
        public int GetAllAchievementsLevelCount()
        {
            // Sums the level counts of every master achievement regardless of user progress. This
            // is the same unit as GetCompleteAchievementsCount.
            int count = 0;
            JsonStore<AchievementData> jsonStore = ConstData.Instance.Achievement;
            foreach (var data in jsonStore)
            {
                count += data.Value.Levels.Count;
            }
            return count;
        }

        /// <summary>
        /// 回収可能な実績の有無
        /// </summary>
        /// <returns>回収可能な実績の有無</returns>
        public bool HasCollectibleAchievement()
        {
            // Returns true at the first false Collected entry, checking main achievements before
            // daily ones. Empty dictionaries give false.
            foreach (KeyValuePair<string, AchievementModel> info in Achievement)
            {
                if (info.Value.Collected.IndexOf(false) >= 0)
                {
                    return true;
                }
            }
            foreach (KeyValuePair<string, AchievementModel> dailyInfo in AchievementDaily)
            {
                if (dailyInfo.Value.Collected.IndexOf(false) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定した実績データを取得
        /// </summary>
        /// <param name="id">実績ID</param>
        /// <returns>実績情報</returns>
        public AchievementModel GetAchievement(string id)
        {
            // Creates the dictionary and the entry on demand, so the result is never null and
            // callers change it in place. A side effect is that merely looking at an id stores an
            // empty model for it.
            if (Achievement == null)
            {
                Achievement = new Dictionary<string, AchievementModel>();
            }
            if (!Achievement.ContainsKey(id))
            {
                Achievement.Add(id, new AchievementModel());
            }
            return Achievement[id];
        }

        /// <summary>
        /// 指定したデイリー実績データを取得
        /// </summary>
        /// <param name="id">実績ID</param>
        /// <returns>実績情報</returns>
        public AchievementModel GetAchievementDaily(string id)
        {
            // Same on-demand creation for the daily dictionary, with the same side effect.
            if (AchievementDaily == null)
            {
                AchievementDaily = new Dictionary<string, AchievementModel>();
            }
            if (!AchievementDaily.ContainsKey(id))
            {
                AchievementDaily.Add(id, new AchievementModel());
            }
            return AchievementDaily[id];
        }

        /// <summary>
        /// 記念日の日数を更新する。
        /// ゲーム開始日からの経過日数を記録する
        /// </summary>
        /// <param name="day">記念日日数</param>
        public void CheckAnniversary(int day)
        {
            // Anniversary achievements keep the highest day number seen rather than adding counts.
            // No increment report and no completion event are raised here, unlike
            // CheckAchievement.
            MissionType type = MissionType.Anniversary;
            JsonStore<AchievementData> jsonStore = ConstData.Instance.Achievement;
            if (jsonStore.Index == null || !jsonStore.Index.ContainsKey("Type") || !jsonStore.Index["Type"].ContainsKey(type))
            {
                return;
            }
            List<string> achievementIds = jsonStore.Index["Type"][type];
            foreach (string achievementId in achievementIds)
            {
                AchievementData achievementData = jsonStore[achievementId];
                if (achievementData.Type != type)
                {
                    continue;
                }
                AchievementModel achievementModel = GetAchievement(achievementId);
                if (achievementData.Levels.Count <= achievementModel.Level)
                {
                    continue; // 最終レベル完了済み
                }
                // An equal value also returns early, so reporting the same day twice changes
                // nothing.
                if (achievementModel.Count >= day)
                {
                    continue; // 送られてきた日数が現在値より小さかったら何もしない
                }
                achievementModel.Count = day;

                // Example: Count 3, day 7, targets 1, 7 and 30, and Level 0. Count becomes 7, the
                // first two levels are reached, Level becomes 2, and two false Collected entries
                // are added.
                for (int level = achievementModel.Level; level < achievementData.Levels.Count; ++level)
                {
                    int target = achievementData.Levels[level].Count;
                    if (target <= achievementModel.Count)
                    {
                        achievementModel.Level++;
                        if (achievementData.Levels.Count >= achievementModel.Level)
                        {
                            achievementModel.Collected.Add(false);
                        }
                    }
                    else
                    {
                        break; // このレベルは未達成
                    }
                }
                Achievement[achievementId] = achievementModel;
            }
        }

        /// <summary>
        /// クエストを生成する
        /// </summary>
        public void CreateQuest()
        {
            // Reads the quest master index grouped by type. The first id in each type's list is
            // used as that type's starting quest.
            Dictionary<object, List<string>> questIndexTypedId = ConstData.Instance.Quest.Index["Type"];
            foreach (KeyValuePair<object, List<string>> typeId in questIndexTypedId)
            {
                // The index key is turned into a string and used as the Quests key, so a type and
                // the quest stored for it share one name.
                string typeName = typeId.Key.ToString();
                List<string> questIds = typeId.Value;
                // An empty id list ends the whole scan with return, so the types after it in the
                // index are not processed in this call.
                if (questIds.Count == 0)
                {
                    // データ定義失敗
                    return;
                }
                // A type the user does not have yet is added only when its first quest exists in
                // master data, its UnlockLevel is at most the current level, and CheckPrevQuest
                // allows it.
                if (!Quests.ContainsKey(typeName))
                {
                    if (!ConstData.Instance.Quest.ContainsKey(questIds[0]))
                    {
                        continue;
                    }
                    // A quest unlocked above the player's level leaves the type out for now; a
                    // later call at a higher level can add it.
                    QuestData dataSheet = ConstData.Instance.Quest[questIds[0]];
                    if (dataSheet.UnlockLevel > Info.Level)
                    {
                        continue;
                    }
                    if (!CheckPrevQuest(dataSheet.Type))
                    {
                        continue;
                    }
                    // The new QuestModel is sized from the starting quest's mission count and
                    // stored under the type name.
                    QuestModel next = new QuestModel(questIds[0], dataSheet.Missions.Count);
                    Quests.Add(typeName, next);
                    // Announces the added quest with the first flag of QuestEventArgs set and the
                    // other two flags cleared.
                    GameEvent.GameEvent.OnQuest(null, new QuestEventArgs(typeName, dataSheet.Id, true, false, false));
                }
                else
                {
                    // For a type the user already holds, nothing is changed. The quest is
                    // re-announced only when its UnlockLevel equals the current level exactly, and
                    // only if CheckPrevQuest passes.
                    QuestModel currentData = Quests[typeName];
                    if (!ConstData.Instance.Quest.ContainsKey(currentData.Id))
                    {
                        continue;
                    }
                    QuestData dataSheet = ConstData.Instance.Quest[currentData.Id];
                    if (dataSheet.UnlockLevel != Info.Level)
                    {
                        continue;
                    }
                    if (!CheckPrevQuest(dataSheet.Type))
                    {
                        continue;
                    }
                    GameEvent.GameEvent.OnQuest(null, new QuestEventArgs(typeName, dataSheet.Id, true, false, false));
                }
            }
        }

        /// <summary>
        /// 次のクエストのタイプに対して達成が必要なクエストを達成しているか
        /// </summary>
        /// <param name="questType">次に出る可能性があるクエストのタイプ</param>
        /// <returns>true:  チェック済み,  false: チェックに引っかかった (クエスト出現保留)</returns>
        public bool CheckPrevQuest(string questType)
        {
            // Hard-wired ordering: a Main4 quest waits until the held Main quest's reward has been
            // received, and Main3 waits on Main2 in the same way. If the predecessor type is not
            // held at all the check passes, and every other type always passes.
            if (questType == "Main4")
            {
                if (Quests.ContainsKey("Main") && !Quests["Main"].RewardReceived)
                {
                    return false;
                }
            }
            else if (questType == "Main3")
            {
                if (Quests.ContainsKey("Main2") && !Quests["Main2"].RewardReceived)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// クエストを監視してみる
        /// </summary>
        /// <param name="type">ミッション条件</param>
        /// <param name="paramId">ミッション条件付帯情報</param>
        /// <param name="count">カウント</param>
        public void CheckQuest(MissionType type, string paramId, int count)
        {
            // With no quest dictionary, nothing is tracked.
            if (Quests == null)
            {
                return;
            }

            foreach (KeyValuePair<string, QuestModel> questModel in Quests)
            {
                // Quests with no progress list, no master row, an unlock level above the player, a
                // pending predecessor or no missions are skipped without events.
                if (questModel.Value == null || questModel.Value.MissionsCount == null || !ConstData.Instance.Quest.ContainsKey(questModel.Value.Id))
                {
                    continue;
                }
                QuestData questData = ConstData.Instance.Quest[questModel.Value.Id];
                if (questData == null || questData.UnlockLevel > Info.Level || !CheckPrevQuest(questData.Type) || questData.Missions == null)
                {
                    continue;
                }
                // Each mission of the quest is tested on its own, so one progress event can
                // advance several missions of the same quest.
                for (int missionIdx = 0; missionIdx < questData.Missions.Count; ++missionIdx)
                {
                    QuestMissionData mission = questData.Missions[missionIdx];
                    if (mission == null || mission.Type != type)
                    {
                        continue;
                    }
                    // A mission with a ParamId counts only events whose paramId matches it; an
                    // empty ParamId matches any paramId.
                    if (!string.IsNullOrEmpty(mission.ParamId) && !mission.ParamId.Equals(paramId))
                    {
                        continue;
                    }
                    // Pads MissionsCount with zeros up to missionIdx. Example: with 1 stored entry
                    // and missionIdx 2, the loop runs for i = 2 and i = 1 and adds two zeros, so
                    // index 2 then exists.
                    for (int i = missionIdx - questModel.Value.MissionsCount.Count + 1; i > 0; --i)
                    {
                        questModel.Value.MissionsCount.Add(0);
                    }
                    // A mission already at its target is left alone and raises no event.
                    if (questModel.Value.MissionsCount[missionIdx] == mission.Count)
                    {
                        continue;
                    }
                    // For ItemRequest the stored value is first replaced by the live warehouse
                    // count, and FacilityCount and LivestockCount below use the placed facility
                    // count. In both cases the general branch further down still adds count before
                    // the cap is applied.
                    if (mission.Type == MissionType.ItemRequest)
                    {
                        if (string.IsNullOrEmpty(mission.ParamId))
                        {
                            continue;
                        }
                        questModel.Value.MissionsCount[missionIdx] = GetItemCount(mission.ParamId);
                    }
                    if (mission.Type == MissionType.FacilityCount || mission.Type == MissionType.LivestockCount)
                    {
                        if (string.IsNullOrEmpty(mission.ParamId))
                        {
                            continue;
                        }
                        questModel.Value.MissionsCount[missionIdx] = GetFacilityCount(mission.ParamId);
                    }
                    FacilityModel targetFacility;
                    // RepairFacility is set straight to its target once the first facility with
                    // that data id has a level above 0 or a production timestamp. Adding count and
                    // capping afterwards leave it at the target.
                    if (mission.Type == MissionType.RepairFacility && !string.IsNullOrEmpty(mission.ParamId) && IsFacilityExist(mission.ParamId, out targetFacility))
                    {
                        if (targetFacility.Level > 0 || targetFacility.ProducingAt > 0L)
                        {
                            questModel.Value.MissionsCount[missionIdx] = mission.Count;
                        }
                    }
                    // LevelCount missions store the current level instead of accumulating; every
                    // other mission type accumulates count.
                    if (mission.Type == MissionType.LevelCount)
                    {
                        questModel.Value.MissionsCount[missionIdx] = (int)Info.Level;
                    }
                    else
                    {
                        questModel.Value.MissionsCount[missionIdx] += count;
                    }
                    // Capped at the mission target, so any overshoot is not stored. Example:
                    // target 10, stored 8 and count 5 give 13, which is saved as 10.
                    if (questModel.Value.MissionsCount[missionIdx] > mission.Count)
                    {
                        questModel.Value.MissionsCount[missionIdx] = mission.Count;
                    }

                    // An event is raised for every matching mission; the completion flags are set
                    // only when the stored value equals the target.
                    bool isCompleted = questModel.Value.MissionsCount[missionIdx] == mission.Count;
                    GameEvent.GameEvent.OnQuest(null, new QuestEventArgs(questModel.Key, questData.Id, false, isCompleted, isCompleted));
                }
            }
        }

        /// <summary>
        /// クエスト完了状態になるかを判断する
        /// </summary>
        /// <param name="type">クエスト種別名</param>
        /// <param name="useCheat">チートコードスイッチ操作状態に従うか（true: スイッチの状態で返す, false: ミッションを達成しているかで返す）</param>
        /// <returns>true: 完了状態, false: 未達成</returns>
        public bool CheckQuestComplete(string type, bool useCheat = false)
        {
            // With useCheat true and the cheat view enabled, every quest is reported complete,
            // including unknown types.
            if (useCheat && SystemOption.EnableCheatView)
            {
                return true;
            }
            if (!Quests.ContainsKey(type))
            {
                return false;
            }
            QuestModel quest = Quests[type];
            if (!ConstData.Instance.Quest.ContainsKey(quest.Id))
            {
                return false;
            }
            QuestData questData = ConstData.Instance.Quest[quest.Id];
            // A progress list whose length differs from the mission list means the quest is not
            // complete.
            if (quest.MissionsCount.Count != questData.Missions.Count)
            {
                return false;
            }

            // Each mission is judged on fresh values where possible: inventory for ItemRequest,
            // placed facilities for FacilityCount and LivestockCount, the current level for
            // LevelCount, and the stored count otherwise. Any MelvatorTutorial mission makes the
            // quest incomplete here, as does an empty ParamId on a mission type that needs one.
            for (int i = 0; i < questData.Missions.Count; ++i)
            {
                int missionCount = quest.MissionsCount[i];
                QuestMissionData mission = questData.Missions[i];
                if (mission.Type == MissionType.ItemRequest)
                {
                    if (string.IsNullOrEmpty(mission.ParamId))
                    {
                        return false;
                    }
                    missionCount = GetItemCount(mission.ParamId);
                }
                else if (mission.Type == MissionType.FacilityCount || mission.Type == MissionType.LivestockCount)
                {
                    if (string.IsNullOrEmpty(mission.ParamId))
                    {
                        return false;
                    }
                    missionCount = GetFacilityCount(mission.ParamId);
                }
                else if (mission.Type == MissionType.LevelCount)
                {
                    missionCount = (int)Info.Level;
                }
                else if (mission.Type == MissionType.MelvatorTutorial)
                {
                    return false;
                }
                if (mission.Count > missionCount)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ミッションの現在数を取得する (納品対象)
        /// </summary>
        /// <param name="type">クエスト種別名</param>
        /// <param name="index">ミッション配列番目</param>
        /// <returns>ミッションの保有数</returns>
        public int GetQuestMissionCount(string type, int index)
        {
            // Returns 0 for an unknown type, an unknown quest, or an index beyond the mission
            // list.
            if (!Quests.ContainsKey(type))
            {
                return 0;
            }
            QuestModel quest = Quests[type];
            if (!ConstData.Instance.Quest.ContainsKey(quest.Id))
            {
                return 0;
            }
            QuestData questData = ConstData.Instance.Quest[quest.Id];

            if (questData.Missions.Count <= index)
            {
                return 0;
            }

            // Appends a single zero when the progress list is shorter than needed, before the
            // value is read.
            if (quest.MissionsCount.Count <= index)
            {
                quest.MissionsCount.Add(0);
            }

            QuestMissionData mission = questData.Missions[index];
            // The live-counted mission types return fresh values, as CheckQuestComplete computes
            // them; the other types return the stored progress.
            if (mission.Type == MissionType.ItemRequest)
            {
                if (string.IsNullOrEmpty(mission.ParamId))
                {
                    return 0;
                }
                return GetItemCount(mission.ParamId);
            }
            else if (mission.Type == MissionType.FacilityCount || mission.Type == MissionType.LivestockCount)
            {
                if (string.IsNullOrEmpty(mission.ParamId))
                {
                    return 0;
                }
                return GetFacilityCount(mission.ParamId);
            }
            else if (mission.Type == MissionType.LevelCount)
            {
                return (int)Info.Level;
            }
            else
            {
                return quest.MissionsCount[index];
            }
        }

        /// <summary>
        /// 指定した条件を含んでいるクエストが残っているか判定
        /// </summary>
        /// <param name="questData">クエストデータ</param>
        /// <param name="missionType">検索条件</param>
        /// <returns>true:有, false:無</returns>
        public bool HasQuestMission(QuestData questData, MissionType missionType)
        {
            // The given quest must have a first mission of missionType. The held quests are then
            // scanned by their first mission only, and the result is true when one of them with
            // that first mission type still has its reward unclaimed.
            if (questData == null || questData.Missions == null || questData.Missions.Count == 0 || questData.Missions[0].Type != missionType)
            {
                return false;
            }
            foreach (KeyValuePair<string, QuestModel> questPair in Quests)
            {
                QuestModel questModel = questPair.Value;
                // A held quest missing from master data, or one with no missions, ends the scan
                // with false instead of being skipped.
                if (!ConstData.Instance.Quest.ContainsKey(questModel.Id))
                {
                    return false;
                }
                QuestData questDataItem = ConstData.Instance.Quest[questModel.Id];
                if (0 == questDataItem.Missions.Count)
                {
                    return false;
                }
                QuestMissionData questMissionData = questDataItem.Missions[0];

                if (questMissionData.Type == missionType && !questModel.RewardReceived)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// イベントクエストを監視してみる
        /// </summary>
        /// <param name="type">クエストタイプ</param>
        /// <param name="paramId">クエストパラメータ</param>
        /// <param name="count">カウント値</param>
        private void CheckEventQuest(MissionType type, string paramId, int count)
        {
            // ウィークリーイベントが無ければ何もしない
            if (null == EventQuestWeekly)
            {
                return;
            }
            // Only the mission of the current step is tracked, so events meant for later steps are
            // ignored until the step advances.
            int eventStep = EventQuestWeekly.GetCurrentStep();
            if (EventQuestWeekly.Missions.Count <= eventStep || EventQuestWeekly.IsCompleted.Count <= eventStep)     // クエストのデータが更新されて減っていたらスルー
            {
                return;
            }
            QuestMissionData mission = EventQuestWeekly.Missions[eventStep];
            if (mission.Type != type)
            {
                return;
            }
            // An empty ParamId on the step's mission matches any paramId.
            if (!string.IsNullOrEmpty(mission.ParamId) && !mission.ParamId.Equals(paramId))
            {
                return;
            }

            //　イベント進行
            EventQuestWeekly.OnProgress(eventStep, count);
            // isCompleted is true only on the transition: the step's target is met, but
            // IsCompleted is not yet set for that step.
            bool isCompleted = EventQuestWeekly.IsComplete(eventStep) && !EventQuestWeekly.IsCompleted[eventStep];
            // The weekly event is reported under the type name "weekly" with no quest id.
            GameEvent.GameEvent.OnEventQuest(null, new QuestEventArgs("weekly", null, false, isCompleted, false));
        }

        /// <summary>
        /// ニュービーイベントを監視してみる
        /// </summary>
        /// <param name="type">クエストタイプ</param>
        /// <param name="paramId">クエストパラメータ</param>
        /// <param name="count">カウント値</param>
        private void CheckEventNewbie(MissionType type, string paramId, int count)
        {
            // Nothing is tracked before CheckEventNewbie() starts the event or after it has
            // completed.
            if (null == EventNewbie || EventNewbie.IsCompleted)
            {
                return;
            }
            EventNewbieData data;
            // The next step is looked up as Step + 1 in master data. Only Mission steps progress
            // here, so a next step of another type is not advanced by this method.
            if (!ConstData.Instance.EventNewbie.TryGetValue(EventNewbie.Step + 1, out data) || data.Type != NewbieDataType.Mission)
            {
                return;
            }
            if (data.MissionType != type)
            {
                return;
            }
            if (!string.IsNullOrEmpty(data.DataId) && data.DataId != paramId)
            {
                return;
            }
            // Count is clamped to the step target. Example: target 5, Count 4 and count 3 give 7,
            // which is stored as 5 and reported as complete under "newbie".
            EventNewbie.Count += count;
            if (EventNewbie.Count > data.Count)
            {
                EventNewbie.Count = data.Count;
            }
            bool isCompleted = EventNewbie.Count >= data.Count;
            GameEvent.GameEvent.OnEventQuest(null, new QuestEventArgs("newbie", null, false, isCompleted, false));
        }

        /// <summary>
        /// 指定したエリアIDが今解放できるかの判定
        /// </summary>
        /// <param name="areaId">エリアID</param>
        /// <returns>true: 解放できる, false: 解放できない</returns>
        public bool IsExpandableArea(string areaId)
        {
            // The numeric value is used only for the bridge ranges below; the master lookup uses
            // the original string.
            int areaIntId;     // 数値以外のエリアIDは解放不可
            if (!int.TryParse(areaId, out areaIntId))
            {
                return false;
            }

            FarmAreaUnlockData areaUnlockData;
            if (!ConstData.Instance.FarmAreaUnlock.TryGetValue(areaId, out areaUnlockData))
            {
                return false;
            }
            // An area that has already been expanded cannot be expanded again.
            if (Area.ExpandedAreas.Contains(areaId))
            {
                return false;
            }
            // Every bridge whose AreaIdMin to AreaIdMax range, inclusive, contains the area must
            // already be repaired. Example: an unrepaired bridge covering 5 to 8 blocks area "6";
            // once that bridge is repaired, or for area "9", it no longer blocks. Null bridge
            // entries are skipped.
            foreach (KeyValuePair<string, FarmBridgeData> bridgeInfo in ConstData.Instance.FarmBridge)
            {
                if (bridgeInfo.Value == null)
                {
                    continue;
                }
                string bridgeId = bridgeInfo.Key;
                FarmBridgeData bridgeData = bridgeInfo.Value;
                if (areaIntId >= bridgeData.AreaIdMin
                    && areaIntId <= bridgeData.AreaIdMax
                    && !Area.IsRepairedBridge(bridgeId))
                {
                    return false;
                }
            }
            return true;
        }

        #region 施設 / 家具
        /// <summary>
        /// 農地施設のキーを発行する
        /// </summary>
        /// <returns>キー文字列</returns>
        public string NewFacilityObjectId()
        {
            // Pre-increments FacilityCounter and returns it as the key, so a counter of 0 issues
            // "1". Removing a facility does not lower the counter, so this method does not issue
            // the same key twice.
            ++FacilityCounter;
            return FacilityCounter.ToString();
        }

        /// <summary>
        /// 対象施設/家具を作成した数を取得
        /// </summary>
        /// <param name="dataId">施設/家具データID</param>
        /// <returns>作成した数</returns>
        public int GetFacilityCount(string dataId)
        {
            // By default only placed facilities are counted.
            return GetFacilityCount(dataId, false);
        }

        /// <summary>
        /// 対象施設/家具を作成した数を取得
        /// </summary>
        /// <param name="dataId">施設/家具データID</param>
        /// <param name="countStored">true: 倉庫に保管中の分もカウントする</param>
        /// <returns>作成した数</returns>
        public int GetFacilityCount(string dataId, bool countStored)
        {
            int count = 0;
            foreach (var facility in Facility)
            {
                // Stored facilities are skipped unless countStored is true; deleted entries are
                // not filtered here.
                if (!countStored && facility.Value.IsStored)
                {
                    continue;
                }
                if (facility.Value.DataId == dataId)
                {
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// 指定した施設/家具 倉庫の保有数を取得
        /// </summary>
        /// <param name="dataId">施設/家具データID</param>
        /// <returns>保有数</returns>
        public int GetFacilityStoreCount(string dataId)
        {
            // Counts only stored copies of the data id, the complement of the default
            // GetFacilityCount.
            int count = 0;
            foreach (KeyValuePair<string, FacilityModel> item in Facility)
            {
                if (item.Value.DataId == dataId && item.Value.IsStored == true)
                {
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// 施設モデルに対応するランドマークデータを取得する
        /// レベル未設定の場合はレベル1のデータを参照する
        /// </summary>
        /// <param name="model">FacilityModel</param>
        /// <param name="landmarkData">LandmarkData</param>
        /// <returns>true: 取得できた, false: ランドマークではない、またはデータが見つからない</returns>
        public bool TryGetLandmarkData(FacilityModel model, out LandmarkData landmarkData)
        {
            // Only facilities whose master DecoType is Landmark have landmark rows; anything else
            // returns false with null data.
            FacilityData facilityData = null;
            landmarkData = null;

            // ランドマーク以外は処理対象外
            if (model == null || !ConstData.Instance.Facility.TryGetValue(model.DataId, out facilityData) || facilityData.DecoType != DecoType.Landmark)
            {
                return false;
            }

            // A model at level 0 resolves to its level 1 row, so GetDP can add a landmark bonus
            // for it.
            var level = (model.Level > 0) ? model.Level : 1;

            landmarkData = ConstData.Instance.Landmark.Find(t => t.DataId == model.DataId && t.Level == level);

            if (landmarkData == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// オブジェクトIDからデータ取得
        /// </summary>
        /// <param name="objectId">施設オブジェクトID</param>
        /// <param name="landmarkData">LandmarkData</param>
        /// <returns>true: 取得できた, false: 取得できなかった</returns>
        public bool TryGetLandmarkData(string objectId, out LandmarkData landmarkData)
        {
            // Unlike the model overload, this one uses model.Level unchanged, so a level-0
            // landmark resolves only if master data has a level 0 row.
            landmarkData = null;

            FacilityModel model = null;
            FacilityData facilityData = null;

            // ランドマーク以外は処理対象外
            if (!string.IsNullOrEmpty(objectId) && Facility.TryGetValue(objectId, out model) && ConstData.Instance.Facility.TryGetValue(model.DataId, out facilityData) && facilityData.DecoType == DecoType.Landmark)
            {
                landmarkData = ConstData.Instance.Landmark.Find(t => t.DataId == model.DataId && t.Level == model.Level);
            }

            if (landmarkData == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 所持している倉庫内の対象施設を一つ取得
        /// </summary>
        /// <param name="dataId">施設/家具データID</param>
        /// <param name="objectId">施設ID</param>
        /// <param name="model">施設モデル</param>
        /// <returns>true: 倉庫の中に指定した施設があり, false: 指定した施設はない</returns>
        public bool TryGetStoredFacility(string dataId, out string objectId, out FacilityModel model)
        {
            // Returns the first stored match in dictionary order. On failure objectId is an empty
            // string and model is null.
            foreach (KeyValuePair<string, FacilityModel> item in Facility)
            {
                if (item.Value.DataId == dataId && item.Value.IsStored)
                {
                    objectId = item.Key;
                    model = item.Value;
                    return true;
                }
            }
            objectId = string.Empty;
            model = null;
            return false;
        }

        /// <summary>
        /// 対象施設がいくつ設置状態になっているか
        /// </summary>
        /// <param name="dataId">施設/家具データID</param>
        /// <returns>指定施設設置数</returns>
        public int HowManyInstalled(string dataId)
        {
            // Counts placed copies of the data id. Entries with DeletedAt set are still counted as
            // long as they are not stored.
            int count = 0;
            foreach (KeyValuePair<string, FacilityModel> item in Facility)
            {
                if (dataId.Equals(item.Value.DataId) && !item.Value.IsStored)
                {
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// 複数の施設が設置状態であるかの判定
        /// </summary>
        /// <param name="dataIds">施設/家具データID (配列)</param>
        /// <returns>true: どれも設置状態であった, false: いずれか一つでも未設置だった</returns>
        public bool AreInstalled(List<string> dataIds)
        {
            // Builds the set of data ids currently placed and checks each requested id against it.
            // An empty request list gives true, and an id repeated in the list needs only one
            // placed copy.
            HashSet<string> all = new HashSet<string>();
            foreach (var item in Facility)
            {
                if (!string.IsNullOrEmpty(item.Value.DataId) && !item.Value.IsStored)
                {
                    all.Add(item.Value.DataId);
                }
            }
            for (int i = 0; i < dataIds.Count; ++i)
            {
                if (!all.Contains(dataIds[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 対象施設の購入上限に達しているかどうか
        /// </summary>
        /// <param name="dataId">施設/家具データID</param>
        /// <returns>true: すでに上限数に達している, false: まだ設置できる</returns>
        public bool IsFacilityLimit(string dataId)
        {
            // A limit of 0 means unlimited. Otherwise the facility is at its limit once the placed
            // count reaches the sum of MaxCount over the unlocked sales tiers that FindSalesInfo
            // adds up.
            int current = 0;
            int limit = 0;
            SalesInformationData sales = FindSalesInfo(dataId, out current, out limit);
            if (limit == 0)
            {
                return false;
            }
            if (current < limit)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 施設 次に建設する施設で得られる経験値
        /// </summary>
        /// <param name="facilityId">PK: 施設/家具データID</param>
        /// <returns>次に建設する施設で得られる経験値</returns>
        public int GetFacilityExp(string facilityId)
        {
            // An unknown data id gives 0.
            if (!ConstData.Instance.Facility.ContainsKey(facilityId))
            {
                return 0;
            }
            int count = 0;
            // Counts built copies, those with Level above 0, whether stored or placed.
            foreach (KeyValuePair<string, FacilityModel> item in Facility)
            {
                if (item.Value.DataId == facilityId && item.Value.Level > 0)
                {
                    ++count;
                }
            }
            int total = 0;
            List<SalesInformationData> salesList = ConstData.Instance.SalesInformation.FindAll(x => x.ObjectId == facilityId);
            if (salesList == null)
            {
                return 0;
            }
            // Walks the sales tiers adding up MaxCount and returns the BuildExp of the first tier
            // whose running total reaches the built count. Example: tiers with MaxCount 1 and 2
            // and BuildExp 10 and 20; 0 or 1 built gives 10, 2 or 3 gives 20, and 4 or more gives
            // 0.
            foreach (SalesInformationData sales in salesList)
            {
                total += sales.MaxCount;
                if (count <= total)
                {
                    return sales.BuildExp;
                }
            }
            return 0;
        }

        /// <summary>
        /// 施設/家具 販売情報参照基点となる次のアンロックレベル
        /// </summary>
        /// <param name="facilityId">PK: 施設/家具データID</param>
        /// <returns>アンロックレベル -1: 全て解放済み</returns>
        public int GetFacilityNextUnlockLevel(string facilityId)
        {
            // Returns the UnlockLevel of the tier FindSalesInfo selects: the current tier with
            // room, the next locked tier when the unlocked ones are full, or the last tier. The
            // result is -1 only when there is no sales data.
            SalesInformationData sales = FindSalesInfo(facilityId);
            if (sales == null)
            {
                return -1;
            }
            return sales.UnlockLevel;
        }

        /// <summary>
        /// 施設データID検索
        ///
        /// 施設/家具を指定した物と倉庫に保管中の施設/家具2つが存在した場合は
        /// 設置済みの施設の販売情報データを返却する。
        /// </summary>
        /// <param name="facilityId">施設/家具データID</param>
        /// <returns>販売情報データ</returns>
        public SalesInformationData FindSalesInfo(string facilityId)
        {
            // Counts placed facilities only, discarding the count and the limit.
            int current = 0;
            int limit = 0;
            return FindSalesInfo(facilityId, false, out current, out limit);
        }

        /// <summary>
        /// 施設データID検索
        ///
        /// 施設/家具を指定した物と倉庫に保管中の施設/家具2つが存在した場合は
        /// 設置済みの施設の販売情報データを返却する。
        /// </summary>
        /// <param name="facilityId">施設/家具データID</param>
        /// <param name="current">取得した場合はその数の設置数</param>
        /// <param name="limit">設置可能な上限</param>
        /// <returns>販売情報データ</returns>
        public SalesInformationData FindSalesInfo(string facilityId, out int current, out int limit)
        {
            return FindSalesInfo(facilityId, false, out current, out limit);
        }

        /// <summary>
        /// 施設データID検索
        ///
        /// 施設/家具を指定した物と倉庫に保管中の施設/家具2つが存在した場合は
        /// isCountStoredによって販売情報データを決める
        /// isCountStored true: 保管中の施設/家具 false: 設置済みの施設/家具
        /// isCountStoredの値によって返ってくるデータが異なる
        /// </summary>
        /// <param name="facilityId">PK: 施設/家具データID</param>
        /// <param name="isCountStored">true: 保管中の施設/家具も数に加える, false: 数に加えない</param>
        /// <param name="current">取得した場合はその数の設置数</param>
        /// <param name="limit">設置可能な上限</param>
        /// <returns>施設に対する販売情報データ</returns>
        public SalesInformationData FindSalesInfo(string facilityId, bool isCountStored, out int current, out int limit)
        {
            // current is set before the data checks, so it holds the count even when null is
            // returned; limit stays 0 in that case.
            current = GetFacilityCount(facilityId, isCountStored);
            limit = 0;
            if (!ConstData.Instance.Facility.ContainsKey(facilityId))
            {
                return null;
            }
            List<SalesInformationData> sales = ConstData.Instance.SalesInformation.FindAll(x => x.ObjectId == facilityId);
            if (sales.Count == 0)
            {
                return null;
            }
            SalesInformationData cache = null;

            // Walks the tiers in master order. limit adds up MaxCount over unlocked tiers only,
            // and the selected tier is the first unlocked one that still has room, or one reached
            // while limit is still 0. Reaching a locked tier ends the walk and selects that tier
            // if none was chosen yet; if every tier is unlocked and full, the last tier is
            // selected.
            for (int i = 0; i < sales.Count; ++i)
            {
                var data = sales[i];
                if (data == null)
                {
                    continue;
                }

                // Example: tiers (unlock 1, max 2) and (unlock 5, max 3) at level 3. With 1
                // placed, the first tier is chosen and limit is 2. With 2 placed, the first tier
                // is full, so the locked second tier is chosen, limit stays 2, and
                // CheckBuyFacility then reports FacilityCountMax.
                if (data.UnlockLevel > Info.Level)
                {
                    if (cache == null)
                    {
                        cache = data;
                    }
                    break;
                }
                // Only tiers with an UnlockLevel at or below the player's level reach this line,
                // so locked tiers never add to limit.
                limit += data.MaxCount;
                if (cache == null)
                {
                    // A running limit of 0, from leading tiers with MaxCount 0, counts as room.
                    // This matches the unlimited meaning of 0 in IsFacilityLimit.
                    if (current < limit || limit == 0)
                    {
                        cache = data;
                    }
                }
            }
            if (cache == null)
            {
                // Every tier was unlocked and full, so the last tier stands in as the selection.
                cache = sales[sales.Count - 1];
            }
            return cache;
        }

        /// <summary>
        /// 購入可能か
        /// </summary>
        /// <param name="dataId">施設データID</param>
        /// <returns>購入可能か</returns>
        public ResultType CheckBuyFacility(string dataId)
        {
            HashSet<CurrencyType> types;
            Dictionary<string, int> lackMaterial;
            return CheckBuyFacility(dataId, out types, out lackMaterial);
        }

        /// <summary>
        /// 購入可能か
        /// </summary>
        /// <param name="dataId">施設データID</param>
        /// <param name="types">購入に必要な通貨の種類</param>
        /// <param name="lackMaterial">不足素材リスト</param>
        /// <returns>購入可能か</returns>
        public ResultType CheckBuyFacility(string dataId, out HashSet<CurrencyType> types, out Dictionary<string, int> lackMaterial)
        {
            // The outputs start empty and are filled as the checks run. The checks run in a fixed
            // order and the first failure decides the result: missing sales data, count limit,
            // unlock level, missing facility data, green points, then prices.
            types = new HashSet<CurrencyType>();
            lackMaterial = new Dictionary<string, int>();
            int current = 0;
            int limit = 0;
            SalesInformationData sales = FindSalesInfo(dataId, out current, out limit);
            if (sales == null)
            {
                return ResultType.NotExistsData;
            }

            // A limit of 0 is unlimited and skips this test.
            if (limit > 0 && limit <= current)
            {
                return ResultType.FacilityCountMax;
            }

            // This is reached mainly when the very first tier is still locked: limit is then 0,
            // the count test is skipped, and the locked tier's UnlockLevel fails here.
            if (sales.UnlockLevel > Info.Level)
            {
                return ResultType.UnlockLevel;
            }

            FacilityData facilityData;
            if (!ConstData.Instance.Facility.TryGetValue(sales.ObjectId, out facilityData))
            {
                return ResultType.NotExistsData;
            }

            // A negative GreenPoint consumes decoration points counted by GetDP. Example: total 30
            // and used 25 leave 5 free; a facility at -8 needs 8, so the result is
            // NotEnoughGreenPoint.
            if (facilityData.GreenPoint < 0)
            {
                int total = 0;
                int use = 0;
                GetDP(out total, out use);
                if (total - use < System.Math.Abs(facilityData.GreenPoint))
                {
                    return ResultType.NotEnoughGreenPoint;
                }
            }

            if (sales.PriceInfo != null)
            {
                // Every currency in the price list is recorded in types even when it is
                // affordable. Shortfalls go into lackMaterial keyed by currency id.
                for (int i = 0; i < sales.PriceInfo.Count; ++i)
                {
                    SalesPrice price = sales.PriceInfo[i];
                    if (!types.Contains(price.Currency))
                    {
                        types.Add(price.Currency);
                    }
                    switch (price.Currency)
                    {
                        case CurrencyType.GameMoney:
                            // Game money is checked under the id that SpendCurrency maps GameMoney
                            // to; the shortfall is the price minus current money.
                            if (!CheckCurrency("10100000", price.Price))
                            {
                                lackMaterial["10100000"] = price.Price - Info.GameMoney;
                            }
                            break;
                        case CurrencyType.Cash:
                            // Cash is checked through CashHelper rather than CheckCurrency, and
                            // its shortfall is recorded under the id that SpendCurrency maps Cash
                            // to.
                            if (!Melvator.Util.CashHelper.GetHelper().CheckCash(this, price.Price))
                            {
                                lackMaterial["10200000"] = price.Price - Info.Cash;
                            }
                            break;
                        case CurrencyType.MelvatorPoint:
                            if (!CheckCurrency(price.Id, price.Price))
                            {
                                // Melvator points are kept per id; a missing id counts as 0, so
                                // the whole price becomes the shortfall.
                                int point = Info.MelvatorPoint.ContainsKey(price.Id) ? Info.MelvatorPoint[price.Id] : 0;
                                lackMaterial[price.Id] = price.Price - point;
                            }
                            break;
                    }
                }
                if (0 < lackMaterial.Count)
                {
                    // Two or more short currencies give the generic NotEnoughCurrency. A single
                    // shortfall is mapped to a specific result by the currency type found for its
                    // id.
                    if (2 <= lackMaterial.Count)
                    {
                        return ResultType.NotEnoughCurrency;
                    }

                    CurrencyData currencyData;
                    string key = lackMaterial.Keys.FirstOrDefault();
                    if (ConstData.Instance.Currency.TryGetValue(key, out currencyData))
                    {
                        if (currencyData.Type == CurrencyType.Cash)
                        {
                            return ResultType.NotEnoughCash;
                        }
                        else if (currencyData.Type == CurrencyType.GameMoney)
                        {
                            return ResultType.NotEnoughGameMoney;
                        }
                        else if (currencyData.Type == CurrencyType.MelvatorPoint)
                        {
                            return ResultType.NotEnoughMelvatorPoint;
                        }
                    }
                }
            }
            return ResultType.OK;
        }

        /// <summary>
        /// 施設/家具 販売情報参照用ダミーデータ作成
        /// </summary>
        /// <param name="dataId">施設データID</param>
        /// <returns>ダミーデータ</returns>
        public static SalesInformationData newDummySalesInfomationData(string dataId)
        {
            // Placeholder sales data for a data id: unlock level 0, MaxCount 0 (read as unlimited
            // by IsFacilityLimit and CheckBuyFacility), and a single Cash price of 0, with no open
            // or close date.
            return new SalesInformationData
                {
                    Id = dataId,
                    ShopType = ShopType.Deco,
                    ObjectId = dataId,
                    UnlockLevel = 0,
                    MaxCount = 0,
                    PriceInfo = new List<SalesPrice>() {
                        new SalesPrice() {
                            Currency = CurrencyType.Cash,
                            Price = 0
                        }
                    },
                    BuildExp = 0,
                    OpenDate = null,
                    CloseDate = null
                };
        }

        /// <summary>
        /// Facilityオブジェクトを取得する。
        /// </summary>
        /// <param name="col">column</param>
        /// <param name="row">row</param>
        /// <returns>Facilityオブジェクト</returns>
        public FacilityModel GetFacilityAt(int col, int row)
        {
            string objectId = string.Empty;
            // Same lookup with the object id discarded.
            return GetFacilityAt(col, row, out objectId);
        }

        /// <summary>
        /// Facilityオブジェクトを取得する。
        /// </summary>
        /// <param name="col">column</param>
        /// <param name="row">row</param>
        /// <param name="objectId">FacilityのオブジェクトID</param>
        /// <returns>Facilityオブジェクト</returns>
        public FacilityModel GetFacilityAt(int col, int row, out string objectId)
        {
            objectId = string.Empty;

            // マップの範囲外か
            if (col < 0 || row < 0 || col - 1 >= Define.FarmColSize || row - 1 >= Define.FarmRowSize)
            {
                // Coordinates rejected by this bounds test return null, with objectId left empty.
                return null;
            }

            foreach (KeyValuePair<string, FacilityModel> data in Facility)
            {
                FacilityModel model = data.Value;

                // Stored facilities are off the map and cannot be hit.
                if (model.IsStored)
                {
                    continue;
                }

                FacilityData facilityData = null;
                if (!ConstData.Instance.Facility.TryGetValue(model.DataId, out facilityData))
                {
                    continue;
                }

                int colSize = facilityData.ColSize;
                int rowSize = facilityData.RowSize;
                // A rotated facility swaps its column and row extents. Example: a 2-by-3 facility,
                // rotated, covers 3 columns and 2 rows from its Col and Row.
                if (model.Rotate)
                {
                    colSize = facilityData.RowSize;
                    rowSize = facilityData.ColSize;
                }
                // The cell is tested as a 1-by-1 rectangle, and the first covering facility in
                // dictionary order wins.
                if (IsIntersect(col, row, 1, 1, model.Col, model.Row, colSize, rowSize))
                {
                    objectId = data.Key;
                    return model;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the key of the first facility in dictionary order whose DataId matches, whether
        /// stored or placed, or null when none matches.
        /// </summary>
        public string GetFacilityObjectId(string dataId)
        {
            foreach (KeyValuePair<string, FacilityModel> item in Facility)
            {
                if (item.Value != null && item.Value.DataId == dataId)
                {
                    return item.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// 指定地点に設置可能かどうか判定する
        /// </summary>
        /// <param name="col">列</param>
        /// <param name="row">行</param>
        /// <param name="colSize">対象施設の占有する列数</param>
        /// <param name="rowSize">対象施設の占有する行数</param>
        /// <param name="objectId">オブジェクトID</param>
        /// <param name="data">対象施設</param>
        /// <returns>true: 設置できる, false: 設置できない</returns>
        public bool IsLandable(int col, int row, int colSize, int rowSize, string objectId, FacilityData data)
        {
            // Same test with no facilities excluded.
            return IsLandable(col, row, colSize, rowSize, objectId, null, data);
        }

        /// <summary>
        /// 指定地点に設置可能かどうか判定する
        /// </summary>
        /// <param name="col">列</param>
        /// <param name="row">行</param>
        /// <param name="colSize">対象施設の占有する列数</param>
        /// <param name="rowSize">対象施設の占有する行数</param>
        /// <param name="objectId">オブジェクトID</param>
        /// <param name="exceptObjectId">判定には考慮しない施設のObjectIDリスト</param>
        /// <param name="data">対象施設</param>
        /// <returns>true: 設置できる, false: 設置できない</returns>
        public bool IsLandable(int col, int row, int colSize, int rowSize, string objectId, HashSet<string> exceptObjectId, FacilityData data)
        {
            // Grid bounds, unrepaired bridges and unexpanded areas are checked first for every
            // caller, before any facility is looked at.
            if (!IsLandableArea(col, row, colSize, rowSize))
            {
                return false;
            }

            // 障害物の場合は、判定をとばして可能にする
            if (data != null && data.Type == FacilityType.Obstacle)
            {
                return true;
            }

            // When facility data is supplied, collision is decided on the live terrain tiles by
            // IsLandableClient; the model-based scan below runs only when data is null.
            if (data != null)
            {
                return IsLandableClient(col, row, colSize, rowSize, objectId, exceptObjectId, data);
            }

            // Records cells of the candidate footprint already claimed by an allowed
            // floor-and-decoration overlap, indexed relative to col and row; IsOverlapable fills
            // it.
            bool[,] checkOverland = new bool[colSize, rowSize];
            foreach (KeyValuePair<string, FacilityModel> item in Facility)
            {
                FacilityModel model = item.Value;

                if (exceptObjectId != null && exceptObjectId.Contains(item.Key))
                {
                    // Object ids in exceptObjectId are ignored entirely.
                    continue;
                }


                FacilityData facilityData = null;
                // Facilities without master data, the one being moved (objectId), deleted ones and
                // stored ones do not block.
                if (!ConstData.Instance.Facility.TryGetValue(model.DataId, out facilityData) || item.Key == objectId || item.Value.DeletedAt > 0 || item.Value.IsStored)
                {
                    continue;
                }
                if (facilityData.Type == FacilityType.Livestock || facilityData.Type == FacilityType.Melvator)
                {
                    // 動物はContinue
                    continue;
                }

                int facility1ColSize = model.Rotate ? facilityData.RowSize : facilityData.ColSize;
                int facility1RowSize = model.Rotate ? facilityData.ColSize : facilityData.RowSize;
                // Any intersecting facility blocks unless IsOverlapable accepts it. In this branch
                // data is null, and IsOverlapable returns false for a null landing facility, so
                // every intersection blocks.
                if (IsIntersect(col, row, colSize, rowSize, model.Col, model.Row, facility1ColSize, facility1RowSize) && !IsOverlapable(ref checkOverland, col, colSize, row, rowSize, item.Value, facilityData, data))
                {
                    // 触れている&& OverLay不可能地点
                    return false;
                }
            }

            // 障害物チェック
            if (Obstacles != null)
            {
                FacilityData facilityData = null;
                foreach (var item in Obstacles)
                {
                    if (item.Value == null)
                    {
                        continue;
                    }

                    // item.Keyは 1001_1001_1 と言った形になっている。3つ目は障害物IDだが、通常施設と同様の施設として判定を行う
                    // データ的には1001として取得
                    string facilityId = item.Key.Split('_')[0];
                    if (!ConstData.Instance.Facility.TryGetValue(facilityId, out facilityData))
                    {
                        continue;
                    }
                    // Each recorded obstacle position uses the unrotated master footprint of the
                    // obstacle's facility id, and any intersection blocks.
                    HashSet<KeyValuePair<int, int>> places = item.Value;
                    foreach (KeyValuePair<int, int> place in places)
                    {
                        int col2 = place.Key;
                        int row2 = place.Value;
                        if (IsIntersect(col, row, colSize, rowSize, col2, row2, facilityData.ColSize, facilityData.RowSize))
                        {
                            // 触れている
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 配置可能エリアか
        ///
        /// 橋、未購入農地は配置禁止とする
        /// </summary>
        /// <param name="col">column</param>
        /// <param name="row">row</param>
        /// <param name="colSize">column size</param>
        /// <param name="rowSize">row size</param>
        /// <returns>true: 配置可能, false: 配置不可能</returns>
        private bool IsLandableArea(int col, int row, int colSize, int rowSize)
        {
            // マップの範囲外なら配置不可
            if (col < 0 || row < 0 || col + colSize - 1 >= Define.FarmColSize || row + rowSize - 1 >= Define.FarmRowSize)
            {
                // The whole footprint must fit: col + colSize - 1 must be below FarmColSize.
                // Example: col 10 with colSize 3 covers columns 10 to 12, so FarmColSize must be
                // greater than 12.
                return false;
            }

            // The rectangles of unrepaired bridges are no-build zones.
            foreach (var pair in ConstData.Instance.FarmBridge)
            {
                string bridgeId = pair.Key;
                FarmBridgeData bridgeData = pair.Value;

                // 解放済みの橋は対象外
                if (Area.IsRepairedBridge(bridgeId))
                {
                    continue;
                }

                // 橋の位置チェック
                if (IsIntersect(col, row, colSize, rowSize, bridgeData.AreaCol, bridgeData.AreaRow, bridgeData.AreaColSize, bridgeData.AreaRowSize))
                {
                    // 範囲外に重なってたら配置不可
                    return false;
                }
            }

            // Every cell listed for an area not yet expanded is a no-build cell, and touching any
            // one of them rejects the placement. A null ExpandedAreas treats all areas as
            // unexpanded.
            foreach (var pair in ConstData.Instance.FarmArea)
            {
                string areaId = pair.Key;
                FarmAreaData areaData = pair.Value;

                // 解放済みの農地は対象外
                if (Area.ExpandedAreas != null && Area.ExpandedAreas.Contains(areaId))
                {
                    continue;
                }

                // 農地内にいるかチェック
                foreach (var pos in areaData.Positions)
                {
                    if (IsIntersect(col, row, colSize, rowSize, pos.Col, pos.Row, 1, 1))
                    {
                        // 範囲外に重なってたら配置不可
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 未解放の農地エリアと重なってはいないか
        /// </summary>
        /// <param name="col">座標</param>
        /// <param name="row">座標</param>
        /// <param name="colSize">マス数横</param>
        /// <param name="rowSize">マス数縦</param>
        /// <param name="areaId">フィールドがかかっている未解放のエリア</param>
        /// <returns>true 重なっている false 重なっていない</returns>
        public bool IsOnUnexpandedArea(int col, int row, int colSize, int rowSize, out string areaId)
        {
            // Same area test as IsLandableArea, but it reports which area blocks. areaId is
            // assigned on each pass, so on true it names the first unexpanded area in master order
            // that the footprint touches; on false it is an empty string.
            foreach (var pair in ConstData.Instance.FarmArea)
            {
                areaId = pair.Key;
                FarmAreaData areaData = pair.Value;

                // 解放済みの農地は対象外
                if (Area.ExpandedAreas != null && Area.ExpandedAreas.Contains(areaId))
                {
                    continue;
                }

                // 農地内にいるかチェック
                foreach (var pos in areaData.Positions)
                {
                    if (IsIntersect(col, row, colSize, rowSize, pos.Col, pos.Row, 1, 1))
                    {
                        // 範囲外に重なってたら配置不可
                        return true;
                    }
                }
            }

            areaId = string.Empty;
            return false;
        }

        /// <summary>
        /// 指定地点に設置可能かどうか判定する
        /// </summary>
        /// <param name="col">列</param>
        /// <param name="row">行</param>
        /// <param name="colSize">対象施設の占有する列数</param>
        /// <param name="rowSize">対象施設の占有する行数</param>
        /// <param name="objectId">オブジェクトID</param>
        /// <param name="exceptObjectId">判定には考慮しない施設のObjectIDリスト</param>
        /// <param name="data">対象施設</param>
        /// <returns>true: 設置できる, false: 設置できない</returns>
        public bool IsLandableClient(int col, int row, int colSize, int rowSize, string objectId, HashSet<string> exceptObjectId, FacilityData data)
        {
            // Reads the tile map of the running farm through Farm.Instance.Terrain. A null tile
            // manager rejects every placement.
            TileMgr tiles = Melvator.Farm.Farm.Instance.Terrain.Tiles;
            if (tiles == null)
            {
                return false;
            }

            // Every cell of the footprint must be a valid tile before any occupant is looked at.
            for (int xPos = col; xPos < col + colSize; ++xPos)
            {
                for (int yPos = row; yPos < row + rowSize; ++yPos)
                {
                    // あたり判定
                    if (!tiles.IsValidTile(xPos, yPos))
                    {
                        return false;
                    }

                    Tile tile = tiles.GetTileByIndex(xPos, yPos);
                    // A floor may not stack on another floor, and may go under a facility only if
                    // that facility is decoration-like (Deco, FruitBush, FruitTree or Treasure).
                    // Occupants that isExceptFacility ignores never block.
                    if (data.DecoType == DecoType.Floor) //床ならば
                    {
                        if (tile.Floor != null && !isExceptFacility(tile.Floor, exceptObjectId, objectId))
                        {
                            return false;
                        }

                        // 床上の施設チェック
                        if (tile.Facility != null)
                        {
                            FacilityType type1 = tile.Facility.Data.Type;
                            bool isDeco = (type1 == FacilityType.Deco) || (type1 == FacilityType.FruitBush) || (type1 == FacilityType.FruitTree) || (type1 == FacilityType.Treasure);

                            if (!isDeco && !isExceptFacility(tile.Facility, exceptObjectId, objectId))
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // 施設(床を除く)
                        if (tile.Facility != null && !isExceptFacility(tile.Facility, exceptObjectId, objectId))
                        {
                            return false;
                        }

                        // 床上の施設チェック
                        if (tile.Floor != null)
                        {
                            // A non-floor facility needs an empty facility slot on every tile, and
                            // may stand on a floor only if it is itself decoration-like.
                            FacilityType type2 = data.Type;
                            bool isDeco = (type2 == FacilityType.Deco) || (type2 == FacilityType.FruitBush) || (type2 == FacilityType.FruitTree) || (type2 == FacilityType.Treasure);
                            if (!isDeco && !isExceptFacility(tile.Floor, exceptObjectId, objectId))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// facilityが除外に含まれているか
        /// </summary>
        /// <param name="facility">判定する施設</param>
        /// <param name="exceptObjectId">判定には考慮しない施設のObjectIDリスト</param>
        /// <param name="floatingObjectId">移動中の施設のObjectID</param>
        /// <returns>true: 除外対象, false: 除外対象ではない</returns>
        public bool isExceptFacility(Melvator.Farm.Facility facility, HashSet<string> exceptObjectId, string floatingObjectId)
        {
            // Decides whether a tile occupant should be ignored. A null occupant, one in the
            // caller's exclusion set, one without master data, the facility being moved, a deleted
            // one and a stored one are all ignored; only the rest block placement.
            if (facility == null)
            {
                return true;
            }
            if (exceptObjectId != null && exceptObjectId.Contains(facility.ObjectId))
            {
                return true;
            }

            if (!ConstData.Instance.Facility.ContainsKey(facility.DataId))
            {
                return true;
            }

            if (facility.ObjectId == floatingObjectId)
            {
                return true;
            }

            if (facility.Model.DeletedAt > 0)
            {
                return true;
            }

            if (facility.Model.IsStored)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 重なり合っているか
        /// </summary>
        /// <param name="checks">配置可能エリアの2次元配列</param>
        /// <param name="col">column</param>
        /// <param name="colSize">column size</param>
        /// <param name="row">row</param>
        /// <param name="rowSize">row size</param>
        /// <param name="model">farm content model data </param>
        /// <param name="curntData">current target data </param>
        /// <param name="landFacilityData">land facility data </param>
        /// <returns>Check over layed </returns>
        public bool IsOverlapable(ref bool[,] checks, int col, int colSize, int row, int rowSize, FacilityModel model, FacilityData curntData, FacilityData landFacilityData)
        {
            // Allows overlap only between exactly one floor and one decoration-like facility
            // (Deco, FruitBush, FruitTree or Treasure). Two floors or two non-floors never
            // overlap, and neither does a floor with a non-decoration. A null on either side
            // returns false.
            if (landFacilityData == null || curntData == null)
            {
                return false;
            }
            // 両方床じゃない場合か、両方床の場合は重ねられない
            if ((landFacilityData.DecoType != DecoType.Floor && curntData.DecoType != DecoType.Floor) || (landFacilityData.DecoType == DecoType.Floor && curntData.DecoType == DecoType.Floor))
            {
                return false;
            }
            // Whichever side is not the floor is the one that must be decoration-like.
            FacilityData comparedData = (landFacilityData.DecoType == DecoType.Floor) ? curntData : landFacilityData;

            bool isDeco = (comparedData.Type == FacilityType.FruitBush) || (comparedData.Type == FacilityType.FruitTree) || (comparedData.Type == FacilityType.Deco) || (comparedData.Type == FacilityType.Treasure);
            if (!isDeco)
            {
                return false;
            }

            int minCol;
            int maxCol;
            int minRow;
            int maxRow;
            // The overlap rectangle is built from the model's position and curntData's unrotated
            // master size.
            GetCollideRect(col, row, colSize, rowSize, model, curntData, out minCol, out minRow, out maxCol, out maxRow);
            for (int i = minCol; i <= maxCol; ++i)
            {
                for (int j = minRow; j <= maxRow; ++j)
                {
                    // Cells are indexed from the candidate's origin. A cell outside the candidate
                    // footprint, or one already claimed by an earlier overlap in the same
                    // IsLandable call, rejects the overlap, so each cell can be shared with at
                    // most one existing facility.
                    int colIndex = i - col;
                    int rowIndex = j - row;
                    if (colIndex < 0 || colIndex >= checks.GetLength(0) || rowIndex >= checks.GetLength(1) || 0 > rowIndex)
                    {
                        return false;
                    }
                    if (checks[colIndex, rowIndex])
                    {
                        return false;
                    }
                    else
                    {
                        // Claiming the cell here makes a second overlapping facility on the same
                        // cell fail the test above.
                        checks[colIndex, rowIndex] = true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 当たり判定の矩形を取得
        /// </summary>
        /// <param name="facility1Col">指定施設用のcolumn</param>
        /// <param name="facility1Row">指定施設用のrow</param>
        /// <param name="facility1ColSize">指定施設用のcolsize</param>
        /// <param name="facility1RowSize">指定施設用のrowsize</param>
        /// <param name="facility2">対象となる施設</param>
        /// <param name="facility2Data">対象となる施設のデータ</param>
        /// <param name="minCol">ターゲットとなる施設の最小のcol</param>
        /// <param name="minRow">ターゲットとなる施設の最小のrow</param>
        /// <param name="maxCol">ターゲットとなる施設の最大のcol</param>
        /// <param name="maxRow">ターゲットとなる施設の最大のrow</param>
        private void GetCollideRect(int facility1Col, int facility1Row, int facility1ColSize, int facility1RowSize, FacilityModel facility2, FacilityData facility2Data, out int minCol, out int minRow, out int maxCol, out int maxRow)
        {
            // Intersection of two rectangles in inclusive cells: on each axis it takes the larger
            // start and the smaller end. Example: columns 2..4 (col 2, size 3) and 3..6 (col 3,
            // size 4) give minCol 3 and maxCol 4. IsLandable calls this only after IsIntersect has
            // succeeded.
            int facility1EndCol = facility1ColSize - 1;
            int facility1EndRow = facility1RowSize - 1;
            int facility2EndCol = facility2Data.ColSize - 1;
            int facility2EndRow = facility2Data.RowSize - 1;
            minCol = (facility1Col < facility2.Col) ? facility2.Col : facility1Col;
            maxCol = (facility1Col + facility1EndCol > facility2.Col + facility2EndCol) ? facility2.Col + facility2EndCol : facility1Col + facility1EndCol;
            minRow = (facility1Row < facility2.Row) ? facility2.Row : facility1Row;
            maxRow = (facility1Row + facility1EndRow > facility2.Row + facility2EndRow) ? facility2.Row + facility2EndRow : facility1Row + facility1EndRow;
        }

        /// <summary>
        /// 2つの矩形が重なっているか
        /// </summary>
        /// <param name="col1">矩形1のcolumn</param>
        /// <param name="row1">矩形1のrow</param>
        /// <param name="colSize1">矩形1のcolumn size</param>
        /// <param name="rowSize1">矩形1のrow size</param>
        /// <param name="col2">矩形2のcolumn</param>
        /// <param name="row2">矩形2のrow</param>
        /// <param name="colSize2">矩形2のcolumn size</param>
        /// <param name="rowSize2">矩形2のrow size</param>
        /// <returns>true: 重なっている, false: 重なっていない</returns>
        private bool IsIntersect(int col1, int row1, int colSize1, int rowSize1, int col2, int row2, int colSize2, int rowSize2)
        {
            // Rectangles cover cells from start to start + size - 1 inclusive, and they intersect
            // unless one lies wholly past the other on some axis. Example: (0,0,2,2) covers
            // columns 0..1, so a rectangle starting at column 2 only touches its edge and does not
            // intersect.
            return !(col2 > col1 + colSize1 - 1
                || col2 + colSize2 - 1 < col1
                || row2 > row1 + rowSize1 - 1
                || row2 + rowSize2 - 1 < row1);
        }

        /// <summary>
        /// 施設IDが存在するかどうか
        /// </summary>
        /// <param name="dataId">施設データID</param>
        /// <returns>true: 保有している, false: 保有していない</returns>
        public bool IsFacilityExist(string dataId)
        {
            // Matches stored and placed facilities alike, and stops at the first match.
            foreach (KeyValuePair<string, FacilityModel> item in Facility)
            {
                if (item.Value.DataId.Equals(dataId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 施設IDの検索
        /// </summary>
        /// <param name="dataId">施設データID</param>
        /// <param name="model">ユーザーが保有する施設情報</param>
        /// <returns>true: 保有している, false: 保有していない</returns>
        public bool IsFacilityExist(string dataId, out FacilityModel model)
        {
            // model receives the first match in dictionary order, or null when there is none.
            model = null;
            foreach (KeyValuePair<string, FacilityModel> item in Facility)
            {
                if (item.Value.DataId.Equals(dataId))
                {
                    model = item.Value;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region アイテム & ストレージ
        /// <summary>
        /// 対象のアイテムが格納できる倉庫のIDを返す
        /// </summary>
        /// <param name="itemId">アイテムID</param>
        /// <returns>対象施設なしの場合は空文字</returns>
        public string FindWarehouseId(string itemId)
        {
            ItemData itemData;
            // An empty or unknown item id gives an empty string; otherwise the item's type
            // decides.
            if (string.IsNullOrEmpty(itemId) || !ConstData.Instance.Item.TryGetValue(itemId, out itemData))
            {
                return string.Empty;
            }
            return FindWarehouseId(itemData.Type);
        }

        /// <summary>
        /// 対象アイテムが含まれているItemStorageを探す
        /// </summary>
        /// <param name="itemType">アイテム種別</param>
        /// <returns>見つからなかったら空文字列</returns>
        public string FindWarehouseId(ItemType itemType)
        {
            // Returns the first warehouse in master order whose ContainableItemTypes includes the
            // type, whether or not the user owns it. Entries with no type list are skipped.
            JsonStore<WarehouseData> jsonStore = ConstData.Instance.Warehouse;
            foreach (KeyValuePair<string, WarehouseData> pair in jsonStore)
            {
                if (pair.Value == null || pair.Value.ContainableItemTypes == null)
                {
                    continue;
                }
                if (pair.Value.ContainableItemTypes.Contains(itemType))
                {
                    return pair.Key;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// アイテムが入っている倉庫の取得
        /// </summary>
        /// <param name="itemId">アイテムID</param>
        /// <returns>アイテムが入っている倉庫 入っていない場合はnullが返ります</returns>
        public WarehouseModel FindWarehouse(string itemId)
        {
            ItemData itemData;
            // An unknown item id gives null; item id mapping is not applied here.
            if (!ConstData.Instance.Item.TryGetValue(itemId, out itemData))
            {
                return null;
            }
            return FindWarehouse(itemData.Type);
        }

        /// <summary>
        /// アイテムの種類から、ユーザーが所持している倉庫を返す
        /// </summary>
        /// <param name="itemType">アイテム種類</param>
        /// <returns>対象種別の倉庫 見つからない場合はnull</returns>
        public WarehouseModel FindWarehouse(ItemType itemType)
        {
            WarehouseModel warehouseModel = null;
            JsonStore<WarehouseData> jsonStore = ConstData.Instance.Warehouse;
            // Each master warehouse that can hold the type overwrites warehouseModel through
            // TryGetValue, which writes null when the user lacks that warehouse. The result is
            // therefore the user's copy of the last matching master entry, or null.
            foreach (KeyValuePair<string, WarehouseData> pair in jsonStore)
            {
                if (!pair.Value.ContainableItemTypes.Contains(itemType))
                {
                    continue;
                }
                Warehouse.TryGetValue(pair.Key, out warehouseModel);
            }
            return warehouseModel;
        }

        /// <summary>
        /// 通貨を獲得する
        /// </summary>
        /// <param name="dataId">獲得する通貨のdataid</param>
        /// <param name="amount">獲得通貨の数量</param>
        /// <param name="log">ログ</param>
        public void EarnCurrency(string dataId, int amount, string log = "")
        {
            // An unknown currency id is ignored without a log entry.
            if (!ConstData.Instance.Currency.ContainsKey(dataId))
            {
                return;
            }
            var cData = ConstData.Instance.Currency[dataId];

            // before and after feed the currency history record, and they stay 0 for types that do
            // not set them.
            int before = 0;
            int after = 0;

            // ここはサーバーログ向け作成
            switch (cData.Type)
            {
                case CurrencyType.GameMoney:
                    before = Info.GameMoney;
                    // Game money also adds to Status.TotalGameMoney and counts toward
                    // GameMoneyGather missions with the same amount.
                    Info.GameMoney = (ObscuredInt)(Info.GameMoney + amount);
                    after = Info.GameMoney;
                    Status.TotalGameMoney += amount;
                    CheckMission(MissionType.GameMoneyGather, "10100000", amount);
                    break;
                case CurrencyType.Cash:
                    // Cash is never credited here. The call is logged as an error, and the history
                    // record below is still written with before and after at 0.
                    Logger.Instance.LogErrorFormat("EarnCurrency", "call with CurrencyType.Cash {0} {1} {2}", dataId, amount, log);
                    break;
                case CurrencyType.FairyDrop:
                    before = Info.FairyDrop;
                    Info.FairyDrop += amount;
                    after = Info.FairyDrop;
                    break;
                case CurrencyType.GachaTicket:
                    before = Info.GachaTicket;
                    Info.GachaTicket += amount;
                    after = Info.GachaTicket;
                    break;
                case CurrencyType.GiftCoin:
                    before = Info.GiftCoin;
                    Info.GiftCoin += amount;
                    after = Info.GiftCoin;
                    break;
                case CurrencyType.SlotTicket:
                    before = Info.SlotTicket;
                    Info.SlotTicket += amount;
                    after = Info.SlotTicket;
                    break;
                case CurrencyType.MelvatorPoint:
                    // Per-id Melvator point balances are created at 0 on the first credit.
                    if (!Info.MelvatorPoint.ContainsKey(dataId))
                    {
                        Info.MelvatorPoint[dataId] = 0;
                    }
                    before = Info.MelvatorPoint[dataId];
                    Info.MelvatorPoint[dataId] += amount;
                    after = Info.MelvatorPoint[dataId];
                    break;
                case CurrencyType.CashShopBonusTicket:
                    before = Info.CashShopBonusTicket;
                    Info.CashShopBonusTicket += amount;
                    after = Info.CashShopBonusTicket;
                    break;
            }

            // Every credit is written to the currency history with SessionContext, which may be
            // null. The last argument tells whether FirstPaidAt is set.
            Logger.Instance.WriteRdbCurrencyHistoryLog(SessionContext, cData.Type, dataId, log, before, amount, 0, 0, after, Info.FirstPaidAt != 0);
        }

        /// <summary>
        /// 通貨を獲得する
        /// </summary>
        /// <param name="list">通貨リスト</param>
        public void EarnCurrency(List<DataInfo> list)
        {
            // A null list does nothing and null entries are skipped; each entry is credited with
            // an empty log text.
            if (list == null)
            {
                return;
            }
            for (int i = 0; i < list.Count; ++i)
            {
                DataInfo info = list[i];
                if (info == null)
                {
                    continue;
                }
                EarnCurrency(info.DataId, info.Count);
            }
        }

        /// <summary>
        /// 通貨獲得クライアントイベント
        /// </summary>
        /// <param name="sender">イベント発行者</param>
        /// <param name="dataId">通貨・アイテムデータID</param>
        /// <param name="amount">数量</param>
        public void EventEarnCurrency(object sender, string dataId, int amount, bool showDropItem = true)
        {
            // Notifies the client only and changes no balance. EarnCurrency changes balances and
            // raises no client event.
            GameEvent.GameEvent.OnCurrencyEarn(sender, new CurrencyEventArgs(dataId, amount, showDropItem));
        }

        /// <summary>
        /// 通貨獲得クライアントイベント
        /// </summary>
        /// <param name="sender">イベント発行者</param>
        /// <param name="list">通貨リスト</param>
        public void EventEarnCurrency(object sender, List<DataInfo> list)
        {
            if (list == null)
            {
                return;
            }
            for (int i = 0; i < list.Count; ++i)
            {
                DataInfo info = list[i];
                if (info == null)
                {
                    continue;
                }
                EventEarnCurrency(sender, info.DataId, info.Count);
            }
        }

        /// <summary>
        /// 通貨を消費する
        /// </summary>
        /// <param name="data">販売情報データ</param>
        /// <param name="log">ログ</param>
        /// <returns>false: 販売情報に価格が無い場合</returns>
        public bool SpendCurrency(SalesInformationData data, string log = "")
        {
            // Returns false only for missing data or an empty price list.
            if (data == null || data.PriceInfo == null || data.PriceInfo.Count <= 0)
            {
                return false;
            }

            for (int i = 0; i < data.PriceInfo.Count; ++i)
            {
                SalesPrice priceInfo = data.PriceInfo[i];
                string dataId = string.Empty;
                // Cash and GameMoney prices map to fixed currency ids and Melvator points use the
                // price's own id; other currency types leave dataId empty.
                switch (priceInfo.Currency)
                {
                    case CurrencyType.Cash:
                        dataId = "10200000";
                        break;
                    case CurrencyType.GameMoney:
                        dataId = "10100000";
                        break;
                    case CurrencyType.MelvatorPoint:
                        dataId = priceInfo.Id;
                        break;
                }
                // Each price is spent on its own and its result is ignored, so a true return does
                // not mean every price was paid. A Cash price, for instance, is logged and refused
                // by SpendCurrency(string).
                SpendCurrency(dataId, priceInfo.Price, log);
            }
            return true;
        }

        /// <summary>
        /// 通貨を消費する
        /// </summary>
        /// <param name="dataId">消費する通貨のdataid</param>
        /// <param name="amount">消費通貨の数量</param>
        /// <param name="log">ログ</param>
        /// <returns>false: 所持している通貨が不足している場合</returns>
        public bool SpendCurrency(string dataId, int amount, string log = "")
        {
            // The balance test runs first. An unknown id or too small a balance returns false with
            // nothing changed.
            if (!CheckCurrency(dataId, amount))
            {
                return false;
            }

            var cData = ConstData.Instance.Currency[dataId];
            int before = 0;
            int after = 0;
            switch (cData.Type)
            {
                case CurrencyType.GameMoney:
                    before = Info.GameMoney;
                    Info.GameMoney = (ObscuredInt)(Info.GameMoney - amount);
                    after = Info.GameMoney;
                    break;
                case CurrencyType.Cash:
                    // Cash is refused here even after the balance test passes: the error is logged
                    // and false is returned, with Info.Cash unchanged and no history record
                    // written.
                    Logger.Instance.LogErrorFormat("SpendCurrency", "call with CurrencyType.Cash {0} {1} {2}", dataId, amount, log);
                    return false;
                case CurrencyType.FairyDrop:
                    before = Info.FairyDrop;
                    Info.FairyDrop -= amount;
                    after = Info.FairyDrop;
                    break;
                case CurrencyType.GachaTicket:
                    before = Info.GachaTicket;
                    Info.GachaTicket -= amount;
                    after = Info.GachaTicket;
                    break;
                case CurrencyType.GiftCoin:
                    before = Info.GiftCoin;
                    Info.GiftCoin -= amount;
                    after = Info.GiftCoin;
                    break;
                case CurrencyType.SlotTicket:
                    before = Info.SlotTicket;
                    Info.SlotTicket -= amount;
                    after = Info.SlotTicket;
                    break;
                case CurrencyType.MelvatorPoint:
                    // CheckCurrency has already required the balance to cover amount.
                    before = Info.MelvatorPoint[dataId];
                    Info.MelvatorPoint[dataId] -= amount;
                    after = Info.MelvatorPoint[dataId];
                    break;
                case CurrencyType.CashShopBonusTicket:
                    before = Info.CashShopBonusTicket;
                    Info.CashShopBonusTicket -= amount;
                    after = Info.CashShopBonusTicket;
                    break;
            }
            // The amount is written negated, so debits and credits share one history format.
            Logger.Instance.WriteRdbCurrencyHistoryLog(SessionContext, cData.Type, dataId, log, before, -amount, 0, 0, after, Info.FirstPaidAt != 0);
            return true;
        }

        /// <summary>
        /// 通貨を消費する
        /// </summary>
        /// <param name="list">消費する通貨のdataidと数量のリスト</param>
        /// <returns>false: 所持している通貨が不足している場合</returns>
        public bool SpendCurrency(List<DataInfo> list)
        {
            // Entries are spent one at a time and the loop stops at the first failure, leaving
            // earlier entries already deducted. CheckCurrency(List<CountData>) runs the same
            // per-entry test without changing anything. A null list returns false.
            if (list == null)
            {
                return false;
            }
            for (int i = 0; i < list.Count; ++i)
            {
                DataInfo info = list[i];
                if (info == null)
                {
                    continue;
                }

                if (!SpendCurrency(info.DataId, info.Count))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 通貨消費クライアントイベント
        /// </summary>
        /// <param name="sender">イベント発行者</param>
        /// <param name="dataId">通貨・アイテムデータID</param>
        /// <param name="amount">数量</param>
        public void EventSpendCurrency(object sender, string dataId, int amount)
        {
            // Spend notifications pass false as the third CurrencyEventArgs argument, the one
            // EventEarnCurrency names showDropItem.
            GameEvent.GameEvent.OnCurrencySpend(sender, new CurrencyEventArgs(dataId, amount, false));
        }

        /// <summary>
        /// 通貨消費クライアントイベント
        /// </summary>
        /// <param name="sender">イベント発行者</param>
        /// <param name="list">通貨リスト</param>
        public void EventSpendCurrency(object sender, List<CountData> list)
        {
            if (list == null)
            {
                return;
            }
            for (int i = 0; i < list.Count; ++i)
            {
                CountData data = list[i];
                if (data == null)
                {
                    continue;
                }
                EventSpendCurrency(sender, data.DataId, data.Count);
            }
        }

        /// <summary>
        /// 名前から所持通貨数チェック
        /// </summary>
        /// <param name="dataId">通貨データID</param>
        /// <param name="amount">指定した通貨の所持数</param>
        /// <returns>false: 所持数が足りていない</returns>
        public bool CheckCurrency(string dataId, int amount)
        {
            // Unknown ids are never affordable. For Melvator points a missing id counts as 0, so
            // an amount of 0 or less still passes.
            if (!ConstData.Instance.Currency.ContainsKey(dataId))
            {
                return false;
            }

            var cData = ConstData.Instance.Currency[dataId];
            switch (cData.Type)
            {
                case CurrencyType.GameMoney:
                    return Info.GameMoney >= amount;
                case CurrencyType.Cash:
                    return Info.Cash >= amount;
                case CurrencyType.FairyDrop:
                    return Info.FairyDrop >= amount;
                case CurrencyType.GachaTicket:
                    return Info.GachaTicket >= amount;
                case CurrencyType.GiftCoin:
                    return Info.GiftCoin >= amount;
                case CurrencyType.SlotTicket:
                    return Info.SlotTicket >= amount;
                case CurrencyType.MelvatorPoint:
                    var x = (Info.MelvatorPoint.ContainsKey(dataId) ? Info.MelvatorPoint[dataId] : 0);
                    return x >= amount;
                case CurrencyType.CashShopBonusTicket:
                    return Info.CashShopBonusTicket >= amount;
            }
            return false;
        }

        /// <summary>
        /// ゲーム内通貨所持数チェック
        /// </summary>
        /// <param name="list">チェックする通貨のdataidと数量のリスト</param>
        /// <returns>false: 所持数が足りていない</returns>
        public bool CheckCurrency(List<CountData> list)
        {
            // A null list gives false, null entries are skipped, and an empty list gives true.
            // Each entry is compared with the full balance on its own, so two entries with the
            // same id are not summed.
            if (list == null)
            {
                return false;
            }
            for (int i = 0; i < list.Count; ++i)
            {
                CountData data = list[i];
                if (data == null)
                {
                    continue;
                }
                if (!CheckCurrency(data.DataId, data.Count))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 通貨の取得
        /// </summary>
        /// <param name="dataId">通貨データID</param>
        /// <returns>取得した通貨</returns>
        public int GetCurrency(string dataId)
        {
            // Unknown ids and unhandled currency types read as 0.
            if (!ConstData.Instance.Currency.ContainsKey(dataId))
            {
                return 0;
            }

            var cData = ConstData.Instance.Currency[dataId];
            switch (cData.Type)
            {
                case CurrencyType.GameMoney:
                    return Info.GameMoney;
                case CurrencyType.Cash:
                    return Info.Cash;
                case CurrencyType.FairyDrop:
                    return Info.FairyDrop;
                case CurrencyType.GachaTicket:
                    return Info.GachaTicket;
                case CurrencyType.GiftCoin:
                    return Info.GiftCoin;
                case CurrencyType.SlotTicket:
                    return Info.SlotTicket;
                case CurrencyType.MelvatorPoint:
                    var x = (Info.MelvatorPoint.ContainsKey(dataId) ? Info.MelvatorPoint[dataId] : 0);
                    return x;
                case CurrencyType.CashShopBonusTicket:
                    return Info.CashShopBonusTicket;
            }
            return 0;
        }

        /// <summary>
        /// アイテムを獲得する
        /// </summary>
        /// <param name="itemId">アイテムID</param>
        /// <param name="count">数</param>
        /// <param name="ignoreCapacity">保管庫容量状態を無視するか（true: 容量状態を無視する）</param>
        /// <returns>true 格納に成功 false 格納庫がいっぱい</returns>
        public bool EarnItem(string itemId, int count, bool ignoreCapacity = false)
        {
            // The id is mapped first, so stock is always kept under the mapped id.
            itemId = GetItemId(itemId);
            if (!ignoreCapacity)
            {
                string id;
                // Capacity is checked unless ignoreCapacity is set. Expansion materials pass the
                // check anyway, because the pass flag is given as true.
                if (!CheckEarnItem(itemId, count, out id, true))
                {
                    return false;
                }
            }
            // The target is the first master warehouse for the item's type, fetched with the
            // indexer from the user's Warehouse dictionary.
            string warehouseId = FindWarehouseId(itemId);
            WarehouseModel warehouse = Warehouse[warehouseId];
            // Creates the stock entry on the first receipt, and adds to it afterwards.
            if (!warehouse.Storage.ContainsKey(itemId))
            {
                warehouse.Storage.Add(itemId, count);
            }
            else
            {
                warehouse.Storage[itemId] += count;
            }
            return true;
        }

        /// <summary>
        /// アイテム獲得クライアントイベント
        /// </summary>
        /// <param name="sender">イベント発行者</param>
        /// <param name="itemId">アイテムデータID</param>
        /// <param name="count">数量</param>
        public void EventEarnItem(object sender, string itemId, int count)
        {
            // The defaults show the drop effect and the gauge, but no bonus.
            EventEarnItem(sender, itemId, count, true, true);
        }

        /// <summary>
        /// アイテム獲得クライアントイベント
        /// </summary>
        /// <param name="sender">イベント発行者</param>
        /// <param name="itemId">アイテムデータID</param>
        /// <param name="count">数量</param>
        /// <param name="showDropItem">獲得演出の表示可否</param>
        /// <param name="showGauge">獲得演出のゲージ変化の表示可否</param>
        public void EventEarnItem(object sender, string itemId, int count, bool showDropItem, bool showGauge)
        {
            EventEarnItem(sender, itemId, count, showDropItem, showGauge, false);
        }

        /// <summary>
        /// アイテム獲得クライアントイベント
        /// </summary>
        /// <param name="sender">イベント発行者</param>
        /// <param name="itemId">アイテムデータID</param>
        /// <param name="count">数量</param>
        /// <param name="showDropItem">獲得演出の表示可否</param>
        /// <param name="showGauge">獲得演出のゲージ変化の表示可否</param>
        /// <param name="showBonus">ボーナス演出の表示可否</param>
        public void EventEarnItem(object sender, string itemId, int count, bool showDropItem, bool showGauge, bool showBonus)
        {
            GameEvent.GameEvent.OnItemEarn(sender, new ItemEventArgs(itemId, count, showDropItem, showGauge, showBonus));
        }

        /// <summary>
        /// アイテム獲得の確認
        /// </summary>
        /// <param name="itemId">アイテムID</param>
        /// <param name="count">数</param>
        /// <param name="capacityFullWarehouseId">容量が足りなくなった倉庫のID</param>
        /// <returns>true: 格納できる状態</returns>
        public bool CheckEarnItem(string itemId, int count, out string capacityFullWarehouseId, bool PassCheckCapacityForExpandMaterial = true)
        {
            // Expansion materials skip the capacity test when PassCheckCapacityForExpandMaterial
            // is true, which is the default.
            capacityFullWarehouseId = string.Empty;

            // 拡張用素材は容量チェックを行わない
            if (IsExpandMaterial(itemId) && PassCheckCapacityForExpandMaterial)
            {
                return true;
            }

            string warehouseId = FindWarehouseId(itemId);
            if (string.IsNullOrEmpty(warehouseId))
            {
                return false;
            }
            // capacityFullWarehouseId is set before the remaining checks, so it names the
            // warehouse on every later return, including a true one.
            capacityFullWarehouseId = warehouseId;
            WarehouseModel warehouse = Warehouse.ContainsKey(warehouseId) ? Warehouse[warehouseId] : null;
            if (warehouse == null)
            {
                return false;
            }

            // Capacity comes from the setting row matching the warehouse id and its current level.
            // A missing row counts as full.
            WarehouseSettingData settingData = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == warehouseId && x.Level == warehouse.Level);
            if (settingData == null)
            {
                return false;
            }

            int expandBonus = 0;
            if (WarehouseExpand.ContainsKey(warehouseId))
            {
                expandBonus = WarehouseExpand[warehouseId];
            }
            // The items fit when total stock plus count is at most base capacity plus the
            // WarehouseExpand bonus. Example: capacity 50, bonus 10 and stock 55; 5 more fits
            // exactly at 60, but 6 more does not.
            if (warehouse.GetTotalCount() + count > settingData.Capacity + expandBonus)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// アイテム獲得の確認(複数 配列で指定)
        /// </summary>
        /// <param name="iteminfos">(itemid, count)</param>
        /// <param name="capacityFullWarehouseId">容量が足りなくなった倉庫のID</param>
        /// <returns>true 格納できる状態 false 容量足りない</returns>
        public bool CheckEarnItemList(Dictionary<string, int> iteminfos, out string capacityFullWarehouseId)
        {
            capacityFullWarehouseId = string.Empty;

            // Counts are summed per warehouse so that several items sharing one warehouse are
            // judged together. Example: 3 of one item and 4 of another in the same warehouse are
            // tested as 7.
            Dictionary<string, int> pushiteminfos = new Dictionary<string, int>();

            // 同じ倉庫のアイテムは、合算して判定を行う。
            foreach (var record in iteminfos)
            {
                if (IsExpandMaterial(record.Key)) //拡張用素材は所持上限はない
                {
                    continue;
                }

                var warehouseId = FindWarehouseId(record.Key);

                // Items with no warehouse are skipped rather than failing the check.
                if (string.IsNullOrEmpty(warehouseId))
                {
                    continue;
                }

                if (pushiteminfos.ContainsKey(warehouseId))
                {
                    pushiteminfos[warehouseId] += record.Value; //vauleに加算
                }
                else
                {
                    pushiteminfos.Add(warehouseId, record.Value);
                }
            }

            return CheckWarehouseCapacity(pushiteminfos, out capacityFullWarehouseId);
        }

        /// <summary>
        /// アイテム獲得の確認(複数 リストで指定)
        /// </summary>
        /// <param name="iteminfos">アイテムIDリスト</param>
        /// <param name="countinfos">個数リスト</param>
        /// <param name="capacityFullWarehouseId">容量が足りなくなった倉庫のID</param>
        /// <returns>true 格納できる状態 false 容量が足りない</returns>
        public bool CheckEarnItemList(List<string> iteminfos, List<int> countinfos, out string capacityFullWarehouseId)
        {
            capacityFullWarehouseId = string.Empty;
            // Lists of different lengths are rejected before anything else is checked.
            if (iteminfos.Count != countinfos.Count)
            {
                return false;
            }

            Dictionary<string, int> pushiteminfos = new Dictionary<string, int>();
            for (int i = 0; i < iteminfos.Count; i++)
            {
                if (IsExpandMaterial(iteminfos[i])) //拡張用素材は所持上限はない
                {
                    continue;
                }

                var warehouseId = FindWarehouseId(iteminfos[i]);
                if (string.IsNullOrEmpty(warehouseId))
                {
                    continue;
                }

                if (pushiteminfos.ContainsKey(warehouseId))
                {
                    pushiteminfos[warehouseId] += countinfos[i]; //vauleに加算
                }
                else
                {
                    pushiteminfos.Add(warehouseId, countinfos[i]);
                }
            }

            return CheckWarehouseCapacity(pushiteminfos, out capacityFullWarehouseId);
        }

        /// <summary>
        /// アイテムIDが拡張材かどうか
        /// </summary>
        /// <param name="itemid">アイテムID</param>
        /// <returns>true: 拡張用素材, false: それ以外</returns>
        private bool IsExpandMaterial(string itemid)
        {
            ItemData itemData;

            if (string.IsNullOrEmpty(itemid) || !ConstData.Instance.Item.TryGetValue(itemid, out itemData))
            {
                return false;
            }

            // Both storage and land expansion materials count as expansion materials, and both
            // bypass capacity limits.
            return (itemData.Type == ItemType.StorageExpansionMaterial || itemData.Type == ItemType.LandExpansionMaterial);
        }

        /// <summary>
        /// 容量から、格納できるかどうかの確認を行う。
        /// </summary>
        /// <param name="pushiteminfos">倉庫IDごとの格納数</param>
        /// <param name="capacityFullWarehouseId">容量が足りなくなった倉庫のID</param>
        /// <returns>true 格納できる状態 false 容量が足りない</returns>
        public bool CheckWarehouseCapacity(Dictionary<string, int> pushiteminfos, out string capacityFullWarehouseId)
        {
            // An empty dictionary gives true with an empty id.
            capacityFullWarehouseId = string.Empty;

            foreach (var pushiteminfo in pushiteminfos)
            {
                string warehouseId = pushiteminfo.Key;
                // Assigned before each warehouse is tested, so on false it names the failing
                // warehouse and on true the last one tested.
                capacityFullWarehouseId = warehouseId;

                if (string.IsNullOrEmpty(warehouseId))
                {
                    continue;
                }
                WarehouseModel warehouse = Warehouse.ContainsKey(warehouseId) ? Warehouse[warehouseId] : null;
                if (warehouse == null)
                {
                    // A warehouse the user does not own, or one whose level has no setting row,
                    // counts as full.
                    return false;
                }

                WarehouseSettingData settingData = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == warehouseId && x.Level == warehouse.Level);
                if (settingData == null)
                {
                    return false;
                }

                int expandBonus = 0;
                if (WarehouseExpand.ContainsKey(warehouseId))
                {
                    expandBonus = WarehouseExpand[warehouseId];
                }
                int pushCount = pushiteminfo.Value;
                if (warehouse.GetTotalCount() + pushCount > settingData.Capacity + expandBonus)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// アイテムを消費する
        /// </summary>
        /// <param name="itemId">アイテムID</param>
        /// <param name="count">数</param>
        /// <returns>true: 指定した数消費できた, false: 保有数が足りない</returns>
        public bool SpendItem(string itemId, int count)
        {
            // マッピングされている場合はマッピング先のIDで消費する
            ItemMappingData mapping;
            // A mapped id is spent from the stock of the id it maps to.
            if (ConstData.Instance.ItemMapping.TryGetValue(itemId, out mapping))
            {
                itemId = mapping.IdMapped;
            }
            if (!CheckSpendItem(itemId, count))
            {
                return false;
            }
            // A count of 0 or less passes the check and changes nothing. An entry spent down to 0
            // stays in Storage.
            if (count > 0)
            {
                WarehouseModel warehouse = FindWarehouse(itemId);
                warehouse.Storage[itemId] -= count;
            }
            return true;
        }

        /// <summary>
        /// アイテム消費クライアントイベント
        /// </summary>
        /// <param name="sender">イベント発行者</param>
        /// <param name="itemId">アイテムデータID</param>
        /// <param name="count">数量</param>
        public void EventSpendItem(object sender, string itemId, int count)
        {
            GameEvent.GameEvent.OnItemSpend(sender, new ItemEventArgs(itemId, count));
        }

        /// <summary>
        /// アイテムの消費チェック
        /// </summary>
        /// <param name="itemId">アイテムID</param>
        /// <param name="count">数</param>
        /// <returns>true: 指定した数消費できるか, false: 指定した数の保有数がない</returns>
        public bool CheckSpendItem(string itemId, int count)
        {
            // A missing warehouse gives false. A missing stock entry counts as 0, so a count of 0
            // or less is always spendable.
            itemId = GetItemId(itemId);
            WarehouseModel warehouse = FindWarehouse(itemId);
            if (warehouse == null)
            {
                return false;
            }
            int currentCount = warehouse.Storage.ContainsKey(itemId) ? warehouse.Storage[itemId] : 0;
            return currentCount >= count;
        }

        /// <summary>
        /// 原材料が足りてるかどうか
        /// </summary>
        /// <param name="materials">消費物</param>
        /// <returns>原材料が足りて入るかどうか</returns>
        public bool CheckMaterials(List<CountData> materials)
        {
            // Ids found in the currency table are checked as currency and everything else as
            // items; every entry must pass.
            foreach (CountData material in materials)
            {
                // 所持物がお金
                if (ConstData.Instance.Currency.ContainsKey(material.DataId))
                {
                    if (!CheckCurrency(material.DataId, material.Count))
                    {
                        return false;
                    }
                }
                else // 所持物がアイテム
                {
                    if (!CheckSpendItem(material.DataId, material.Count))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 原材料を消費する
        /// </summary>
        /// <param name="materials">消費物</param>
        public void SpendMaterials(List<CountData> materials, BaseSessionContext context = null, string log = null)
        {
            // Nothing is checked here and each result is ignored. CheckMaterials applies the same
            // currency-or-item split as a test that changes nothing.
            foreach (CountData material in materials)
            {
                // 所持物がお金
                if (ConstData.Instance.Currency.ContainsKey(material.DataId))
                {
                    SpendCurrency(material.DataId, material.Count, log);
                }
                else // 所持物がアイテム
                {
                    SpendItem(material.DataId, material.Count);
                }
            }
        }

        /// <summary>
        /// 原材料消費クライアントイベント
        /// </summary>
        /// <param name="sender">イベント発行者</param>
        /// <param name="materials">消費物リスト</param>
        public void EventSpendMaterials(object sender, List<CountData> materials)
        {
            foreach (CountData material in materials)
            {
                // 所持物がお金
                if (ConstData.Instance.Currency.ContainsKey(material.DataId))
                {
                    // Currency spends here pass true as the third CurrencyEventArgs argument,
                    // whereas EventSpendCurrency passes false.
                    GameEvent.GameEvent.OnCurrencySpend(sender, new CurrencyEventArgs(material.DataId, material.Count, true));
                }
                else // 所持物がアイテム
                {
                    GameEvent.GameEvent.OnItemSpend(sender, new ItemEventArgs(material.DataId, material.Count));
                }
            }
        }

        /// <summary>
        /// アイテムの数を取得
        /// </summary>
        /// <param name="itemId">アイテムID</param>
        /// <returns>指定アイテムの数</returns>
        public int GetItemCount(string itemId)
        {
            // Reads the stock of the mapped id; no warehouse or no entry gives 0.
            itemId = GetItemId(itemId);
            WarehouseModel warehouse = FindWarehouse(itemId);
            if (warehouse == null || !warehouse.Storage.ContainsKey(itemId))
            {
                return 0;
            }
            return warehouse.Storage[itemId];
        }

        /// <summary>
        /// アイテムIDの取得
        /// </summary>
        /// <param name="itemId">アイテムID</param>
        /// <returns>アイテムID(マッピング変更)</returns>
        public string GetItemId(string itemId)
        {
            // The mapping is applied once, and the mapped id is not looked up again.
            ItemMappingData mapping;
            if (ConstData.Instance.ItemMapping.TryGetValue(itemId, out mapping))
            {
                itemId = mapping.IdMapped;
            }
            return itemId;
        }

        /// <summary>
        /// 指定のアイテムIDを生産している施設が幾ら有るか
        /// </summary>
        /// <param name="itemId">アイテムID</param>
        /// <returns>生産中の施設が幾ら有るか</returns>
        public int GetProducingItemCount(string itemId)
        {
            // Counts occurrences in every facility's Producing list, placed or stored, so one
            // facility producing the id twice counts twice.
            int count = 0;
            foreach (KeyValuePair<string, FacilityModel> facility in Facility)
            {
                foreach (string id in facility.Value.Producing)
                {
                    if (id == itemId)
                    {
                        ++count;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// 無料収穫かどうかを返す
        /// </summary>
        /// <param name="dataId">野菜データID</param>
        /// <returns>true: 成長中ではなく、所持物にもなく、レベルが一定以下の場合, false: 上記以外</returns>
        public bool CheckFreeCrop(string dataId)
        {
            // A crop is free when the player is at or below the level setting (15 by default) and
            // the crop is neither growing nor in stock.
            int level = SettingData.GetSettingValueAsInteger("FreeCropUserLevel", 15);
            if (Info.Level <= level && GetProducingItemCount(dataId) == 0 && GetItemCount(dataId) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 指定アイテムが消費された際に、所持分と成長中の分を合わせて野菜が残るかを判定する
        /// </summary>
        /// <param name="itemId">アイテムID</param>
        /// <param name="count">消費アイテム数</param>
        /// <param name="checkVegetableOnly">野菜のみを判定対象とする</param>
        /// <param name="vegetableId">残らなくなるアイテムID</param>
        /// <returns>true: 残る, false: 残らない</returns>
        public bool CheckWillRemain(string itemId, int count, bool checkVegetableOnly, out string vegetableId)
        {
            // Wraps the single item as a one-entry list for the list overload.
            List<CountData> countData = new List<CountData>();
            countData.Add(new CountData { DataId = itemId, Count = count });
            vegetableId = string.Empty;
            return CheckWillRemain(countData, checkVegetableOnly, out vegetableId);
        }

        /// <summary>
        /// 複数のアイテムが消費された際に、所持分と成長中の分を合わせて野菜が残るかを判定する
        /// </summary>
        /// <param name="materials">アイテムリスト</param>
        /// <param name="checkVegetableOnly">checkVegetableOnly</param>
        /// <param name="vegetableId">vegetableId</param>
        public bool CheckWillRemain(List<CountData> materials, bool checkVegetableOnly, out string vegetableId)
        {
            vegetableId = string.Empty;
            foreach (CountData material in materials)
            {
                string id = material.DataId;
                // An item whose stock exceeds the amount consumed will remain. Otherwise stock
                // plus the copies in production must exceed the amount. Example: stock 2, consume
                // 2 and 1 growing gives 3 > 2, so the item remains; with none growing, 2 ≤ 2, so
                // the method returns false with that id.
                int count = GetItemCount(material.DataId);
                if (count > material.Count)
                {
                    continue;
                }
                // Ids without item data, and non-vegetables when checkVegetableOnly is set, are
                // not judged and cannot cause false.
                if (!ConstData.Instance.Item.ContainsKey(id))
                {
                    continue;
                }
                ItemData item = ConstData.Instance.Item[id];
                if (checkVegetableOnly && item.Type != ItemType.Vegetable)
                {
                    continue;
                }
                int producing = GetProducingItemCount(id);
                if (producing + count <= material.Count)
                {
                    vegetableId = material.DataId;
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region デコ
        /// <summary>
        /// 指定施設/家具IDのプロパティ情報を読んで施設/家具データを作成する
        /// </summary>
        /// <param name="dataId">施設/家具PK</param>
        /// <param name="count">獲得数</param>
        public bool EarnDeco(string dataId, int count)
        {
            // An unknown data id gives false, with nothing added.
            if (!ConstData.Instance.Facility.ContainsKey(dataId))
            {
                return false;
            }

            FacilityData facilityData = ConstData.Instance.Facility[dataId];

            // Each copy is a separate stored, unrotated model at column and row -1, with a
            // creation timestamp and its own object id.
            for (int i = 0; i < count; ++i)
            {
                FacilityModel deco = new FacilityModel();
                deco.IsStored = true;
                deco.DataId = dataId;
                deco.SetColRow(-1, -1, false);
                deco.Rotate = false;
                deco.CreateAt = Melvator.Util.Timer.GetTimestamp();
                deco.SlotCount = 0;
                if (facilityData.BuildTime == 0) // 建設時間なしの場合は即時有効化
                {
                    deco.Activate();
                }
                string newFacilityObjectId = NewFacilityObjectId();
                Facility.Add(newFacilityObjectId, deco);
            }

            // Raised once per call whatever the count, including a count of 0.
            GameEvent.GameEvent.OnDecoEarn(null, new CommonEventArgs(dataId));

            return true;
        }

        /// <summary>
        /// 施設/家具が保管済みかの確認
        /// </summary>
        /// <param name="dataId">施設/家具のデータID</param>
        /// <param name="count">指定数</param>
        /// <returns>true: 指定数以上保管済み, false: 不足</returns>
        public bool CheckSpendDeco(string dataId, int count)
        {
            // Counts stored copies only; placed copies cannot be spent.
            int current = 0;
            foreach (var item in Facility)
            {
                if (!item.Value.IsStored)
                {
                    continue;
                }
                if (item.Value.DataId == dataId)
                {
                    ++current;
                }
            }
            return current >= count;
        }

        /// <summary>
        /// 指定した施設/家具を消費する
        /// </summary>
        /// <param name="dataId">施設/家具データID</param>
        /// <param name="count">消費数</param>
        public void SpendDeco(string dataId, int count)
        {
            if (count <= 0)
            {
                return;
            }
            // Keys are collected first and removed after the loop, because removing from a
            // Dictionary while enumerating it throws. At most count stored copies are removed; if
            // fewer are available, only those are removed, with no error.
            List<string> removeList = new List<string>();
            foreach (var item in Facility)
            {
                if (!item.Value.IsStored)
                {
                    continue;
                }
                if (item.Value.DataId == dataId)
                {
                    removeList.Add(item.Key);
                    if (removeList.Count >= count)
                    {
                        break;
                    }
                }
            }
            foreach (var objId in removeList)
            {
                Facility.Remove(objId);
            }
        }
        #endregion

        /// <summary>
        /// おしゃれPtの取得
        /// </summary>
        /// <param name="total">設置上限ポイント</param>
        /// <param name="use">使用しているポイント</param>
        public void GetDP(out int total, out int use)
        {
            // Decoration points over placed facilities: each one's GreenPoint, plus its landmark
            // row's GreenPoint if it has one, goes to total when non-negative, and its magnitude
            // goes to use when negative. Example: a landmark worth 10 with a landmark row worth 5
            // and a deco costing -3 give total 15 and use 3. CheckBuyFacility compares total minus
            // use with a facility's cost.
            total = use = 0;
            foreach (KeyValuePair<string, FacilityModel> item in Facility)
            {
                var model = item.Value;
                if (model.IsStored)
                {
                    continue;
                }
                FacilityData data;
                if (!ConstData.Instance.Facility.TryGetValue(model.DataId, out data))
                {
                    continue;
                }

                int greenPoint = data.GreenPoint;
                LandmarkData landmarkData = null;
                if (TryGetLandmarkData(item.Value, out landmarkData))
                {
                    greenPoint += landmarkData.GreenPoint;
                }

                if (greenPoint >= 0)
                {
                    total += System.Math.Abs(greenPoint);
                }
                else
                {
                    use += System.Math.Abs(greenPoint);
                }
            }
        }

        /// <summary>
        /// 所持クルトン数を取得する
        /// </summary>
        /// <returns>持っているクルトンの数</returns>
        public int GetMelvatorCount()
        {
            // Counts Melvator-type facilities, stored or placed. Entries with no data id or no
            // master row are skipped.
            int melvatorCount = 0;
            FacilityData data;
            foreach (var item in Facility)
            {
                if (item.Value == null || string.IsNullOrEmpty(item.Value.DataId) || !ConstData.Instance.Facility.TryGetValue(item.Value.DataId, out data))
                {
                    continue;
                }
                else if (data.Type == FacilityType.Melvator)
                {
                    melvatorCount++;
                }
            }

            return melvatorCount;
        }

        /// <summary>
        /// 所持デコの数を取得する
        /// </summary>
        /// <returns>所持デコの数</returns>
        public int GetDecoCount()
        {
            // Counts Deco-type facilities, stored or placed.
            int count = 0;
            FacilityData data;
            foreach (var item in Facility)
            {
                if (!ConstData.Instance.Facility.TryGetValue(item.Value.DataId, out data))
                {
                    continue;
                }
                else if (data.Type == FacilityType.Deco)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// 取得したお手伝い情報から、冒険クエストの達成状況を更新する
        /// </summary>
        /// <param name="quest">Advクエスト情報</param>
        /// <param name="updateValue">お手伝い情報</param>
        public static void UpdateAdvCompleteStatus(AdvInfo quest, List<UserHelpRequestInfo> updateValue)
        {
            // A null quest or a null list does nothing.
            if (quest == null)
            {
                return;
            }

            if (updateValue == null)
            {
                return;
            }

            foreach (var helpInfo in updateValue)
            {
                // Only adventure help entries that carry a user id and a parameter value are used.
                if (helpInfo.HelpRequestType != HelpRequestType.Adventure)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(helpInfo.UserId))
                {
                    continue;
                }

                if (string.IsNullOrEmpty(helpInfo.HelpParamValue))
                {
                    continue;
                }

                // クエストID:配列番号

                var tempValues = helpInfo.HelpParamValue.Split(':');

                // The parameter is split on ':' into a quest id and an order index. Values with
                // fewer than two parts, or with non-numeric parts, are ignored, and any extra
                // parts are not read. Example: "12:0" marks order 0 complete when quest.AdvId is
                // 12.
                if (tempValues.Length < 2)
                {
                    continue;
                }

                int advId;
                int arrayNo = 0;
                if (!int.TryParse(tempValues[0], out advId))
                {
                    continue;
                }

                if (!int.TryParse(tempValues[1], out arrayNo))
                {
                    continue;
                }

                if (quest.AdvId != advId)
                {
                    continue;
                }

                // Missing orders, or an index past the end, are skipped.
                if (quest.Orders == null || quest.Orders.Count <= arrayNo)
                {
                    continue;
                }

                var order = quest.Orders[arrayNo];
                order.IsCompleted = true;
            }
        }

        /// <summary>
        /// 取得したお手伝い募集情報から、クエストクリア情報を更新する
        /// </summary>
        /// <param name="npcQuest">NPCクエスト</param>
        /// <param name="updateValue">更新情報</param>
        public static void UpdateNpcQuestStatus(List<NpcQuestModel> npcQuest, List<UserHelpRequestInfo> updateValue)
        {
            // Null or empty inputs do nothing.
            if (npcQuest == null || npcQuest.Count <= 0 || updateValue == null)
            {
                return;
            }

            foreach (var helpInfo in updateValue)
            {
                if (helpInfo == null || helpInfo.HelpRequestType != HelpRequestType.NpcQuest
                    || string.IsNullOrEmpty(helpInfo.UserId) || string.IsNullOrEmpty(helpInfo.HelpParamValue))
                {
                    continue;
                }

                var tempValues = helpInfo.HelpParamValue.Split(':');
                // Expects exactly three parts: NPC quest id, index into npcQuest, and box order.
                // Example: "7:1:2" marks Box[2] of npcQuest[1] complete if that entry's Id is 7; a
                // different id at that index is ignored.
                if (tempValues.Length != 3)
                {
                    continue;
                }

                int npcQuestId = 0, npcQuestIndex = 0, npcQuestBoxOrder = 0;
                if (!int.TryParse(tempValues[0], out npcQuestId) || !int.TryParse(tempValues[1], out npcQuestIndex) || !int.TryParse(tempValues[2], out npcQuestBoxOrder))
                {
                    continue;
                }

                if (npcQuestIndex >= npcQuest.Count)
                {
                    continue;
                }
                var npcTargetQuest = npcQuest[npcQuestIndex];
                if (npcTargetQuest.Id != npcQuestId || npcTargetQuest.Box == null || npcQuestBoxOrder >= npcTargetQuest.Box.Count)
                {
                    continue;
                }
                var orders = npcTargetQuest.Box[npcQuestBoxOrder];
                orders.Completed = true;
            }
        }

        /// <summary>
        /// 掲示板クエストの枠を増やす処理
        /// </summary>
        /// <param name="sender">イベント発行者</param>
        /// <param name="param">経験値通知用パラメータ</param>
        public static void AddBoardQuestSlot(object sender, AddBoardQuestEventArgs param)
        {
            // Event-handler form. It works on param.Context.User rather than this instance, and
            // only when a response is present.
            if (param.Response == null || param.Context.User == null)
            {
                return;
            }
            int boardQuestSlotCount = Melvator.Helper.BoardQuestHelper.GetSlotCount(param.Context.User.Info.Level);
            int boardQuestSlotUsed = param.Context.User.BoardQuest.Count;
            if (boardQuestSlotCount - boardQuestSlotUsed <= 0)
            {
                return;
            }

            Dictionary<string, List<string>> useFactoryIdList = GetUseFactoryIdList(param.Context.User);
            // The full BoardQuest dictionary is attached to the response only when AddSlot reports
            // that at least one slot was added.
            bool isAdd = Melvator.Helper.BoardQuestHelper.AddSlot(param.Context, param.PrevLevel, useFactoryIdList, boardQuestSlotCount);

            if (!isAdd)  // 1つも増えていないなら送らない
            {
                return;
            }

            // 依頼内容を返す
            param.Response.BoardQuestList = param.Context.User.BoardQuest;
        }

        /// <summary>
        /// 現在使用する施設のIDリストを取得する
        /// </summary>
        /// <param name="user">ユーザー</param>
        /// <returns>使用する施設のIDリスト</returns>
        public static Dictionary<string, List<string>> GetUseFactoryIdList(UserSchema user)
        {
            // Groups the object ids of Factory-type facilities by data id, stored or placed.
            // Example: two copies of data id "A" under keys "3" and "9" give {"A": ["3", "9"]}. A
            // null user gives null.
            if (user == null)
            {
                return null;
            }
            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
            foreach (var item in user.Facility)
            {
                if (item.Value == null)
                {
                    continue;
                }

                var facilityId = item.Value.DataId;
                FacilityData facilityData = null;
                if (!ConstData.Instance.Facility.TryGetValue(facilityId, out facilityData))
                {
                    continue;
                }
                if (facilityData == null)
                {
                    continue;
                }
                if (facilityData.Type == FacilityType.Factory)
                {
                    List<string> factory = null;
                    if (!result.TryGetValue(item.Value.DataId, out factory))
                    {
                        factory = new List<string>();
                        result.Add(item.Value.DataId, factory);
                    }
                    if (factory == null)
                    {
                        continue;
                    }
                    factory.Add(item.Key);
                }
            }
            return result;
        }

        #region Random
        /// <summary>
        /// 乱数の状態をBASE64文字列に変換
        /// </summary>
        /// <param name="random">乱数生成器</param>
        /// <returns>乱数の状態</returns>
        public string RandomSave(Melvator.Util.RandomWrapper random)
        {
            // Serializes the whole generator object with BinaryFormatter and encodes the bytes as
            // Base64, giving a detached snapshot of its state.
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream memoryStream = new MemoryStream())
            {
                formatter.Serialize(memoryStream, random);
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// 乱数の状態から乱数生成器を復元
        /// </summary>
        /// <param name="state">乱数の状態</param>
        /// <returns>乱数生成器</returns>
        public Melvator.Util.RandomWrapper RandomRestore(string state)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // Deserialization uses CustomSerializationBinderHelper.Instance as the binder that
            // resolves the serialized type names.
            formatter.Binder = CustomSerializationBinderHelper.Instance;

            // A null state makes Convert.FromBase64String throw. A payload that is not a
            // RandomWrapper comes back as null from the as cast.
            byte[] bytes = Convert.FromBase64String(state);
            using (MemoryStream memoryStream = new MemoryStream(bytes))
            {
                return formatter.Deserialize(memoryStream) as Melvator.Util.RandomWrapper;
            }
        }

        /// <summary>
        /// 乱数
        /// </summary>
        /// <returns>符号付き32ビット整数</returns>
        public int RandomNext()
        {
            // Each draw restores the generator from RandomWrapperState, draws once, and saves the
            // advanced state back, so the sequence continues across calls and across saves of this
            // record. Without saving back, every call would restore the same state and return the
            // same value.
            var restoredRandom = this.RandomRestore(this.RandomWrapperState);
            var result = restoredRandom.Next();
            this.RandomWrapperState = this.RandomSave(restoredRandom);
            return result;
        }

        /// <summary>
        /// 乱数
        /// </summary>
        /// <param name="max">上限値（この値を含まない）</param>
        /// <returns>符号付き32ビット整数</returns>
        public int RandomNext(int max)
        {
            var restoredRandom = this.RandomRestore(this.RandomWrapperState);
            // Same restore, draw and save cycle, with the bound passed straight to the generator's
            // Next.
            var result = restoredRandom.Next(max);
            this.RandomWrapperState = this.RandomSave(restoredRandom);
            return result;
        }

        /// <summary>
        /// 乱数
        /// </summary>
        /// <param name="min">以上の整数</param>
        /// <param name="max">上限値（この値を含まない）</param>
        /// <returns>符号付き32ビット整数</returns>
        public int RandomNext(int min, int max)
        {
            var restoredRandom = this.RandomRestore(this.RandomWrapperState);
            // Same cycle, with both bounds passed straight to the generator's Next.
            var result = restoredRandom.Next(min, max);
            this.RandomWrapperState = this.RandomSave(restoredRandom);
            return result;
        }
        #endregion
    }
}
