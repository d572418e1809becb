/*
 * Holds two bonus slots, each a FactoryBonusType paired with its own integer parameter.
 */
using Melvator.Types;

namespace Melvator.Data
{
    public class FactoryBonusData
    {
        public FactoryBonusData()
        {
        }

        public FactoryBonusType BonusType1 { get; set; }
        public int Param1 { get; set; }
        public FactoryBonusType BonusType2 { get; set; }
        public int Param2 { get; set; }
    }
}
