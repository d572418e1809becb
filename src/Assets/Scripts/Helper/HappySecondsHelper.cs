/*
 * Supplies the numbers behind the friend-visit time-reduction feature and applies the reduction to
 * the player's facilities. SelectData picks the active period row, which CalcReduceTime and
 * GetVisitLimit read. Prices come from settings, and GetTotalSeconds sums today's unused reduction
 * records up to Define.HappySecondsMax. ApplyHappySecondsReduceTime then moves production and
 * construction timestamps earlier by that many seconds. The remaining methods answer membership
 * and count questions over the stored visit records.
 */
using UnityEngine;
using System;
using Melvator.Data;
using Melvator.Context;
using Melvator.Schema;
using Melvator.Util;
using System.Collections.Generic;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Types;
using System.Linq;

namespace Melvator.Helper
{
	/// <summary>
	/// HappySeconds用のHelperクラス
	/// </summary>
	public static class HappySecondsHelper
	{
		/// <summary>
		/// HappySeconds機能が利用可能なLevel。
		/// ｻｰﾊﾞｰがある為、この値を外部からｾｯﾄさせてはならない。
		/// ｻｰﾊﾞｰから帰ってきた値を参照する目的で使用。
		/// </summary>
		public static int UnlockLevel {
			// Reads the level from the setting and returns 9999 when the setting is absent; a
			// non-numeric value makes int.Parse throw.
			get {
				SettingData setting;
				ConstData.Instance.Setting.TryGetValue ("HappySecondsUnlockLevel", out setting);
				if (setting != null) {
					return int.Parse (setting.Value);
				}
				return 9999;
			}
		}

		/// <summary>
		/// 短縮時間計算
		/// </summary>
		/// <returns>短縮時間</returns>
		public static int CalcReduceTime(string decoDataId)
		{
			FacilityData facilityData = null;
			// Reduction seconds come from the active period row; facility ids that are not in the
			// facility table get the ExNormal time.
			HappySecondsData data = HappySecondsHelper.SelectData();
			if (!ConstData.Instance.Facility.TryGetValue(decoDataId, out facilityData)) {
				return data.ExNormalTime;
			}
			// 全てのﾃﾞｺ(所持するしない関わらず)からレアリティを調査＆共通を含めて。
			GachaItemData decoData = ConstData.Instance.GachaItem.Find (x => decoDataId.Equals (x.DataId));
			// A gacha item's rarity takes precedence. The facility rank is only checked when no
			// gacha entry matches, or when the entry's rarity is none of the three handled here.
			if (decoData != null) {
				if (decoData.Rarity == RarityType.Normal) {
					return data.NormalTime;
				}
				if (decoData.Rarity == RarityType.Rare) {
					return data.RareTime;
				}
				if (decoData.Rarity == RarityType.Srare) {
					return data.SrareTime;
				}
			} 
			if (facilityData.Rank == Deco_Rank.ExNormal) {
				return data.ExNormalTime;
			} else if (facilityData.Rank == Deco_Rank.ExRare) {
				return data.ExRareTime;
			} else if (facilityData.Rank == Deco_Rank.ExSRare) {
				return data.ExSrareTime;
			}
			return data.ExNormalTime;
		}

		/// <summary>
		/// HappySecondsの対象期間を抽出
		/// </summary>
		/// <returns>対象期間のデータ</returns>
		public static HappySecondsData SelectData()
		{
			// Main rows act as the default, and the first one enumerated is kept. A dated row
			// whose begin and end strictly surround now replaces it, and a later matching dated
			// row replaces an earlier one. Returns null when there is no Main row and no dated row
			// is active.
			DateTime now = Timer.UtcNow();
			HappySecondsData happySecondsData = null;
			foreach (KeyValuePair<string,HappySecondsData> kv in ConstData.Instance.HappySeconds){
				if (kv.Value.Type == HappySecondsType.Main) {
					happySecondsData = happySecondsData ?? kv.Value;
					continue;
				}
				DateTime begin = DateTime.Parse (kv.Value.BeginDate);
				DateTime end = DateTime.Parse (kv.Value.EndDate);
				if (begin < now && now < end) {
					happySecondsData = kv.Value;
				}
			}
			return happySecondsData;
		}

