/*
 * One login reward for a day, carrying its LoginRewardType alongside the reward's object type, id
 * and count.
 */
using Melvator.Types;

namespace Melvator.Data
{
    public class LoginRewardData
    {
        public LoginRewardData()
        {
        }

        public string Id { get; set; }

        public int Day { get; set; }

        public ObjectType RewardType { get; set; }

        public LoginRewardType LoginRewardType { get; set; }

        public string RewardId { get; set; }

        public int RewardCount { get; set; }
    }
}
