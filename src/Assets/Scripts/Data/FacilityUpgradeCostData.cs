/*
 * One upgrade cost row: for a data id and level, five separate integer amounts, Jewel1 to Jewel5,
 * held as fields rather than as a list.
 */
namespace Melvator.Data
{
    public class FacilityUpgradeCostData
    {
        public FacilityUpgradeCostData()
        {
        }

        public string Id { get; set; }
        public string DataId { get; set; }
        public int Level { get; set; }
        public int Jewel1 { get; set; }
        public int Jewel2 { get; set; }
        public int Jewel3 { get; set; }
        public int Jewel4 { get; set; }
        public int Jewel5 { get; set; }
    }
}
