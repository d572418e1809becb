/*
 * One weighted random box reward: an object type, a reward id, a count and a Weight, plus a
 * SubType and a LogicIdx integer.
 */
using Melvator.Types;

namespace Melvator.Data
{
    public class RandomBoxRewardData
    {
        public RandomBoxRewardData()
        {
        }

        public string Id { get; set; }
        public ObjectType RewardType { get; set; }
        public string RewardId { get; set; }
        public int RewardCount { get; set; }
        public int Weight { get; set; }
        public SubType SubType { get; set; }
        public int LogicIdx { get; set; }
    }
}
