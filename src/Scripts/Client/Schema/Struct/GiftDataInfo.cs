/*
 * Extends DataInfo with an ItemGiftType. ToJSON serializes the whole instance to a string through
 * LanneRo.Convert.JsonConverter.
 */
using Melvator.Types;

namespace Melvator.Struct
{
    public class GiftDataInfo : DataInfo
    {
        public GiftDataInfo ()
        {
        }

        public ItemGiftType ItemGiftType {
            get;
            set;
        }

        public string ToJSON ()
        {
            return LanneRo.Convert.JsonConverter.ToJSON (this);
        }
    }
}
