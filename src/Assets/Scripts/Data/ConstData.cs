/*
 * Holds every master-data table as a JsonStore property on one lazily built instance. The private
 * constructor loads each table with JsonStore.Load and adds the indexes some tables need.
 * ReloadInstance replaces the whole instance and then notifies OnReload. UpdateInstance patches
 * single rows of the current tables in place, finding each table by property name and each row
 * type by type name through reflection. Failures in UpdateInstance are logged through ErrorLog and
 * the affected update entry is skipped, so the other entries still apply.
 */
using System;
using System.Collections.Generic;

using LanneRo;
using Newtonsoft.Json;

using Melvator.Response;
using Melvator.Util;
using Melvator.Util.Json.Converter;
using Melvator.Log;

namespace Melvator.Data {
    /// <summary>
    /// ConstData.json 定義
    /// </summary>
    public class ConstData {
        /// <summary>
        /// The instance is built when Instance is first read. ReloadInstance replaces this whole
        /// field rather than changing the object already in it.
        /// </summary>
        private static Melvator.Util.Lazy<ConstData> instance = new Melvator.Util.Lazy<ConstData>(true);
        
        /// <summary>
        /// Called after every ReloadInstance, once the new wrapper has been stored.
        /// </summary>
        public static System.Action OnReload = null;
        
        /// <summary>
        /// Loads every table once. CreateIndex is called with a property name right after the
        /// tables that are looked up by that column.
        /// </summary>
        private ConstData() {
            Setting = JsonStore.Load<SettingData>();
            UserInit = JsonStore.Load<UserInitData>();
            Player = JsonStore.Load<PlayerData>();
            Warehouse = JsonStore.Load<WarehouseData>();
            WarehouseSetting = JsonStore.Load<WarehouseSettingData>();
            Facility = JsonStore.Load<FacilityData>();
            Item = JsonStore.Load<ItemData>();
            Item.CreateIndex("FacilityId");
            ItemMapping = JsonStore.Load<ItemMappingData>();
            Currency = JsonStore.Load<CurrencyData>();
            VariousType = JsonStore.Load<VariousItemTypeData>();
            Achievement = JsonStore.Load<AchievementData>();
            Achievement.CreateIndex("Type");
            AchievementDaily = JsonStore.Load<AchievementDailyData>();
            AchievementDaily.CreateIndex("Type");
            FarmBridge = JsonStore.Load<FarmBridgeData>();
            FarmAreaUnlock = JsonStore.Load<FarmAreaUnlockData>();
            SalesInformation = JsonStore.Load<SalesInformationData>();
            CashShop = JsonStore.Load<CashShopData>();
            GameMoneyShop = JsonStore.Load<GameMoneyShopData>();
            RoadsideShop = JsonStore.Load<RoadsideShopData>();
            Gacha = JsonStore.Load<GachaData>();
            GachaItem = JsonStore.Load<GachaItemData>();
            InviteReward = JsonStore.Load<InviteRewardData>();
            Story = JsonStore.Load<StoryData>();
            TutorialStory = JsonStore.Load<TutorialStoryData>();
            GiftBox = JsonStore.Load<GiftBoxData>();
            Recommend = JsonStore.Load<RecommendData>();
            CashDiscount = JsonStore.Load<CashDiscountData>();
            HappySeconds = JsonStore.Load<HappySecondsData>();
            Quest = JsonStore.Load<QuestData>();
            Quest.CreateIndex("Type");
            NpcRoadsideShop = JsonStore.Load<NpcRoadsideShopData>();
            FarmNpc = JsonStore.Load<FarmNpcData>();
            LoginReward = JsonStore.Load<LoginRewardData>();
            LoginMonthlyReward = JsonStore.Load<LoginMonthlyRewardData>();
            ProductMeta = JsonStore.Load<ProductMetaData>();
            Qltons = JsonStore.Load<QltonsData>();
            Landmark = JsonStore.Load<LandmarkData>();
            TipWeight = JsonStore.Load<TipWeightData>();
            AimitTip = JsonStore.Load<AimitTipData>();
            EventNewbie = JsonStore.Load<EventNewbieData>();
            FacilityUpgradeCost = JsonStore.Load<FacilityUpgradeCostData>();
            FarmArea = JsonStore.Load<FarmAreaData>();
            RandomBoxReward = JsonStore.Load<RandomBoxRewardData>();
            ExpandMaterialBasic = JsonStore.Load<ExpandMaterialBasicData>();
            ExpandMaterialWeight = JsonStore.Load<ExpandMaterialWeightData>();
            ExpandMaterialProb = JsonStore.Load<ExpandMaterialProbData>();
            BoardQuestRewardDatas = JsonStore.Load<BoardQuestLevelRewardData>();
            NpcQuest = JsonStore.Load<NpcQuestData>();
            NpcQuestDetail = JsonStore.Load<NpcQuestDetailData>();
            NpcQuestReward = JsonStore.Load<NpcQuestRewardData>();
            MelvatorReward = JsonStore.Load<MelvatorRewardData>();
            MelvatorReward.CreateIndex("MelvatorId");
            AdvQuest = JsonStore.Load<AdvQuestData>();
            AdvReward = JsonStore.Load<AdvRewardData>();
        }
        
