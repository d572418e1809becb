/*
 * Per-level player values: exp, bonus items, and bonus facility ids, whose counts are kept as
 * strings in a separate list.
 */
using System.Collections.Generic;

namespace Melvator.Data
{
    public class PlayerData
    {
        public PlayerData()
        {
        }

        public int Level { get; set; }

        public int Exp { get; set; }

        public List<CountData> BonusItems { get; set; }

        public List<string> BonusFacilityIds { get; set; }

        public List<string> BonusFacilityCnt { get; set; }

        public string UnLockContentList { get; set; }
    }
}
