/*
 * Describes one time-reduction entry linked to a friend user id and an object id. It holds the
 * amount of time reduced, a used flag, when the entry was received, and a timestamp.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Melvator.Struct
{
    public class HappySecondsInfo
    {
        public HappySecondsInfo ()
        {

        }

        public long Key { get; set; }

        public string FriendUserId { get; set; }
        public string ObjectId { get; set; }
        public int ReduceTime { get; set; }

        /// <summary>
        /// With IgnoreAndPopulate, Newtonsoft leaves Used out of its output when the value is
        /// false, and sets it to false when the JSON omits it. ReceivedAt is handled the same way,
        /// with 0 as its default.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate), DefaultValue(false)]
        public bool Used { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate), DefaultValue(0)]
        public long ReceivedAt { get; set; }

        public long Timestamp { get; set; }
    }
}
