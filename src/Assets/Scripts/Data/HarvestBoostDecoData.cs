/*
 * Links a decoration and a gacha to a harvest event over a start and end date; Count and EPRate
 * are two lists whose lengths are not tied together here.
 */
using System.Collections.Generic;

namespace Melvator.Data
{
    public class HarvestBoostDecoData
    {
        public HarvestBoostDecoData()
        {

        }

        public string Id { get; set; }
        public int EventId { get; set; }
        public string DecoId { get; set; }
        public int GachaId { get; set; }
        public List<int> Count { get; set; }
        public List<int> EPRate { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }
}
