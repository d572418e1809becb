/*
 * Converts between DateTime values, Unix-epoch seconds and display strings, shifting timestamps by
 * one shared offset, TimeDiff, that Init sets from a server time. Week ids are yyMMdd integers
 * naming the Monday of a week in Korea Standard Time, computed through ToSeoulTime, and
 * WeekIdToDateTime and CheckWeekId map them back. Until Init runs with a nonzero time, the offset
 * is zero.
 */
namespace Melvator.Util
{
	using System;
	using System.Globalization;
	using System.Text;

	using Melvator;
	using Melvator.Log;

	public static class Timer
	{
		/// <summary>
		/// Has Kind Unspecified, so results of ToDateTime and UtcNow carry that Kind, and
		/// ToLocalTime treats them as UTC.
		/// </summary>
		private static DateTime basis = new DateTime(1970, 1, 1);

		// Server 시간과 Local 시간의 오차. Game 내에서 Local 시간은 사용하지 않고,
		// 모두 Server 시간을 사용하도록 한다.
		private static long TimeDiff = 0;

		public static long ParseQltDateString(string datetime)
		{
			return GetTimestampFromUtcDateTime(DateTime.Parse(datetime));
		}

		public static long GetTimestampFromLocalDateTime(DateTime? datetime)
		{
			if (datetime == null)
			{
				return 0;
			}

			return GetTimestampFromUtcDateTime(TimeZoneInfo.ConvertTimeToUtc(datetime.Value));
		}

		public static long GetTimestampFromUtcDateTime(DateTime? datetime)
		{
			if (datetime == null)
			{
				return 0;
			}

			if (datetime.Value.Kind == DateTimeKind.Local)
			{
				datetime = datetime.Value.ToUniversalTime();
			}

			// Unspecified input is treated as already UTC; only Local values are converted.
			return (long)(datetime.Value.Subtract(basis).TotalSeconds + TimeDiff);
		}

		public static long GetTimestamp()
		{
			return (long)DateTime.UtcNow.Subtract(basis).TotalSeconds + TimeDiff;
		}

		public static long GetTimestampLocal()
		{
			// Uses the local wall clock, so the result differs from GetTimestamp by the device's
			// UTC offset.
			return (long)DateTime.Now.Subtract(basis).TotalSeconds + TimeDiff;
		}

		public static long ToTimestamp(System.DateTime datetime)
		{
			return (long)datetime.AddHours(0).Subtract(basis).TotalSeconds + TimeDiff;
		}

		/// <summary>
		/// Gets to local now taking the UTC time difference.
		/// </summary>
		/// <returns>The now.</returns>
		public static System.DateTime LocalNow()
		{
			return UtcNow().ToLocalTime();
		}

		/// <summary>
		/// Gets to UTC now.
		/// </summary>
		/// <returns>The now.</returns>
		public static System.DateTime UtcNow()
		{
			return ToDateTime(GetTimestamp());
		}

		public static DateTime ToDateTime(long timestamp)
		{
			return basis.AddSeconds(timestamp);
		}

		public static DateTime ToDateTimeLocal(long timestamp)
		{
			return basis.AddSeconds((double)timestamp).ToLocalTime();
		}

		/// <summary>
		/// Unspecified input throws in the editor and only warns elsewhere, unless
		/// ignoreUnspecified is set. If the zone id is not found, the ticks are shifted by a fixed
		/// nine hours and the result has Kind Unspecified.
		/// </summary>
		private static DateTime ToSeoulTime(System.DateTime dateUtc, bool ignoreUnspecified = false)
		{
			if (!ignoreUnspecified && dateUtc.Kind == DateTimeKind.Unspecified)
			{
				if (UnityEngine.Application.isEditor)
				{
					throw new Exception("dateUtc.Kind == DateTimeKind.Unspecified");
				}
				Logger.Instance.LogWarning("Timer.ToSeoulTime", "dateUtc.Kind == DateTimeKind.Unspecified");
			}

			try
			{
				TimeZoneInfo kstZone = TimeZoneInfo.FindSystemTimeZoneById("Korea Standard Time");
				DateTime result = TimeZoneInfo.ConvertTime(dateUtc, kstZone);
				return result;
			}
			catch (TimeZoneNotFoundException)
			{
				var seoulTime = (new DateTime(dateUtc.AddHours(9).Ticks, DateTimeKind.Unspecified));

				return seoulTime;
			}
		}

		public static int GetWeekId()
		{
			return GetWeekId(GetTimestamp());
		}

		public static int GetWeekId(long timestamp)
		{
			// timestamp로 부터 DateTime을 만든 후 UTC타입으로 다시 생성
			var utc = new DateTime(ToDateTime(timestamp).Ticks, DateTimeKind.Utc);
			return GetWeekId(utc);
		}

		public static int GetWeekId(System.DateTime dateUtc)
		{
			var seoulTime = ToSeoulTime(dateUtc);
			// Renumbers days so Monday is 1 and Sunday is 7. Subtracting weekOfDay - 1 days then
			// lands on Monday; for example, a Sunday moves back six days.
			var weekOfDay = (int)seoulTime.DayOfWeek;

			if (weekOfDay == (int)System.DayOfWeek.Sunday)
			{
				weekOfDay = 7;
			}

			seoulTime = seoulTime.AddDays(-weekOfDay+1);
			return int.Parse(seoulTime.ToString("yyMMdd"));
		}

		public static int CheckWeekId(int weekId)
		{
			var date = WeekIdToDateTime(weekId);
			// Rebuilding midnight UTC of the parsed day normalizes any yyMMdd to the id of its
			// week's Monday, so a Monday id maps to itself.
			return GetWeekId(new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, DateTimeKind.Utc));
		}

