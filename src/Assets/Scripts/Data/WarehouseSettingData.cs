/*
 * One warehouse level for a facility id: an unlock level, an enable flag, a capacity, a model
 * level, and upgrade materials kept as two separate lists of ids and counts.
 */
using System.Collections.Generic;

namespace Melvator.Data
{
    public class WarehouseSettingData
    {
        public WarehouseSettingData()
        {
        }

        public string Id { get; set; }

        public string FacilityId { get; set; }

        public int Level { get; set; }

        public int UnlockLevel { get; set; }

        public int IsEnable { get; set; }

        public int Capacity { get; set; }

        public List<string> UpgradeMaterialIds { get; set; }

        public List<int> UpgradeMaterialCount { get; set; }

        public int FacilityModelLevel { get; set; }
    }
}
