using System.Collections.Generic;
using Melvator.Types;

namespace Melvator.Social
{
    /// <summary>
    /// The player's friends on a platform that can be invited to the game.
    /// </summary>
    public class SocialFriends
    {
        public class Friend
        {
            public string nickname;
            public string userid;
            public string profileImageUrl;
            public SocialType socialType;

            public Friend(string nickname, string userid, string profileImageUrl, SocialType socialType)
            {
                this.nickname = nickname;
                this.userid = userid;
                this.profileImageUrl = profileImageUrl;
                this.socialType = socialType;
            }
        }

        private static readonly SocialFriends instance = new SocialFriends();

        public static SocialFriends Instance
        {
            get
            {
                return instance;
            }
        }

        public List<Friend> friends = new List<Friend>();

        public void Clear()
        {
            this.friends.Clear();
        }
    }
}
