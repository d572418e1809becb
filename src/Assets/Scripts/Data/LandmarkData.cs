/*
 * One level of a landmark for a data id: a DP list, green point, reduce and exp values, and a
 * PrefabIdx.
 */
using System.Collections.Generic;

using Melvator.Types;

namespace Melvator.Data
{
    public class LandmarkData
    {
        public LandmarkData()
        {
        }

        public string Id { get; set; }
        public string DataId { get; set; }
        public int Level { get; set; }
        public List<int> DP { get; set; }
        public int GreenPoint { get; set; }
        public int Reduce { get; set; }
        public int Exp { get; set; }
        public int PrefabIdx { get; set; }
    }
}
