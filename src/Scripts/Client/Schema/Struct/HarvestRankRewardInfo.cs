/*
 * Pairs a rank range, RankFrom to RankTo, with the list of RewardData that goes with it.
 */
using System.Collections.Generic;
using Melvator.Data;

namespace Melvator.Struct  
{
    public class HarvestRankRewardInfo
    {
        public HarvestRankRewardInfo()
        {   
        }

        /// <summary>
        /// Only this constructor creates the Rewards list. After the parameterless constructor,
        /// Rewards stays null until it is assigned.
        /// </summary>
        public HarvestRankRewardInfo(int rankFrom, int rankTo)
        {
            RankFrom = rankFrom;
            RankTo = rankTo;
            Rewards = new List<RewardData>();
        }

        public int RankFrom
        {
            get;
            set;
        }

        public int RankTo
        {
            get;
            set;
        }

        public List<RewardData> Rewards
        {
            get;
            set;
        }
    }
}