        /// <summary>
        /// インスタンス
        /// </summary>
        public static ConstData Instance { get { return instance.Value; } }

        /// <summary>
        /// Setting.json
        /// </summary>
        public JsonStore<SettingData> Setting { get; set; }

        /// <summary>
        /// UserInit.json
        /// </summary>
        public JsonStore<UserInitData> UserInit { get; set; }

        /// <summary>
        /// プレイヤー
        /// </summary>
        public JsonStore<PlayerData> Player { get; set; }

        /// <summary>
        /// 倉庫
        /// </summary>
        public JsonStore<WarehouseData> Warehouse { get; set; }

        /// <summary>
        /// 倉庫設定
        /// </summary>
        public JsonStore<WarehouseSettingData> WarehouseSetting { get; set; }

        /// <summary>
        /// 施設
        /// </summary>
        public JsonStore<FacilityData> Facility { get; set; }

        /// <summary>
        /// アイテム
        /// </summary>
        public JsonStore<ItemData> Item { get; set; }

        /// <summary>
        /// アイテムマッピング
        /// </summary>
        public JsonStore<ItemMappingData> ItemMapping { get; set; }

        /// <summary>
        /// 報酬
        /// </summary>
        public JsonStore<MelvatorRewardData> MelvatorReward { get; set; }

        /// <summary>
        /// 通貨
        /// </summary>
        public JsonStore<CurrencyData> Currency { get; set; }

        /// <summary>
        /// アイテム可変種別
        /// </summary>
        public JsonStore<VariousItemTypeData> VariousType { get; set; }

        /// <summary>
        /// 実績
        /// </summary>
        public JsonStore<AchievementData> Achievement { get; set; }

        /// <summary>
        /// 実績(日替わり)
        /// </summary>
        public JsonStore<AchievementDailyData> AchievementDaily { get; set; }

        /// <summary>
        /// 線路
        /// </summary>
        public JsonStore<FarmBridgeData> FarmBridge { get; set; }

        /// <summary>
        /// 解放費用
        /// </summary>
        public JsonStore<FarmAreaUnlockData> FarmAreaUnlock { get; set; }

        /// <summary>
        /// セール情報
        /// </summary>
        public JsonStore<SalesInformationData> SalesInformation { get; set; }

        /// <summary>
        /// キャッシュショップ
        /// </summary>
        public JsonStore<CashShopData> CashShop { get; set; }

        /// <summary>
        /// ゲームマネーショップ
        /// </summary>
        public JsonStore<GameMoneyShopData> GameMoneyShop { get; set; }

