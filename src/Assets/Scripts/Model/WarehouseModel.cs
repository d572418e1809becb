/*
 * Warehouse level plus a map from item key to stored count. A level of 1 is left out of the JSON
 * because it matches DefaultValue(1).
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace Melvator.Model
{
    public class WarehouseModel
    {
        public WarehouseModel()
        {
            Level = 1;
            Storage = new Dictionary<string, int>();
        }

        [DefaultValue(1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Level { get; set; }

        public Dictionary<string, int> Storage { get; set; }

        /// <summary>
        /// Adds every stored count: {"a": 3, "b": 5} gives 8. A null Storage throws.
        /// </summary>
        public int GetTotalCount()
        {
            int total = 0;
            var values = Storage.Values;
            foreach (var count in values)
            {
                total += count;
            }

            return total;
        }
    }
}
