/*
 * Plain data holder for an advertise entry: the user's id, profile, level and name, a slot number,
 * the user's shop model and two flags.
 */
using Melvator.Model;

namespace Melvator.Struct
{
    public class AdvertiseInfo
    {
        public AdvertiseInfo()
        {
        }
        public string UserId { get; set; }
        public string ProfileUrl { get; set; }
        public bool IsProvideUserInfo { get; set; }
        public int Level { get; set; }
        public string Name { get; set; }
        public int Slot { get; set; }
        public Melvator.Model.UserShopModel UserShop { get; set; }
        public bool IsVisit { get; set; }
    }
}
