/*
 * A weighted reward entry keyed by MelvatorId: an object type, a reward id and a count, an Exp
 * amount, and an integer Weight.
 */
using Melvator.Types;

namespace Melvator.Data
{
    public class MelvatorRewardData
    {
        public MelvatorRewardData()
        {
        }

        public string Id { get; set; }
        public string MelvatorId { get; set; }
        public ObjectType RewardType { get; set; }
        public string RewardId { get; set; }
        public int RewardCount { get; set; }
        public int Exp { get; set; }
        public int Weight { get; set; }
    }
}
