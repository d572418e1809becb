/*
 * One slot of a user's shop: item id, quantity, price, ad id and expiry, entry time and buyer. An
 * empty ItemID means an empty slot, and a non-empty BuyerUserId means the item has sold. MakeEmpty
 * clears every field except SlotIndex. The two obsolete setter-only properties let old JSON fields
 * be read in without being written back.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Melvator.Model
{
    public class UserShopModel
    {
        public UserShopModel()
        {

        }

        public ObscuredString ItemID { get; set; }
        public ObscuredInt Quantity { get; set; }
        public ObscuredInt Price { get; set; }
        public ObscuredLong AdvertiseId { get; set; }

        [DefaultValue("")]
        public ObscuredString BuyerUserId { get; set; }

        public int SlotIndex { get; set; }

        /// <summary>
        /// The setter drops its value, so an incoming IsAdvertise field is accepted and then lost.
        /// With no getter, Newtonsoft never writes it.
        /// </summary>
        [System.Obsolete("IsAdvertise -> AdvertiseId")]
        public bool IsAdvertise
        {
            set
            {

            }
        }
        public long AdvertiseExpiredAt { get; set; }

        /// <summary>
        /// Maps an incoming "At" field onto EntryAt, so data using either name fills the same
        /// value.
        /// </summary>
        [System.Obsolete("At -> EntryAt")]
        public long At 
        {
            set
            {
                EntryAt = value;
            }
        }
        public long EntryAt { get; set; }

        [JsonIgnore]
        public bool IsSold
        {
            get
            {
                return string.IsNullOrEmpty(BuyerUserId) == false;
            }
        }

        [JsonIgnore]
        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(ItemID);
            }
        }

        /// <summary>
        /// SlotIndex is kept. After this call IsEmpty is true and IsSold is false, since ItemID is
        /// "" and BuyerUserId is null.
        /// </summary>
        public void MakeEmpty()
        {
            ItemID = string.Empty;
            Quantity = 0;
            Price = 0;
            AdvertiseId = 0;
            AdvertiseExpiredAt = 0;
            EntryAt = 0;
            BuyerUserId = null;
        }

        /// <summary>
        /// Only ItemID, Quantity and Price are compared, so a change to the buyer, ad or entry time
        /// reports no change. compare must not be null.
        /// </summary>
        public bool IsChanged(UserShopModel compare)
        {
            return ItemID != compare.ItemID || Quantity != compare.Quantity || Price != compare.Price ? true : false;
        }
    }
}
