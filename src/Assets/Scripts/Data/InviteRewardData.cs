/*
 * A reward tied to an InviteCount: an object type, a reward id and a count.
 */
using Melvator.Types;

namespace Melvator.Data
{
    public class InviteRewardData
    {
        public InviteRewardData()
        {
        }

        public string Id { get; set; }
        public int InviteCount { get; set; }
        public ObjectType RewardType { get; set; }
        public string RewardId { get; set; }
        public int RewardCount { get; set; }
    }
}
