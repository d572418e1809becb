/*
 * An entry bounded by MinLV and MaxLV, with a user count, a level range and a percentage.
 */
namespace Melvator.Data
{
    public class HelpData
    {
        public HelpData()
        {
        }

        public string Id { get; set; }
        public int MinLV { get; set; }
        public int MaxLV { get; set; }
        public int UserCount { get; set; }
        public int LvRange { get; set; }
        public int Percent { get; set; }
    }
}
