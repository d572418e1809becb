namespace Melvator.GameAction.Event
{
    /// <summary>
    /// The event points (EP) that one kind of item submitted to the harvest festival earns: the basic EP
    /// and its shares of the submit-count bonus and of the boost-deco bonus.
    /// </summary>
    public class EPInfo
    {
        public EPInfo()
        {
        }

        public string DataId { get; set; }

        public int Count { get; set; }

        public int EPBasic { get; set; }

        public int EPSubmit { get; set; }

        public int EPBoostDeco { get; set; }
    }
}
