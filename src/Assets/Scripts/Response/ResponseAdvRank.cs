/*
 * Adventure ranking reply: a list of rank entries plus the player's own score and rank.
 */
using Melvator.Struct;
using System.Collections.Generic;

namespace Melvator.Response
{
    public class ResponseAdvRank : ResponseBase
    {
        public ResponseAdvRank()
        {

        }

        public List<AdvRankInfo> RankList { get; set; }
        public int MyScore { get; set; }
        public int MyRank { get; set; }
    }
}
