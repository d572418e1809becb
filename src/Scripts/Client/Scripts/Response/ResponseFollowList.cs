/*
 * Returns follow and follower id lists with SocialScore and UserPartInfo maps keyed by string.
 * None of its members are dropped from JSON when null.
 */
using System.Collections.Generic;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;

namespace Melvator.Response
{
    public class ResponseFollowList : ResponseBase
    {
        public ResponseFollowList()
        {
           
        }

        public List<string> Follows { get; set; }

        public List<string> Followers { get; set; }

        public Dictionary<string, SocialScore> SocialScores { get; set; }

        public Dictionary<string, UserPartInfo> UserInfo { get; set; }
    }
}
