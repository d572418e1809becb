/*
 * Holds an event's number, state and first-state flag, starting at 0, EventState.None and false.
 */
using Melvator.Data;

namespace Melvator.Struct
{
    public class EventInfo
	{
        public EventInfo()
		{
			Number = 0;
			State = EventState.None;
			IsStateFirst = false;
		}

		public int Number { get; set; }
		public EventState State { get; set; }
		public bool IsStateFirst { get; set; }		
	}
}
