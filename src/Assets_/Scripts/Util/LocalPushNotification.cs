/*
 * Keeps a persisted list of pending production jobs and turns it into one combined "production
 * complete" local notification, plus single general notifications that go out only when no
 * production job is pending. Each public production call loads the JSON list from ObscuredPrefs,
 * changes it, and passes it to UpdateProductionComplete. That method cancels the old production
 * push, drops finished jobs, saves the list, and reserves one push for the latest finish time.
 * Reserve moves pushes that would fire between 22:00 and 08:00 when midnight notices are off, and
 * both Reserve and Cancel call static methods on the Java broker class.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Melvator.Farm;
using Melvator.UnityUtils;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Melvator.Util
{
	public static class LocalPushNotification
	{
		/// <summary>Serializeしたproductionリスト</summary>
		private const string PREF_PRODUCTS = "push_products";
		/// <summary>Androidでプッシュ通知が重複する問題に対応するため、最後にセットした直近のプッシュ通知時刻</summary>
		private const string PREF_LATEST_PUSHTIME = "push_latest";

		/// <summary>製造物の配信。アイテムごとに配信する</summary>
		[System.Serializable]
		private class Product
		{
			public Product(string itemId, string objectId, long finishTime)
			{
				ItemId = itemId;
				ObjectId = objectId;
				FinishTime = finishTime;
			}

			/// <summary>
			/// Property setters are public, and FinishTime is changed in place by
			/// ReduceProductionComplete before the list is saved again.
			/// </summary>
			public string ItemId { get; set; }
			public string ObjectId { get; set; }
			public long FinishTime { get; set; }
		}

		public static void ScheduleProductionComplete(string itemId, string objectId, long delay = 0)
		{
			// Nothing is queued until the user's TutorialStep dictionary contains key 15, so
			// production before that point never produces a notification.
			if (!User.Instance.TutorialStep.ContainsKey(15))
				return;

			var products = GetScheduledProductions();

			long now = Timer.GetTimestamp();
			Melvator.Data.ItemData item = Melvator.Data.ConstData.Instance.Item[itemId];
			// Fires ten units before the item finishes. For example, now=1000, delay=0 and
			// ProductionTime=300 give a FinishTime of 1290.
			var notificationTime = now + delay + item.ProductionTime - 10;	// 生産時間+遅延時間

			products.Add(new Product(itemId, objectId, notificationTime));

			UpdateProductionComplete(products);
		}

		public static void RemoveProductionComplete(string objectId)
		{
			var products = GetScheduledProductions();

			// RemoveAll drops every entry for the object. The push is rebuilt only when at least
			// one entry was removed.
			int n = products.RemoveAll(x => x.ObjectId == objectId);
			if (n > 0)
				UpdateProductionComplete(products);
		}

		public static void ReduceProductionComplete(int duration)
		{
			var products = GetScheduledProductions();
			// Shifts every pending job earlier by the same amount. The push is always rebuilt,
			// even when the list is empty.
			products.ForEach(x => x.FinishTime -= duration);
			
			UpdateProductionComplete(products);
		}

		/// <summary>
		/// PREF_PRODUCTSに登録された生産物を捜査して、通知すべきイベントを登録する
		/// </summary>
		private static void UpdateProductionComplete(List<Product> products)
		{
			// The production push is cancelled first, so when no jobs remain after pruning,
			// nothing stays scheduled.
			Cancel(Define.PushProductionId);

			// これまで通知した中で、最も遠い未来の時刻を取得する
			long latestPushed = ObscuredPrefs.GetLong(PREF_LATEST_PUSHTIME);
			long now = Timer.GetTimestamp();
			// Finished jobs are pruned only once the last reserved push time has passed. While
			// that push is still pending, finished jobs stay listed so the pending message can
			// still name them when it is rebuilt.
			if (latestPushed <= now)
			{
				products.RemoveAll(x => x.FinishTime <= now);
			}

			// セッティングした通知が終わっているかもしれないので、再保存だけしておく
			// (通知OFFの場合に無駄に再設定を行わないように)
			SetScheduledProductions(products);

			// 作成中のアイテムが存在しなければ終了
			if (products.Count == 0) return;

			// 製造中のアイテムを集計して、通知する時刻をもとに縮小した
			var grouped = products.GroupBy(x => x.ItemId);
			string message = string.Empty;
			// With more than five distinct items, the message gives only the item count. Otherwise
			// it lists the names.
			if (grouped.Count() > 5)
			{
				// 通知メッセージの上限は32文字ということで、それを考慮に入れて作る
				message = L.Format("Push.ProductionMultipleCompleteMsg", grouped.Count());
			}
			else
			{
				var names = grouped.Select(
						x => L.Item(x.Key) + (x.Count() == 1 ? string.Empty : "×" + x.Count()));
				message = L.Format("Push.ProductionCompleteMsg", string.Join(", ", names.ToArray()));
			}

			string title = L.Get("Push.Title.ProductionCompleteMsg", true);
			long maxFinishTime = products.Max(x => x.FinishTime);
			// A single push fires when the last job finishes, so earlier jobs are reported
			// together with it. Jobs at 1290, 1350 and 1400 with now=1000 give a delay of 400.
			int delay = (int)(maxFinishTime - now);
			// Remembers the last reserved fire time, which the pruning checks above and in
			// TryReserveOnlyOnePush compare against.
			ObscuredPrefs.SetLong(PREF_LATEST_PUSHTIME, maxFinishTime);

			Reserve(Define.PushProductionId, title, message, delay);
		}

		/// <summary>
		/// 製造中アイテムをデシリアライズする
		/// </summary>
		/// <returns></returns>
		private static List<Product> GetScheduledProductions()
		{
			// An empty byte array means nothing was saved yet. A JsonException or a null result
			// also falls back to an empty list, so callers always get a list they can change.
			byte[] bytesArray = ObscuredPrefs.GetByteArray(PREF_PRODUCTS);
			if (bytesArray.Length == 0)
				return new List<Product>();

			try
			{
				string json = Encoding.UTF8.GetString(bytesArray);
				return JsonConvert.DeserializeObject<List<Product>>(json)
						?? new List<Product>();
			}
			catch (JsonException)
			{
				return new List<Product>();
			}
		}

		/// <summary>
		/// 製造中アイテムをシリアライズして保存する
		/// </summary>
		private static void SetScheduledProductions(List<Product> products)
		{
			// The whole list is rewritten as UTF-8 JSON, and Save flushes the prefs right away.
			string json = JsonConvert.SerializeObject(products);
			var array = Encoding.UTF8.GetBytes(json);
			ObscuredPrefs.SetByteArray(PREF_PRODUCTS, array);

			ObscuredPrefs.Save();
		}

		/// <summary>
		/// 一つのPushNotificationしか登録しない場合の処理。
		/// すでにProductionPushが登録されていれば何もしない
		/// </summary>
		/// <param name="pushId"></param>
		/// <param name="msg"></param>
		/// <param name="delay"></param>
		public static void TryReserveOnlyOnePush(string pushId, string msg, int delay)
		{
			// 過去のFinishTimeが古ければキャンセル
			// 起動時にもLoginViewで呼ばれるので
			Cancel(pushId);

			// より長い生産が有ればキャンセル、しなければ新規登録
			var products = GetScheduledProductions();
			// これまで通知した中で、最も遠い未来の時刻を取得する
			long latestPushed = ObscuredPrefs.GetLong(PREF_LATEST_PUSHTIME);
			// Uses the same pruning rule as UpdateProductionComplete, but the pruned list is not
			// saved here.
			long now = Timer.GetTimestamp();
			if (latestPushed <= now)
				products.RemoveAll(x => x.FinishTime <= now);
			// Any remaining production job wins: the general push was already cancelled above and
			// is not reserved again.
			if (products.Count > 0)
				return;

			Reserve(pushId, L.Get("Push.Title.General", true), msg, delay);
		}

		/// <summary>
		/// Delay is in the same units as the Timer timestamps. When midnight notices are off, a
		/// push whose local fire hour is 22 or later, or before 8, is either dropped or moved to
		/// 08:00.
		/// </summary>
		public static void Reserve(string pushId, string title, string message, int delay)
		{
			if (GameSettings.IsNoticeMidnight == false)
			{
				long now = Timer.GetTimestamp();
				// 深夜帯だった場合は、深夜帯に入らない状態が始まるサーバー時刻を計算して、再計算
				var firedTime = Timer.ToDateTimeLocal(now + delay);

				if (firedTime.Hour >= 22 || firedTime.Hour < 8)
				{
					// Production pushes falling in the quiet hours are dropped, not moved.
					if (pushId == Define.PushProductionId)
						return;

					// 22:00起動 →  朝8:00は1日後の 8:00
					// 00:00起動 →  朝8:00は当日   の 8:00
					var dayOffsetFromTodayMidnight = (firedTime.Hour >= 22) ? 1 : 0;
					var firedTimeToMorning = new DateTime(
						firedTime.Year, firedTime.Month, firedTime.Day,
						8, 0, 0
					).AddDays(dayOffsetFromTodayMidnight);

					long firedTimeTimestamp = Timer.GetTimestampFromLocalDateTime(
							firedTimeToMorning);
					delay = (int)(firedTimeTimestamp - now);
					// All moved pushes share the midnight id, and the previous one is cancelled,
					// so only one moved push is pending at a time.
					pushId = Define.PushMidnightId;

					// 次回配信をキャンセルしておく
					Cancel(Define.PushMidnightId);
				}
			}

			// Hands the final id, title, message and delay to the Java broker's static Reserve
			// method.
			using (var plugin = new AndroidJavaClass(Define.LocalPushBrokerClass))
				plugin.CallStatic("Reserve", pushId, title, message, delay);
		}

		/// <summary>
		/// Calls the broker's static Cancel with the same id that was used for Reserve.
		/// </summary>
		public static void Cancel(string pushId)
		{
			using (var plugin = new AndroidJavaClass(Define.LocalPushBrokerClass))
				plugin.CallStatic("Cancel", pushId);
		}
	}
}
