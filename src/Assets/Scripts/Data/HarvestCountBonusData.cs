/*
 * A single bonus step: a Count and its integer EPRate.
 */
namespace Melvator.Data
{
    public class HarvestCountBonusData
    {
        public HarvestCountBonusData()
        {
        }

        public string Id { get; set; }
        public int Count { get; set; }
        public int EPRate { get; set; }
    }
}