		/// <summary>
		/// 訪問上限数
		/// </summary>
		/// <returns>ユーザー情報の影響を受ける訪問上限数</returns>
		public static int GetVisitLimit(int happySecondsBuyCountOnToday, UserSchema user)
		{
			HappySecondsData happySecondsData = HappySecondsHelper.SelectData();
			int addVisitLimitUnit = SettingData.GetSettingValueAsInteger ("HappySecondsCashBuyCount", 5);
			int addCount = happySecondsBuyCountOnToday * addVisitLimitUnit;
			// Base limit plus purchased extensions plus today's extra count. With VisitLimit 10, 2
			// purchases at the HappySecondsCashBuyCount unit (default 5) and 3 added, the limit is
			// 10 + 10 + 3 = 23.
			return happySecondsData.VisitLimit + addCount + user.HappySecondsAddCountOnToday;
		}

		/// <summary>
		/// 現金と当日の残り課金購入回数でHappySeconds価格を計算
		/// </summary>
		/// <returns>現金価格(10進)</returns>
		public static int CountBuyCashPrice(int happySecondsBuyCountOnToday)
		{
			// リスト未設定時の原価課金金額
			int baseBuyCashPrice = 3;

			// 現金価格リスト取得
			string happySecondsCashPriceList = SettingData.GetSettingValue ("HappySecondsCashPriceList", null);
			if (string.IsNullOrEmpty (happySecondsCashPriceList)) {
				return baseBuyCashPrice;
			}
			string[] list = happySecondsCashPriceList.Split (',');
			if (list.Length == 0) {
				return baseBuyCashPrice;
			}

			// 本日の課金回数
			// リスト範囲内のインデックスに
			// 丸め込んでjsonから取得
			int stepNum = Math.Min (happySecondsBuyCountOnToday, list.Length - 1);
			int buyCashPrice = 0;
			if (!int.TryParse (list[stepNum], out buyCashPrice)) {
				return baseBuyCashPrice;
			}
			return buyCashPrice;
		}

		/// <summary>
		/// 短縮秒を記録したハッピーセカンズの情報リストから短縮時間を集計
		/// <returns>計算された秒数</returns>
		/// </summary>
		public static int GetTotalSeconds(Dictionary<long,HappySecondsInfo> happySecondsInfos)
		{
			DateTime todayDateTime = Timer.UtcNow ();
			int totalsec = 0;
			if (happySecondsInfos == null) {
				return 0;
			}
			foreach (KeyValuePair<long, HappySecondsInfo> kv in happySecondsInfos) {
				// Only unused records stamped on the same calendar date as Timer.UtcNow are
				// counted.
				if (kv.Value.Used) {
					continue;
				}
				DateTime checkDateTime = Timer.ToDateTime (kv.Value.Timestamp);
				if (todayDateTime.Year != checkDateTime.Year
				    || todayDateTime.Month != checkDateTime.Month 
				    || todayDateTime.Day != checkDateTime.Day) {
					continue;
				}
				totalsec += kv.Value.ReduceTime;
				// Stops once the running sum passes the cap; the return value is capped at
				// Define.HappySecondsMax in either case.
				if (Define.HappySecondsMax < totalsec) {
					break;
				}
			}
			return Math.Min (totalsec, Define.HappySecondsMax);
		}

		/// <summary>
		/// ﾚｱﾘﾃｨのｸﾗｽから該当のｸｰﾙﾀｲﾑを抽出。
		/// </summary>
		/// <returns>ｸｰﾙﾀｲﾑ(ｻｰﾊﾞｰから持ってくる値)</returns>
		/// <param name="happySecondsData">Happy seconds.</param>
		/// <param name="decoRank">Deco rank.</param>
		public static int ConvertCooltime(HappySecondsData happySecondsData, Deco_Rank decoRank)
		{
			// Ranks that are not listed give a cool time of 0.
			int cooltime = 0;
			if (decoRank == Deco_Rank.Normal) {
				cooltime = happySecondsData.NormalCooltime;
			} else if (decoRank == Deco_Rank.Rare) {
				cooltime = happySecondsData.RareCooltime;
			} else if (decoRank == Deco_Rank.SRare) {
				cooltime = happySecondsData.SRareCooltime;
			} else if (decoRank == Deco_Rank.ExNormal) {
				cooltime = happySecondsData.ExNormalCooltime;
			} else if (decoRank == Deco_Rank.ExRare) {
				cooltime = happySecondsData.ExRareCooltime;
			} else if (decoRank == Deco_Rank.ExSRare) {
				cooltime = happySecondsData.ExSRareCooltime;
			}
			return cooltime;
		}


