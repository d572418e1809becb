/*
 * A per-level entry with an invite count, a friends count and a Cash value.
 */
namespace Melvator.Data
{
    public class RoadsideShopData
    {
        public RoadsideShopData()
        {
        }

        public string Id { get; set; }

        public int Level { get; set; }

        public int KakaoInvite { get; set; }

        public int FriendsCount { get; set; }

        public int Cash { get; set; }
    }
}
