/*
 * A generic reward: an ObjectType, the data id of the object, and a count.
 */
using System;

using Melvator.Types;
using Melvator.Util;

namespace Melvator.Data
{
    public class RewardData
    {
        public RewardData()
        {
        }

        public ObjectType Type { get; set; }

        public string DataId { get; set; }
        
        public int Count { get; set; }
    }
}
