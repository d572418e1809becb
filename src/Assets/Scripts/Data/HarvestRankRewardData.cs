/*
 * One ranking reward for an event and ranking type: the reward's object type, id and count for the
 * ranks from RankFrom to RankTo.
 */
using Melvator.Types;

namespace Melvator.Data
{
    public class HarvestRankRewardData
    {
        public HarvestRankRewardData()
        {
        }

        public string Id { get; set; }
        public int EventId { get; set; }
        public EventRankingType RankingType { get; set; }
        public ObjectType RewardType { get; set; }
        public string RewardId { get; set; }
        public int RewardCount { get; set; }
        public int RankFrom { get; set; }
        public int RankTo { get; set; }
    }
}
