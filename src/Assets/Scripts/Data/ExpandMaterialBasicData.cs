/*
 * Per-level values: two float fields named BProb and HSProb, plus an integer Time.
 */
namespace Melvator.Data
{
    public class ExpandMaterialBasicData
    {
        public ExpandMaterialBasicData()
        {
        }

        public int Level { get; set; }
        public float BProb { get; set; }
        public float HSProb { get; set; }
        public int Time { get; set; }
    }
}
