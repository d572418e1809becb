/*
 * Newbie event progress; a new object stamps StartedAt with the current timestamp and starts at
 * step 0, count 0, not completed.
 */
using Melvator.Util;

namespace Melvator.Struct
{
	public class EventNewbieInfo
	{
		public EventNewbieInfo()
		{
			StartedAt = Timer.GetTimestamp();
			Step = 0;
			Count = 0;
			IsCompleted = false;
		}

		public long StartedAt { get; set; }
		public int Step { get; set; }
		public int Count { get; set; }
		public bool IsCompleted { get; set; }
	}
}
