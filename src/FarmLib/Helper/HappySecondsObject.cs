/*
 * Holds the player's Happy Seconds counters: visits left and the visit limit for today, and
 * touches used and left on the friend being visited. Instance creates the object lazily and keeps
 * it on StaticObjects. The counters come from User's daily values and from
 * HappySecondsHelper.SelectData. The visit limit is always the base limit plus purchased visits
 * times a setting (default 5) plus added visits. TryTouch and TryTouchReverse change the touch
 * counters only on this object.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Util;

namespace Melvator.Helper
{
	public class HappySecondsObject
	{
		public static HappySecondsObject Instance
		{
			get
			{
				// The object lives on StaticObjects, so it is shared for as long as that holder
				// keeps it.
				if (StaticObjects.Instance.HappySecondsObject == null)
					StaticObjects.Instance.HappySecondsObject = new HappySecondsObject();
				return StaticObjects.Instance.HappySecondsObject;
			}
		}

		public HappySecondsObject()
		{

		}

		// ---------------------------------------------------------------------

		public int TouchRemains { get; private set; }
		/// <summary>
		/// Touches already made on the current friend today. Several methods set it back to 0
		/// before recalculating it.
		/// </summary>
		public int TouchCount { get; private set; }

		public int VisitRemains { get; private set; }
		public int VisitLimit { get; set; }
	
		// ---------------------------------------------------------------------

		public void FarmInit()
		{
			TouchRemains = 0;
			TouchCount = 0;

			User user = User.Instance;
			if (user.Info.Level < HappySecondsHelper.UnlockLevel)
				return;

			ResetHappySecondsInfo();
		}

		/// <summary>
		/// Example: base limit 3, two purchases, setting 5 and one added visit give a VisitLimit of
		/// 3+10+1=14. Touch values change only while visiting, so FarmInit's zeros remain
		/// otherwise.
		/// </summary>
		public void ResetHappySecondsInfo()
		{
			User user = User.Instance;
			var data = HappySecondsHelper.SelectData();
			if (data == null)
				return;				// 找不到父亲时会出现此问题

			int cashCount = SettingData.GetSettingValueAsInteger(
				"HappySecondsCashBuyCount", 5);
			int cashCanBuyCount = user.HappySecondsBuyCountOnToday * cashCount;

			// 计算总探望次数上限
			VisitLimit = data.VisitLimit + cashCanBuyCount + user.HappySecondsAddCountOnToday;
			// 今天剩余探望次数
			VisitRemains = user.HappySecondsRemainCountOnToday;

			// 正在参观时(不重置数据时无效)
			if (user.IsVisiting)
			{
				TouchCount = 0;
				// 已参观朋友搓搓0次
				if (user.HappySecondsTouchCountOnToday != null
				&& user.HappySecondsTouchCountOnToday.ContainsKey(user.VisitingUserId))
				{
					TouchCount = user.HappySecondsTouchCountOnToday[user.VisitingUserId];
				}

				// 参观时剩余搓搓次数
				TouchRemains = data.TouchLimit - TouchCount;

				// 今天的探望次数为0，并且之前没有探望过该朋友时
				if (TouchCount == 0 && VisitRemains == 0)
					TouchRemains = 0;
			}
		}

		public void OnLevelUp()
		{
			User user = User.Instance;
			// Runs only when the new level equals the unlock level. It grants the full touch limit
			// and the base visit limit, without purchases or added visits, and leaves VisitRemains
			// as it was.
			if (user.Info.Level != HappySecondsHelper.UnlockLevel)
				return;

			var data = HappySecondsHelper.SelectData();
			if (data == null)
				return;

			TouchRemains = data.TouchLimit;
			TouchCount = 0;
			VisitLimit = data.VisitLimit;
		}

		public void OnBuyHappySeconds(int happySecondsBuyCountOnToday)
		{
			var data = HappySecondsHelper.SelectData();
			if (data == null)
				return;				// 找不到父亲时会出现此问题

			int cashCount = SettingData.GetSettingValueAsInteger(
				"HappySecondsCashBuyCount", 5);
			// Uses the purchase count passed in rather than the one stored on User.
			int cashCanBuyCount = happySecondsBuyCountOnToday * cashCount;
			User user = User.Instance;
			VisitLimit = data.VisitLimit + cashCanBuyCount + user.HappySecondsAddCountOnToday;
		}

		public void UpdateVisitCount()
		{
			// Both values are zeroed first, so a player below the unlock level, or missing data,
			// ends with 0.
			VisitLimit = 0;
			VisitRemains = 0;

			User user = User.Instance;
			if (user.Info.Level < HappySecondsHelper.UnlockLevel)
				return;

			var data = HappySecondsHelper.SelectData();
			if (data == null)
				return; // 找不到父亲时会出现此问题

			int cashCount = SettingData.GetSettingValueAsInteger(
				"HappySecondsCashBuyCount", 5);
			int cashCanBuyCount = user.HappySecondsBuyCountOnToday * cashCount;

			// 计算总探望次数上限
	
			VisitLimit = data.VisitLimit
					+ cashCanBuyCount + user.HappySecondsAddCountOnToday;
            // 今天剩余探望次数
			VisitRemains = user.HappySecondsRemainCountOnToday;
		}

		/// <summary>
		/// Reads VisitRemains as left by an earlier call. With no visits left and no touches on
		/// this friend yet, both counters stay at 0.
		/// </summary>
		public void UpdateTouchCount(string friendUserId)
		{
			TouchRemains = 0;
			TouchCount = 0;

			var data = HappySecondsHelper.SelectData();
			if (data == null)
				return;
		
			// 本人已参观朋友搓搓次数
			User user = User.Instance;
			int visitedTouchCount = 0;
			if (user.HappySecondsTouchCountOnToday != null
			&& user.HappySecondsTouchCountOnToday.ContainsKey(friendUserId))
				visitedTouchCount = user.HappySecondsTouchCountOnToday[friendUserId];
			// 还不参观
			if (VisitRemains <= 0 && visitedTouchCount == 0)
				return; 

			// 参观时增加剩余搓搓次数
			TouchRemains = data.TouchLimit - visitedTouchCount;

			// Clamped, so a friend touched 5 times against a limit of 3 gives 0 remaining, not -2.
			if (TouchRemains < 0)
				TouchRemains = 0;

			TouchCount = visitedTouchCount;
		}

		// 在FriendList中有关注操作(isFollow)时执行
		public void OnChangeFollow(bool isFollow, string friendUserId)
		{
			// Following recalculates the touches for that friend. Unfollowing zeroes both
			// counters.
			if (isFollow)
				UpdateTouchCount(friendUserId);
			else
			{
				TouchRemains = 0;
				TouchCount = 0;
			}
		}

		public bool TryTouch()
		{
			// Decrements remaining touches and increments the used count, only while touches
			// remain.
			if (TouchRemains <= 0)
				return false; 

			if (TouchRemains > 0)
				TouchRemains--;

			TouchCount++;

			return true;
		}

		// 仅用于JewelEnvelopeView的撤销操作
		public bool TryTouchReverse()
		{
			// Undoes one TryTouch. It is bounded only by TouchCount, not by the touch limit.
			if (TouchCount <= 0)
				return false;

			TouchRemains++;
			TouchCount--;

			return true;
		}
	}
}
