/*
 * Per-level tuning for NPC quests, mostly held as integer lists plus a list of CashVal range rows.
 */
using System.Collections.Generic;

namespace Melvator.Data
{
    public class NpcQuestDetailData
    {
        public NpcQuestDetailData()
        {
        }

        public int Level { get; set; }
        public List<int> Box { get; set; }
        public float ExpF { get; set; }
        public List<CashVal> Val { get; set; }
        public List<int> C1 { get; set; }
        public List<int> C2 { get; set; }
        public List<int> C3 { get; set; }
        public int Time { get; set; }
        public List<int> EM { get; set; }
    }

    public class CashVal
    {
        public CashVal()
        {
        }
        /// <summary>
        /// Holds two ranges in one row, CashMin to CashMax and Min to Max; this class does not
        /// check that either minimum lies below its maximum.
        /// </summary>
        public int CashMin { get; set; }
        public int CashMax { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
    }
}
