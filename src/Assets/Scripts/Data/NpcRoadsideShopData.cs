/*
 * An entry with an integer Weight and a list of ItemType values; the list starts null until it is
 * set.
 */
using System.Collections.Generic;
using Melvator.Types;

namespace Melvator.Data
{
    public class NpcRoadsideShopData
    {
        public NpcRoadsideShopData()
        {
        }

        public string Id { get; set; }
        public int Weight { get; set; }
        public List<ItemType> ItemTypes { get; set; }
    }
}
