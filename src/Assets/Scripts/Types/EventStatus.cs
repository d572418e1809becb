namespace Melvator.Types
{
    /// <summary>
    /// An event that the server has opened: its type, which of its kind (the product index of a cash event), and its period.
    /// </summary>
    public class EventStatus
    {
        public EventType Type { get; set; }
        public int Index { get; set; }
        public long StartAt { get; set; }
        public long EndAt { get; set; }
    }
}
