/*
 * A weighted reward candidate with a MaxLevel: an object type and a data id, a MinCount to
 * MaxCount range, and two weights, Weight and EMWeight.
 */
using System;
using Melvator.Types;

namespace Melvator.Data
{
    public class NpcQuestRewardData
    {
        public NpcQuestRewardData()
        {
        }

        public int Id { get; set; }
        public int MaxLevel { get; set; }
        public ObjectType Type { get; set; }
        public string DataId { get; set; }
        public int MinCount { get; set; }
        public int MaxCount { get; set; }
        public int Weight { get; set; }
        public int EMWeight { get; set; }
    }
}
