/*
 * Records a long StartTime together with a Deco_Rank.
 */
namespace Melvator.Data
{
    public class HappySecondCoolTimeData
    {
        public HappySecondCoolTimeData()
        {
        }

        public long StartTime { get; set; }
        public Deco_Rank DecoRank { get; set; }
    }
}
