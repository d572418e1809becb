using System.Collections.Generic;
using Melvator.Util;

namespace Melvator.Types
{
    /// <summary>
    /// The events open for the player, as the last polling told.
    /// </summary>
    public class EventStateInfo
    {
        private List<EventStatus> events = new List<EventStatus>();

        public void Init(List<EventStatus> openEvents)
        {
            this.events = openEvents ?? new List<EventStatus>();
        }

        /// <summary>
        /// The open event of the type (and of the index, when one is given) whose period holds now.
        /// </summary>
        public EventStatus GetOpenEvent(EventType type, int index = -1)
        {
            long now = Timer.GetTimestamp();
            return this.events.Find(x => x.Type == type && (index < 0 || x.Index == index) && x.StartAt <= now && now < x.EndAt);
        }

        public bool IsOpenEvent(EventType type, int index = -1)
        {
            return this.GetOpenEvent(type, index) != null;
        }
    }
}