        /// <summary>
        /// 路上販売
        /// </summary>
        public JsonStore<RoadsideShopData> RoadsideShop { get; set; }

        /// <summary>
        /// ガチャ
        /// </summary>
        public JsonStore<GachaData> Gacha { get; set; }

        /// <summary>
        /// ガチャラインナップ
        /// </summary>
        public JsonStore<GachaItemData> GachaItem { get; set; }

        /// <summary>
        /// 招待報酬
        /// </summary>
        public JsonStore<InviteRewardData> InviteReward { get; set; }

        /// <summary>
        /// ストーリー
        /// </summary>
        public JsonStore<StoryData> Story { get; set; }

        /// <summary>
        /// チュートリアルストーリー
        /// </summary>
        public JsonStore<TutorialStoryData> TutorialStory { get; set; }

        /// <summary>
        /// プレゼントボックス
        /// </summary>
        public JsonStore<GiftBoxData> GiftBox { get; set; }

        /// <summary>
        /// おすすめ
        /// </summary>
        public JsonStore<RecommendData> Recommend { get; set; }

        /// <summary>
        /// キャッシュ割引
        /// </summary>
        public JsonStore<CashDiscountData> CashDiscount { get; set; }

        public JsonStore<HappySecondsData> HappySeconds { get; set; }

		/// <summary>
        /// 主人公クエスト(掲示板)報酬リスト
        /// </summary>
        public JsonStore<BoardQuestLevelRewardData> BoardQuestRewardDatas { get; set; }
		
		/// <summary>
        /// 拡張器の基礎情報
        /// </summary>
        public JsonStore<ExpandMaterialBasicData> ExpandMaterialBasic { get; set; }
		
		/// <summary>
        /// 拡張器の加重値情報
        /// </summary>
        public JsonStore<ExpandMaterialWeightData> ExpandMaterialWeight { get; set; }
		
		/// <summary>
        /// 拡張器の確率情報
        /// </summary>
        public JsonStore<ExpandMaterialProbData> ExpandMaterialProb { get; set; }

        /// <summary>
        /// 依頼クエストのレベル別ビルド
        /// </summary>
        public JsonStore<AdvQuestData> AdvQuest { get; set; }

        /// <summary>
        /// 依頼クエストの報酬ビルド
        /// </summary>
        public JsonStore<AdvRewardData> AdvReward { get; set; }

        /// <summary>
        /// クエスト
        /// </summary>
        public JsonStore<QuestData> Quest { get; set; }

        /// <summary>
        /// 路上販売
        /// </summary>
        public JsonStore<NpcRoadsideShopData> NpcRoadsideShop { get; set; }

        /// <summary>
        /// 路上販売NPC
        /// </summary>
        public JsonStore<FarmNpcData> FarmNpc { get; set; }

        /// <summary>
        /// ログインボーナス
        /// </summary>
        public JsonStore<LoginRewardData> LoginReward { get; set; }

        /// <summary>
        /// 皆勤賞ボーナス
        /// </summary>
        public JsonStore<LoginMonthlyRewardData> LoginMonthlyReward { get; set; }

        /// <summary>
        /// ランダムボックス機能
        /// </summary>
        public JsonStore<RandomBoxRewardData> RandomBoxReward { get; set; }

        /// <summary>
        /// 商品メタ情報
        /// </summary>
        public JsonStore<ProductMetaData> ProductMeta { get; set; }

        public JsonStore<QltonsData> Qltons { get; set; }

        /// <summary>
        /// 出会い
        /// </summary>
        public JsonStore<NpcQuestData> NpcQuest { get; set; }

        /// <summary>
        /// 出会い
        /// </summary>
        public JsonStore<NpcQuestDetailData> NpcQuestDetail { get; set; }

        /// <summary>
        /// 出会い
        /// </summary>
        public JsonStore<NpcQuestRewardData> NpcQuestReward { get; set; }

        /// <summary>
        /// ランドマーク
        /// </summary>
        public JsonStore<LandmarkData> Landmark { get; set; }