		public static string PrettifyDateTime(DateTime dateTime)
		{
			return string.Format("{0} {1}", GetDate(dateTime, '/'), GetTime(dateTime, ':'));
		}

		public static string GetDate(DateTime dateTime, char split)
		{
			return string.Format("{0:D4}{3}{1:D2}{3}{2:D2}", dateTime.Year, dateTime.Month, dateTime.Day, split);
		}

		public static string GetTime(DateTime dateTime, char split)
		{
			return string.Format("{0:D2}{3}{1:D2}{3}{2:D2}", dateTime.Hour, dateTime.Minute, dateTime.Second, split);
		}

		public static int GetDayCount()
		{
			return GetDayCount(GetTimestamp());
		}

		public static int GetDayCount(long timestamp)
		{
			return (int)(timestamp / 86400);
		}

		public static System.DateTime WeekIdToDateTime(int weekId)
		{
			DateTime date;

			// AssumeUniversal without AdjustToUniversal yields a Local-kind value, which
			// ToSeoulTime accepts. An unparsable id falls back to the current UTC time.
			if (!DateTime.TryParseExact(weekId.ToString(), "yyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date))
			{
				date = System.DateTime.UtcNow;
			}

			var seoulTime = ToSeoulTime(date);
			return seoulTime;
		}

		public static string WeeklyIdToString(int weekId)
		{
			var date = WeekIdToDateTime(weekId);
			var weekCount = GetWeekCount(date);
			return L.Format("Time.WeeklyId", date.Year.ToString().Substring(2), date.Month, weekCount);
		}

		/// <summary>
		/// 포인트에 따라 월/주 선정
		/// ex.2013.09.28 => 2013.September.5th week
		/// </summary>
		public static int GetWeekCount(System.DateTime date)
		{
			System.DateTime firstDateOfTheMonth = new System.DateTime(date.Year, date.Month, 1);
			// Gives a Monday-based week of the month; the first day's weekday becomes 0 for Monday
			// through 6 for Sunday. If the month starts on a Sunday, day 1 gives ceil(7/7) = 1 and
			// day 2 gives ceil(8/7) = 2.
			return (int)System.Math.Ceiling((date.Day + ((int)firstDateOfTheMonth.DayOfWeek + 6) % 7) / 7.0);
		}

		public static void Init(long serverTime)
		{
			if (serverTime == 0)
			{
				// Server Time이 없을 경우 init하지 않는다
				return;
			}

			// Cleared first so that GetTimestamp below returns the raw device time.
			TimeDiff = 0;

			long diff = serverTime - GetTimestamp();

			// 5초차이 까지는 실시간 처리를 쓰는 곳에 주는 영향이 없기때문에, 처리하지 않는다.
			if (-5 <= diff && diff <= 0)
			{
				diff = 0;
			}

			TimeDiff = diff;
		}

		public static string ToString(long seconds)

		{
			return ToString(seconds, false, false);
		}

		public static string ToString(long seconds, bool forcedToShowSeconds)
		{
			return ToString(seconds, forcedToShowSeconds, false);
		}

		/// <summary>
		/// A nonzero day count returns days and hours only. Seconds are considered when forced or
		/// when there are no hours. If nothing precedes them they always appear, even as zero;
		/// otherwise they need sec &gt; 0 or showZeroSecond. For example, 3725 gives hours and
		/// minutes with a trailing space, and adds the 5 seconds only when forced.
		/// </summary>
		public static string ToString(long seconds, bool forcedToShowSeconds, bool showZeroSecond)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder(string.Empty);

			long day = seconds / 86400;
			seconds = seconds % 86400;

			long hour = seconds / 3600;
			seconds = seconds % 3600;

			long min = seconds / 60;
			long sec = seconds % 60;

			int cntSentences = 0;
			if (day > 0)
			{
				builder.AppendFormat("{0}{1} ", day, L.Get("Time.Day", true));
				builder.AppendFormat("{0}{1}", hour, L.Get("Time.Hour", true));
				return builder.ToString();
			}

			if (hour > 0)
			{
				builder.AppendFormat("{0}{1} ", hour, L.Get("Time.Hour", true));
				cntSentences++;
			}

			if (min > 0)
			{
				builder.AppendFormat("{0}{1} ", min, L.Get("Time.Min", true));
				cntSentences++;
			}

			if ((forcedToShowSeconds && cntSentences < 3) || (!forcedToShowSeconds && hour <= 0 && cntSentences < 2))
			{
				if (builder.Length == 0)
				{
					builder.AppendFormat("{0}{1}", sec, L.Get("Time.Sec", true));
				}
				else
				{
					if (showZeroSecond && sec >= 0 || !showZeroSecond && sec > 0)
					{
						builder.AppendFormat("{0}{1}", sec, L.Get("Time.Sec", true));
					}
				}
			}

			return builder.ToString();
		}

		public static TimeSpan ToSpanTime(DateTime date)
		{
			// ToTimestamp adds TimeDiff and uses the date's Kind as it is.
			return ToSpanTime(ToTimestamp(date));
		}

		public static TimeSpan ToSpanTime(long timeStamp)
		{
			long day = timeStamp / 86400;
			timeStamp = timeStamp % 86400;

			long hour = timeStamp / 3600;
			timeStamp = timeStamp % 3600;

			long min = timeStamp / 60;
			long sec = timeStamp % 60;

			return new TimeSpan((int)day, (int)hour, (int)min, (int)sec, 0);
		}
	}
}
