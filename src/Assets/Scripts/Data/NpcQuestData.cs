/*
 * One NPC quest row: a level, a CurrencyType, a data id with a count, and a Time.
 */
using Melvator.Types;

namespace Melvator.Data
{
    public class NpcQuestData
    {
        public NpcQuestData()
        {
        }

        public int Id { get; set; }
        public int Level { get; set; }
        public CurrencyType Currency { get; set; }
        public string DataId { get; set; }
        public int Count { get; set; }
        public int Time { get; set; }
    }
}
