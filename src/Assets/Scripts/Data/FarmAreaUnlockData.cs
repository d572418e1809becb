/*
 * Unlock entry for an area: a required level plus a list of material id and count pairs.
 */
using System.Collections.Generic;

namespace Melvator.Data
{
    public class FarmAreaUnlockData
    {
        public FarmAreaUnlockData()
        {
        }

        public string Id { get; set; }
        public int UnlockLevel { get; set; }
        public List<CountData> Materials { get; set; }
    }
}
