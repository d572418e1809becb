/*
 * One monthly login reward: for a group number and a day, the reward's object type, id and count.
 */
using Melvator.Types;

namespace Melvator.Data
{
    public class LoginMonthlyRewardData
    {
        public LoginMonthlyRewardData()
        {
        }

        public string Id { get; set; }

        public int GroupNumber { get; set; }

        public int Day { get; set; }

        public ObjectType RewardType { get; set; }

        public string RewardId { get; set; }

        public int RewardCount { get; set; }
    }
}
