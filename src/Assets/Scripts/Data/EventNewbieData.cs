/*
 * One newbie event entry pairing a NewbieDataType and a MissionType with a reward type, a target
 * data id and a count.
 */
using System;
using Melvator.Types;

namespace Melvator.Data
{
    public class EventNewbieData
    {
        public EventNewbieData()
        {
        }

        public string Id { get; set; }
        public NewbieDataType Type { get; set; }
        public ObjectType RewardType { get; set; }
        public MissionType MissionType { get; set; }
        public string DataId { get; set; }
        public int Count { get; set; }
    }
}
