/*
 * Decides whether a player earns an expansion material and which item it is, for ordinary
 * gathering, the harvest-action path and item skills. Each public entry point first checks a
 * chance or a limit, then a weight table picks an expansion type for the player's level. Obstacle
 * removal returns a fixed item, while warehouse and land expansion go to GetExpandMaterialByProb.
 * That method reads the three materials the next upgrade needs, ranks them by how many the player
 * owns and rolls among them using a probability row chosen by GetData. The HappySecond category
 * draws from RandomHelper.Instance; the other categories draw from user.RandomNext.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Util;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Context;

namespace Melvator.Helper
{
	/// <summary>
	/// 拡張素材判定のヘルパークラス
	/// </summary>
	public static class ExpandMaterialHelper
	{
		/// <summary>
		/// 確率に基づく拡張素材の取得
		/// </summary>
		/// <returns>ItemId</returns>
		private static string GetExpandMaterialByProb(UserSchema user, ExpandMaterialType type, bool isRunOnServer)
		{
			// Pairs of material id and owned count, kept in the order the upgrade table lists them
			// and sorted by owned count below.
			List<KeyValuePair<string, int>> ownItemCount = new List<KeyValuePair<string, int>>();
			Dictionary<string, int> needItemCount = new Dictionary<string, int>();
			ExpandMaterialProbData probData = null;
			switch (type) {
			case ExpandMaterialType.WarehouseExpand:
			case ExpandMaterialType.QltonhouseExpand:
				string warehouseId = type == ExpandMaterialType.QltonhouseExpand ?
					Define.MelvatorHouseId : Define.StorageId;
				// The probability row is looked up by the current level of the chosen warehouse,
				// so the materials are those for its next upgrade.
				int warehouseLevel = user.Warehouse[warehouseId].Level;
				WarehouseSettingData warehouseData = ConstData.Instance.WarehouseSetting.Find(x => x.Level == warehouseLevel);
				if (warehouseData == null) {
					return null;
				}
				for (var i = 0; i < warehouseData.UpgradeMaterialIds.Count; ++i) {
					string materialId = warehouseData.UpgradeMaterialIds [i];
					int itemCount = user.GetItemCount(materialId);
					ownItemCount.Add(new KeyValuePair<string, int>(materialId, itemCount));
					needItemCount [materialId] = warehouseData.UpgradeMaterialCount [i];
				}
				probData = GetData (warehouseLevel, true, ownItemCount, needItemCount);
				break;
			case ExpandMaterialType.LandExpand:
				// Land level is one more than the number of already expanded areas, so 2 expanded
				// areas read unlock row "3".
				int landLevel = user.Area.ExpandedAreas.Count + 1;
				FarmAreaUnlockData areaData = ConstData.Instance.FarmAreaUnlock.Find(x => x.Id == landLevel.ToString());
				if (areaData == null) {
					return null;
				}
				for (var i = 0; i < areaData.Materials.Count; ++i) {
					string materialId = areaData.Materials [i].DataId;
					int itemCount = user.GetItemCount(materialId);
					ownItemCount.Add(new KeyValuePair<string, int>(materialId, itemCount));
					needItemCount [materialId] = areaData.Materials [i].Count;
				}
				probData = GetData (landLevel, false, ownItemCount, needItemCount);
				break;
			}

			// The roll below expects exactly three materials; any other count, or no probability
			// row, yields no material.
			if (probData == null || ownItemCount == null || ownItemCount.Count != 3) {
				return null;
			}

			// Most-owned material comes first, with ties broken by item id so the order is stable.
			// Index 0 then gets the L share, index 1 the M share and index 2 the S share.
			ownItemCount.Sort((x, y) => {
				int cmp = y.Value.CompareTo(x.Value);
				if (cmp != 0) {
					return cmp;
				}
				return x.Key.CompareTo(y.Key);
			});

			// Land uses the LL/LM columns and warehouses use the SL/SM columns; S takes the rest
			// of 100, so L 50 and M 30 give S 20.
			int probabilityL = type == ExpandMaterialType.LandExpand ? probData.LL : probData.SL;
			int probabilityM = type == ExpandMaterialType.LandExpand ? probData.LM : probData.SM;
			int probabilityS = 100 - probabilityL - probabilityM;

			List<int> eachProb = GetEachProbability (ownItemCount, probabilityL, probabilityM, probabilityS);
			// The roll range is the sum of the three shares, so it need not be exactly 100; three
			// equal counts give 33+33+33 = 99.
			int totalCount = eachProb [0] + eachProb [1] + eachProb [2];
			int randomValue = isRunOnServer ?
				RandomHelper.Instance.Next (0, totalCount) :
				user.RandomNext (0, totalCount);

			// Cumulative buckets: with shares 50, 30 and 20, a roll of 60 is past 50 but under 80
			// and picks the second-ranked material.
			if (randomValue < eachProb [0]) {
				return ownItemCount [0].Key;
			} else if (randomValue < eachProb [0] + eachProb [1]) {
				return ownItemCount [1].Key;
			} else {
				return ownItemCount [2].Key;
			}
		}

		/// <summary>
		/// Turns the L/M/S percentages into per-rank shares for the sorted list, splitting evenly
		/// among tied ranks. Counts 5,5,2 with small 20 give the first two (100-20)/2 = 40 each.
		/// Counts 7,3,3 with large 50 give the last two 25 each. Because the list is sorted, any
		/// tie is either all three or an adjacent pair, which these checks cover.
		/// </summary>
		private static List<int> GetEachProbability(List<KeyValuePair<string, int>> ownItemCount, int large, int medium, int small)
		{
			if (ownItemCount [0].Value == ownItemCount [1].Value && ownItemCount [0].Value == ownItemCount [2].Value) {
				return new List<int> { 33, 33, 33 };
			}

			if (ownItemCount [0].Value == ownItemCount [1].Value) {
				return new List<int> { (100 - small) / 2, (100 - small) / 2, small };
			}

			if (ownItemCount [1].Value == ownItemCount [2].Value) {
				return new List<int> { large, (100 - large) / 2, (100 - large) / 2 };
			}

			// 入力値は100である想定
			return new List<int> { large, medium, small };
		}

		private static ExpandMaterialProbData GetData(int dataLevel, bool isStorage, List<KeyValuePair<string, int>> ownItemCount, Dictionary<string, int> needItemCount)
		{
			// Sorts every probability row so that rows with a nonzero pair for this kind (S
			// columns for storage, L columns otherwise) come first, higher level first within each
			// group. data[0] is therefore the highest qualifying level, or the highest level
			// overall if no row qualifies.
			List<ExpandMaterialProbData> data = ConstData.Instance.ExpandMaterialProb.Values.ToList();
			if (data.Count <= 0) {
				return null;
			}

			// 必要な素材が揃っているかどうか無視して、
			// ｽﾄレージならＳＭ、ｽﾄレージ以外ならＬＬ が最低基準に存在するテーブル（上記の条件を満たす最高Lv）を探す
			data.Sort((x, y) => {
				if (x.Level == y.Level) {
					return 0;
				}

				bool xOk = isStorage ? (x.SL + x.SM) > 0 : (x.LL + x.LM) > 0;
				bool yOk = isStorage ? (y.SL + y.SM) > 0 : (y.LL + y.LM) > 0;
				if (xOk != yOk) {
					return xOk ? -1 : 1;
				}
				return y.Level.CompareTo(x.Level);
			});

			// When the player already holds enough of every needed material, the best row from the
			// sort is used instead of the row for the current level.
			if (HasEnoughMaterials (ownItemCount, needItemCount)) {
				return data [0];
			}

			ExpandMaterialProbData prob;
			// Otherwise the row for the current level is used if it has nonzero weights for this
			// kind; if not, the sorted fallback is used.
			if (ConstData.Instance.ExpandMaterialProb.TryGetValue(dataLevel, out prob)) {
				if (isStorage && (prob.SL + prob.SM) > 0
					|| !isStorage && (prob.LL + prob.LM) > 0) {
					return prob;
				}
			}

			return data [0];
		}

		/// <summary>
		/// Both collections must have the same number of entries; an owned item that is absent from
		/// the needed map is not checked.
		/// </summary>
		private static bool HasEnoughMaterials(List<KeyValuePair<string, int>> ownItemCount, Dictionary<string, int> needItemCount)
		{
			if (ownItemCount == null || needItemCount == null || ownItemCount.Count != needItemCount.Count) {
				return false;
			}

			for (var i = 0; i < ownItemCount.Count; ++i) {
				string itemId = ownItemCount [i].Key;
				int count = ownItemCount [i].Value;
				if (needItemCount.ContainsKey (itemId) && count < needItemCount [itemId]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 拡張素材取得
		/// </summary>
		private static string GetExpandMaterial(UserSchema user, ExpandMaterialCategory category)
		{
			// GetData starts type at ObstacleRemove and obstacleItemId at null, and they keep
			// those values if the weighted roll matches no entry.
			ExpandMaterialType type;
			string obstacleItemId;
			GetData(user, category, out type, out obstacleItemId);

			if (type == ExpandMaterialType.ObstacleRemove) {
				string ignore = string.Empty;
				// Obstacle removal returns the configured item only if CheckEarnItem allows
				// earning one more of it; the out message is discarded.
				if (user.CheckEarnItem(obstacleItemId, 1, out ignore, true)) {
					return obstacleItemId;
				} else {
					return null;
				}
			}
			// Passing true for HappySecond makes the material roll use RandomHelper.Instance, the
			// same generator used elsewhere for that category.
			return GetExpandMaterialByProb(user, type, category == ExpandMaterialCategory.HappySecond);
		}

		/// <summary>
		/// 拡張素材のプロパティを抽出（取得に失敗したら確定で障害物撤去）
		/// </summary>
		private static void GetData(UserSchema user, ExpandMaterialCategory category, out ExpandMaterialType type, out string obstacleItemId)
		{
			type = ExpandMaterialType.ObstacleRemove;
			obstacleItemId = null;

			// Only weight rows at the single highest level not above the player's level take part,
			// defaulting to level 1. With rows at levels 1, 10 and 20 and player level 15, the
			// level-10 rows are used.
			List<ExpandMaterialWeightData> data = ConstData.Instance.ExpandMaterialWeight.FindAll(x => x.Category == category);
			int level = 1;
			foreach (var i in data) {
				if (user.Info.Level >= i.Level) {
					level = Math.Max(level, i.Level);
				}
			}

			List<ExpandMaterialWeightData> target = data.FindAll(x => x.Level == level);
			// Sorting by Id fixes the bucket order, so the same roll always maps to the same row.
			target = target.OrderBy(x => x.Id).ToList();
			int totalWeight = 0;
			foreach (var i in target) {
				totalWeight += i.Weight;
			}

			int random = category == ExpandMaterialCategory.HappySecond ?
				RandomHelper.Instance.Next(0, totalWeight) :
				user.RandomNext(0, totalWeight);
			int boundary = 0;
			// Walks cumulative ranges: with weights 50, 30 and 20 and a roll of 60, the first
			// range [0,50) is skipped and the walk stops in [50,80) at the second row.
			for (var i = 0; i < target.Count; ++i) {
				ExpandMaterialWeightData weight = target[i];
				if (boundary <= random && random < (boundary + weight.Weight)) {
					type = weight.Type;
					obstacleItemId = weight.ItemId;
					break;
				} else {
					boundary += weight.Weight;
				}
			}
		}

		private static bool IsLevelProbabilityOk(UserSchema user, ExpandMaterialCategory category)
		{
			ExpandMaterialBasicData data = null;
			// Falls back to the highest-level row when the player's level has no row of its own.
			if (!ConstData.Instance.ExpandMaterialBasic.TryGetValue (user.Info.Level, out data)) {
				data = ConstData.Instance.ExpandMaterialBasic.Values.OrderByDescending (x => x.Level).FirstOrDefault ();
			}
			if (data == null) {
				return false;
			}

			float probability = category == ExpandMaterialCategory.Basic ? data.BProb : data.HSProb;
			// The probability is read as a percentage with two decimals against a 0–9999 roll, so
			// 2.5 becomes 250, which is a 2.5% chance.
			int value = (int)(probability * 100);
			return category == ExpandMaterialCategory.HappySecond ?
				RandomHelper.Instance.Next(0, 10000) < value : user.RandomNext(0, 10000) < value;
		}

		#region Facade

		/// <summary>
		/// 基礎素材獲得判定
		/// </summary>
		public static string GetExpandMaterialBasic(UserSchema user, int productionTime)
		{
			// Production time is added before any limit check, so it keeps building up even on
			// capped days.
			user.EarnExpandMaterialTotalTimeValue += productionTime;

			// The daily cap is the setting percentage of today's gather count, rounded down: a
			// setting of 10 with 25 gathers allows floor(2.5) = 2 materials.
			float maxProbabilityRatio = float.Parse(ConstData.Instance.Setting["ExpandMaterialMaxProbabilityPerDay"].Value, System.Globalization.CultureInfo.InvariantCulture) * 0.01f;
			if (user.EarnExpandMaterialCountOnToday >= Math.Floor(user.GatherCountOnToday * maxProbabilityRatio)) {
				// 採取限度
				return null;
			}

			ExpandMaterialBasicData data = null;
			if (!ConstData.Instance.ExpandMaterialBasic.TryGetValue (user.Info.Level, out data)) {
				// ユーザーLvのテーブルがなければ
				// 最高のユーザーLVのテーブル値で参照
				data = ConstData.Instance.ExpandMaterialBasic.Values.OrderByDescending (x => x.Level).FirstOrDefault ();
			}
			if (data == null) {
				return null;
			}

			// Each earn attempt needs data.Time of accumulated time; below that amount nothing is
			// rolled.
			if (user.EarnExpandMaterialTotalTimeValue < data.Time) {
				return null;
			}
			// Removes the larger of the threshold and this production's time, so Time 60 with
			// production 100 takes 100 off the total. The time is spent whether or not the later
			// rolls succeed.
			user.EarnExpandMaterialTotalTimeValue -= Math.Max(data.Time, productionTime);

			if (!IsLevelProbabilityOk(user, ExpandMaterialCategory.Basic)) {
				return null;
			}

			string materialId = GetExpandMaterial (user, ExpandMaterialCategory.Basic);
			if (materialId != null) {
				// The daily counter only grows when a material is actually returned.
				user.EarnExpandMaterialCountOnToday++;
			}
			return materialId;
		}

		/// <summary>
		/// 収穫アクション素材獲得判定
		/// </summary>
		public static string GetExpandMaterialHappySecond(BaseSessionContext context)
		{
			// Tutorial step key 100 must be recorded before any roll happens.
			if (!context.User.TutorialStep.ContainsKey(100)) {
				return null;
			}
			if (!IsLevelProbabilityOk(context.User, ExpandMaterialCategory.HappySecond)) {
				return null;
			}
			return GetExpandMaterial(context.User, ExpandMaterialCategory.HappySecond);
		}

		/// <summary>
		/// 使用スキルの拡張素材獲得判定
		/// </summary>
		public static string GetExpandMaterialMelvator(UserSchema user, SkillType type)
		{
			string weightTableId = string.Empty;
			// Each skill type maps to the set of expansion types its weight table may draw from;
			// any other skill type leaves the id empty, which returns null.
			switch (type) {
			case SkillType.ItemObstacle:
				weightTableId = GetWeightTableIndex(user, x => x.Category == ExpandMaterialCategory.Melvator && x.Type == ExpandMaterialType.ObstacleRemove);
				break;
			case SkillType.ItemLand:
				weightTableId = GetWeightTableIndex(user, x => x.Category == ExpandMaterialCategory.Melvator && x.Type == ExpandMaterialType.LandExpand);
				break;
			case SkillType.ItemStorage:
				weightTableId = GetWeightTableIndex(user, x => x.Category == ExpandMaterialCategory.Melvator
					&& (x.Type == ExpandMaterialType.QltonhouseExpand || x.Type == ExpandMaterialType.WarehouseExpand));
				break;
			case SkillType.ItemLS:
				weightTableId = GetWeightTableIndex(user, x => x.Category == ExpandMaterialCategory.Melvator && (x.Type == ExpandMaterialType.QltonhouseExpand
					|| x.Type == ExpandMaterialType.WarehouseExpand || x.Type == ExpandMaterialType.LandExpand));
				break;
			case SkillType.ItemOLS:
				weightTableId = GetWeightTableIndex(user, x => x.Category == ExpandMaterialCategory.Melvator && (x.Type == ExpandMaterialType.ObstacleRemove
					|| x.Type == ExpandMaterialType.QltonhouseExpand
					|| x.Type == ExpandMaterialType.WarehouseExpand
					|| x.Type == ExpandMaterialType.LandExpand));
				break;
			}

			if (string.IsNullOrEmpty (weightTableId)) {
				return null;
			}

			// The weight row is read by the id the selector returned. An obstacle row returns its
			// item directly, without a CheckEarnItem check, while warehouse and land rows go
			// through the material roll using user.RandomNext.
			ExpandMaterialWeightData weightData = ConstData.Instance.ExpandMaterialWeight [weightTableId];
			if (weightData.Type == ExpandMaterialType.ObstacleRemove) {
				return weightData.ItemId;
			}

			// Warehouse, Landの上げが確定の判定の時だけ(障害物に対しては一応0%抽選に依存)
			return GetExpandMaterialByProb(user, weightData.Type, false);
		}

		/// <summary>
		/// Keeps the rows that match the predicate, then only those at the highest level not above
		/// the player's level (default 1). A WeightedSelector built from the user then picks one
		/// row id by weight.
		/// </summary>
		private static string GetWeightTableIndex(UserSchema user, System.Predicate<ExpandMaterialWeightData> predicate)
		{
			List<ExpandMaterialWeightData> data = ConstData.Instance.ExpandMaterialWeight.FindAll(predicate);
			int level = 1;
			foreach (var i in data) {
				if (user.Info.Level >= i.Level) {
					level = Math.Max(level, i.Level);
				}
			}
			data = data.FindAll(x => x.Level == level);

			WeightedSelector<string> selector = new WeightedSelector<string>(user);
			foreach (var i in data) {
				selector.Add(i.Id, i.Weight);
			}
			return selector.Select();
		}

		#endregion
	}

}
