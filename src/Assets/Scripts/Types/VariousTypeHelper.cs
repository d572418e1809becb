using Melvator.Data;

namespace Melvator.Types
{
    /// <summary>
    /// Reads what VariousItemTypeData says about an item id: its main type, its sub type and the logic index of its
    /// random box rewards (SubTypeValue). An id that the table doesn't hold (an ordinary item) has no types.
    /// </summary>
    public static class VariousTypeHelper
    {
        public static MainType? GetMainType(this string dataId)
        {
            VariousItemTypeData data = Find(dataId);
            if (data == null)
            {
                return null;
            }
            return data.MainType;
        }

        public static SubType? GetSubType(this string dataId)
        {
            VariousItemTypeData data = Find(dataId);
            if (data == null)
            {
                return null;
            }
            return data.SubType;
        }

        /// <summary>
        /// The LogicIdx of the RandomBoxRewardData rows of the item; -1 (no row has it) for an id the table doesn't hold.
        /// </summary>
        public static int GetLogicIdx(string dataId)
        {
            VariousItemTypeData data = Find(dataId);
            if (data == null)
            {
                return -1;
            }
            return data.SubTypeValue;
        }

        private static VariousItemTypeData Find(string dataId)
        {
            VariousItemTypeData data;
            if (string.IsNullOrEmpty(dataId) || ConstData.Instance.VariousType == null || !ConstData.Instance.VariousType.TryGetValue(dataId, out data))
            {
                return null;
            }
            return data;
        }
    }
}
