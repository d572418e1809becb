/*
 * Holds a user's state for one numbered harvest event: EP, submitted item count, group and world
 * ranks, group id, a rank-reward flag, the world rank percent, and how each rank is shown.
 */
using System.ComponentModel;
using Melvator.Schema;
using Melvator.Types;

namespace Melvator.Struct
{
    public class HarvestInfo
    {
        public HarvestInfo ()
        {

        }

        /// <summary>
        /// Starts a fresh entry with both counters at 0, both ranks at -1 and the reward flag
        /// false. WorldRankPercent and the two show types keep their type defaults.
        /// </summary>
        public HarvestInfo (int eventNumber, string groupId)
        {
            EventNumber       = eventNumber;
            EP                = 0;
            SubmitItemCount   = 0;
            RankGroup         = -1;
            RankWorld         = -1;
            GroupId           = groupId;
            IsRankRewardGiven = false;
        }

        public int EventNumber {
            get;
            set;
        }

        public int EP {
            get;
            set;
        }

        public int SubmitItemCount {
            get;
            set;
        }

        /// <summary>
        /// DefaultValueAttribute does not assign a value by itself. The parameterless constructor
        /// therefore leaves RankGroup and RankWorld at 0, while the two-argument constructor sets
        /// them to -1.
        /// </summary>
        [DefaultValue(-1)]
        public int RankGroup {
            get;
            set;
        }

        [DefaultValue(-1)]
        public int RankWorld {
            get;
            set;
        }

        public string GroupId {
            get;
            set;
        }

        public bool IsRankRewardGiven {
            get;
            set;
        }

        public int WorldRankPercent {
            get;
            set;
        }

        public RankShowType WorldRankShowType { get; set; }
        public RankShowType GroupRankShowType { get; set; }
    }
}
