/*
 * Plain data holder for one shop slot: an item id, the owned count, quantity, price and an
 * advertise flag, starting with an empty id and zeroed numbers.
 */
namespace Melvator.UI.Screen
{
    public class UserShopSlotData
    {
        public string ItemId { get; set; }
        public int OwnCount { get; set; }
        public int Quantity { get; set; }
        public int Price { get; set; }
        public bool IsAdvertise { get; set; }

        public UserShopSlotData()
        {
            ItemId = string.Empty;
            Quantity = Price = 0;
            IsAdvertise = false;
        }
    }
}