		/// <summary>
		/// ハッピーセカンズ(HS)の計算結果を施設に反映する
		/// </summary>
		public static void ApplyHappySecondsReduceTime(UserSchema user, int reduceTime)
		{
			// Zero or negative reductions change nothing and trigger no notification or mission
			// update.
			if (reduceTime <= 0) {
				return;
			}
			foreach (KeyValuePair<string, FacilityModel> id in user.Facility)
			{
				// FacilityModelへの参照
				FacilityModel facilityModel = id.Value;
				if (!ConstData.Instance.Facility.ContainsKey(facilityModel.DataId)) {
					continue;
				}
				// Facilities with a null or empty Producing list are skipped entirely, including
				// their construction timer below.
				if(facilityModel.Producing==null ||facilityModel.Producing.Count==0){
					continue;
				}
				FacilityData data = ConstData.Instance.Facility [facilityModel.DataId];
				if (data.Type == FacilityType.Field
				    || data.Type == FacilityType.Livestock
				    || data.Type == FacilityType.Factory
				    || data.Type == FacilityType.FruitTree
				    || data.Type == FacilityType.FruitBush) {
					if (data.Type == FacilityType.Factory) {
						// Factories hold one timestamp per slot. A zero timestamp stays at zero,
						// and any result below zero is clamped to 0.
						for (int i = 0, ii = facilityModel.ProducingFactoryAt.Count; i < ii; i++) {
							if (facilityModel.ProducingFactoryAt[i] != 0) {
								facilityModel.ProducingFactoryAt[i] -= reduceTime;
							}
							if (facilityModel.ProducingFactoryAt[i] < 0) {
								facilityModel.ProducingFactoryAt[i] = 0;
							}
						}
					} else {
						// The other producing types hold a single ProducingAt, which follows the
						// same zero-skip and clamp rules.
						if (facilityModel.ProducingAt != 0) {
							facilityModel.ProducingAt -= reduceTime;
						}
						if (facilityModel.ProducingAt < 0) {
							facilityModel.ProducingAt = 0;
						}
					}
				}
				// Buildings still under construction also move CreateAt earlier by the same
				// amount, with the same rules.
				if (facilityModel.GetBuildState() == FacilityState.InProgress) {
					if (facilityModel.CreateAt != 0) {
						facilityModel.CreateAt -= reduceTime;
					}
					if (facilityModel.CreateAt < 0) {
						facilityModel.CreateAt = 0;
					}
				}
			}

			// Local notifications and mission progress receive the full requested reduction,
			// whatever each facility actually absorbed.
			LocalPushNotification.ReduceProductionComplete(reduceTime);
			user.CheckMission(MissionType.HappySecondApplyTime, null, reduceTime);
		}

		/// <summary>
		/// True when any stored record carries the given friend id; a null dictionary counts as not
		/// visited.
		/// </summary>
		public static bool HasVisited(Dictionary<long, HappySecondsInfo> happySeconds, string friendUid)
		{
			if (happySeconds == null) {
				return false;
			} 
			foreach(var info in happySeconds.Values) {
				if (info.FriendUserId == friendUid) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 触った記録があるか
		/// </summary>
		public static bool HasTouched(List<HappySecondsInfo> happySeconds, string objectId)
		{
			// Matches records by object id; a null list counts as not touched.
			if (happySeconds == null) {
				return false;
			} 
			foreach(var info in happySeconds) {
				if (info.ObjectId == objectId) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 各フレンドのタッチ数を取得する
		/// </summary>
		public static int GetTouchedCount(Dictionary<long, HappySecondsInfo> happySecondsInfos, string friendUserId)
		{
			// Counts the stored records whose friend id matches; a null dictionary gives 0.
			if (happySecondsInfos == null) {
				return 0;
			} 
			return happySecondsInfos.Count(x => x.Value.FriendUserId == friendUserId);
		}
	}

}
