/*
 * One order within an adventure: the needed data id and count, the rewards for that order, a
 * completion flag and the user who helped.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace Melvator.Struct
{
    public class AdvQuestPartInfo
    {
        public AdvQuestPartInfo()
        {
            IsCompleted = false;
            HelpedUserInfo = new UserPartInfo();
        }

        public string DataId { get; set; }
        public int Count { get; set; }
        public int RewardExp { get; set; }
        public int RewardGameMoney { get; set; }
        /// <summary>
        /// IgnoreAndPopulate leaves IsCompleted out of the JSON while it is false, and sets it to
        /// false when the key is absent.
        /// </summary>
        [JsonProperty(DefaultValueHandling=DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(false)]
        public bool IsCompleted { get; set; }

        /// <summary>
        /// With IgnoreAndPopulate and a null default, a JSON object without this key sets
        /// HelpedUserInfo to null, replacing the instance the constructor created.
        /// </summary>
        [JsonProperty(DefaultValueHandling=DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue((string)null)]
        public UserPartInfo HelpedUserInfo { get; set; }
    }
}
