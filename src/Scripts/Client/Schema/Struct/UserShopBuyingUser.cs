/*
 * Holds a buying user's display name and a profile image string. Both are settable properties left
 * null by the empty constructor.
 */
using Melvator.Data;
using Melvator.Log;

namespace Melvator.Struct
{
    public class UserShopBuyingUser
    {
        public UserShopBuyingUser()
        {
        }

        public string Name
        {
            get;
            set;
        }

        public string ProfileImage
        {
            get;
            set;
        }
    }
}
