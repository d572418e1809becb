/*
 * Holds either a chosen item with its selected index, or a start time. SetItem and SetTime each
 * clear the fields that the other one sets.
 */
using Melvator.Data;
using Melvator.Log;

namespace Melvator.Struct
{
    public class PremiumNPCShopInfo
    {
        /// <summary>
        /// The object starts with StartAt at 0, ItemId as an empty string rather than null, and an
        /// index of 0.
        /// </summary>
        public PremiumNPCShopInfo()
        {
            StartAt = 0;
            ItemId = string.Empty;
            SelectedIndex = 0;
        }

        public long   StartAt { get; set; }
        public string ItemId { get; set; }
        public int    SelectedIndex { get; set; }

        /// <summary>
        /// For example, calling SetItem("a", 2) after SetTime(100) leaves ItemId as "a",
        /// SelectedIndex as 2 and StartAt as 0.
        /// </summary>
        public void SetItem(string itemId,int selectedIndex)
        {
            StartAt = 0;
            ItemId = itemId;
            SelectedIndex = selectedIndex;
        }
        
        public void SetTime(long time)
        {
            ItemId = string.Empty;
            SelectedIndex = 0;
            StartAt = time;
        }
    }
}
