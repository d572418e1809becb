/*
 * One bridge entry: a Col and Row cell, an unlock level, amounts of GameMoney, Cash and a
 * MelvatorPoint id, and a Time, plus an area given by AreaCol and AreaRow, their sizes, and an id
 * range from AreaIdMin to AreaIdMax.
 */
namespace Melvator.Data
{
    public class FarmBridgeData
    {
        public FarmBridgeData()
        {
        }

        public int Id { get; set; }
        public int Col { get; set; }
        public int Row { get; set; }
        public int UnlockLevel { get; set; }
        public int GameMoney { get; set; }
        public int Cash { get; set; }
        public string MelvatorPointId { get; set; }
        public int MelvatorPoint { get; set; }
        public int Time { get; set; }
        public int AreaCol { get; set; }
        public int AreaRow { get; set; }
        public int AreaColSize { get; set; }
        public int AreaRowSize { get; set; }
        public int AreaIdMin { get; set; }
        public int AreaIdMax { get; set; }
    }
}
