/*
 * Settings for one HappySecondsType period: begin and end date strings, visit and touch limits,
 * and a time plus a cool-time for each of six rarity tiers.
 */
using System;

namespace Melvator.Data
{
    public class HappySecondsData
    {
        public HappySecondsData()
        {
        }

        public string Id { get; set; }
        public HappySecondsType Type { get; set; }
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
        public int VisitLimit { get; set; }
        public int TouchLimit { get; set; }
        public int ExSrareTime { get; set; }
        public int ExRareTime { get; set; }
        public int ExNormalTime { get; set; }
        public int SrareTime { get; set; }
        public int RareTime { get; set; }
        public int NormalTime { get; set; }
        /// <summary>
        /// Cool-time names spell SRare where the times above spell Srare, so any lookup by name
        /// must match each spelling.
        /// </summary>
        public int ExSRareCooltime { get; set; }
        public int ExRareCooltime { get; set; }
        public int ExNormalCooltime { get; set; }
        public int SRareCooltime { get; set; }
        public int RareCooltime { get; set; }
        public int NormalCooltime { get; set; }
    }
}
