/*
 * Returns two ranking lists of EventUserPartInfo, one for the group and one for the world, plus
 * the caller's rank in each, a world rank percent and how each ranking is shown.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.Response
{
	public class ResponseEventHarvestRanking : ResponseBase
	{
		public ResponseEventHarvestRanking()
		{
		}

		public List<EventUserPartInfo> GroupUserInfo { get; set; }

		public List<EventUserPartInfo> WorldUserInfo { get; set; }

	    public int MyGroupRank { get; set; }

        public int MyWorldRank { get; set; }

	    public int WorldRankPercent { get; set; }

        public RankShowType WorldRankShowType { get; set; }

        public RankShowType GroupRankShowType { get; set; }
	}
}
