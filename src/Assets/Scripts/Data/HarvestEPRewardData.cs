/*
 * One EP exchange reward for an event: the NeedEP amount and the reward's object type, id and
 * count.
 */
using Melvator.Types;

namespace Melvator.Data
{
    public class HarvestEPRewardData
    {
        public HarvestEPRewardData()
        {
        }

        public string Id { get; set; }
        public int EventId { get; set; }
        public int NeedEP { get; set; }
        public ObjectType RewardType { get; set; }
        public string RewardId { get; set; }
        public int RewardCount { get; set; }
    }
}
