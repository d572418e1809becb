/*
 * A weighted entry tying an item id to a material category, type and level; Weight is a plain
 * integer and nothing here normalises it.
 */
using System;
using Melvator.Types;

namespace Melvator.Data
{
    public class ExpandMaterialWeightData
    {
        public ExpandMaterialWeightData()
        {
        }

        public string Id { get; set; }
        public ExpandMaterialCategory Category { get; set; }
        public ExpandMaterialType Type { get; set; }
        public string ItemId { get; set; }
        public int Level { get; set; }
        public int Weight { get; set; }
    }
}
