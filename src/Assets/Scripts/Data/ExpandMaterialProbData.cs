namespace Melvator.Data
{
    /// <summary>
    /// For each facility level there are four integer values, split by size and by level band.
    /// </summary>
    public class ExpandMaterialProbData
    {
        public ExpandMaterialProbData()
        {
        }

        public int Level { get; set; } // 設備レベル
        public int SL { get; set; }    // 小　低レベル
        public int SM { get; set; }    // 小　高レベル
        public int LL { get; set; }    // 大　低レベル
        public int LM { get; set; }    // 大　高レベル
    }
}
