/*
 * A warehouse id with the list of ItemType values it can contain.
 */
using System.Collections.Generic;
using Melvator.Types;

namespace Melvator.Data
{
    public class WarehouseData
    {
        public WarehouseData()
        {
        }

        public string Id { get; set; }
        public List<ItemType> ContainableItemTypes { get; set; }
    }
}