        /// <summary>
        /// ヒントの確率管理
        /// </summary>
        public JsonStore<TipWeightData> TipWeight { get; set; }

        /// <summary>
        /// ヒント本文
        /// </summary>
        public JsonStore<AimitTipData> AimitTip { get; set; }

        /// <summary>
        /// ヘルプ情報
        /// </summary>
        public JsonStore<HelpData> Help { get; set; }

        /// <summary>
        /// 体験施設
        /// </summary>
        public JsonStore<EventNewbieData> EventNewbie { get; set; }

        /// <summary>
        /// 施設のアップグレード費用
        /// </summary>
        public JsonStore<FacilityUpgradeCostData> FacilityUpgradeCost { get; set; }

        /// <summary>
        /// ファームの設定情報
        /// </summary>
        public JsonStore<FarmInitData> FarmInit { get; set; }
		
        /// <summary>
        /// 領域情報
        /// </summary>
        public JsonStore<FarmAreaData> FarmArea { get; set; }
        
        /// <summary>
        /// With lazy left true, the new instance is built on the next read of Instance. With lazy
        /// false, the JSON is loaded before the swap, so readers keep the old instance until the
        /// new one is complete.
        /// </summary>
        public static void ReloadInstance(bool lazy = true) {
			var inst = new Melvator.Util.Lazy<ConstData>(true);
			if(!lazy) {
				// ToString only serves to read Value, which runs the constructor now.
				inst.Value.ToString();
			}
			instance = inst;
			if(OnReload != null) OnReload();
        }
        
        /// <summary>
        /// Reading instance.Value first forces the current instance to be built, even when
        /// updateDatas is null.
        /// </summary>
        public static void UpdateInstance(List<MasterDataUpdateInfo> updateDatas) {
			var inst = instance.Value;
			if(updateDatas == null) {
				return;
			}
			var dataClsType = typeof(ConstData);
			foreach(var updateInfo in updateDatas) {
				var fieldName = updateInfo.FieldName;
				var fieldTypeName = updateInfo.TypeName;
				// FieldName must be the name of a public property of ConstData, such as "Item".
				var field = dataClsType.GetProperty(fieldName);
				if(field == null) {
					ErrorLog("fieldType == null {0}", fieldName);
					continue;
				}
				// Type.GetType needs an assembly-qualified name unless the type is in the calling
				// assembly or mscorlib.
				var fieldType = Type.GetType(fieldTypeName);
				if(fieldType == null) {
					ErrorLog("ObjectType == null {0}", fieldTypeName);
					continue;
				}
				var getMethod = field.GetGetMethod();
				if(getMethod == null) {
					ErrorLog("getMethod == null {0}", fieldTypeName);
					continue;
				}
				var fieldInstance = getMethod.Invoke(inst, null);
				// A null store is only logged here. It then fails the IDictionary cast below and
				// is skipped there.
				if(fieldInstance == null) {
					ErrorLog("fieldInstance == null {0}", field);
				}
				// Each store is patched through the non-generic IDictionary interface.
				var jsonStore = fieldInstance as System.Collections.IDictionary;
				if(jsonStore == null) {
					ErrorLog("jsonStore == null {0} ", fieldInstance);
					continue;
				}
				foreach(var row in updateInfo.UpdateRows) {
					var key = row.Key;
					// Each row's JSON is converted to the named row type. The indexer then adds
					// the key or replaces the existing row, so for FieldName "Item" and row key
					// "x", Item["x"] becomes the new object.
					var value = LanneRo.Convert.JsonConverter.ToObject(fieldType, row.Value);
					jsonStore[key] = value;
				} 
			}
        }

        /// <summary>
        /// Writes errors under the "ConstData" tag.
        /// </summary>
        static void ErrorLog(string format, params object[] args) {
			Logger.Instance.LogErrorFormat("ConstData", format, args);
        }
    }
}
