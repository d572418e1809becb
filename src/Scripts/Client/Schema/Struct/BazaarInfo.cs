/*
 * A DataInfo for a bazaar entry that adds a sold flag; the second constructor sets all four fields
 * at once.
 */
using Melvator.Types;

namespace Melvator.Struct
{
    public class BazaarInfo : DataInfo
    {
        public BazaarInfo()
        {
        }

        public BazaarInfo(string dataId, ObjectType objectType, bool isSold, int count)
        {
            DataId = dataId;
            ObjectType = objectType;
            IsSold = isSold;
            Count = count;
        }

        public bool IsSold { get; set; }
    }
}
