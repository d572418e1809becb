/*
 * Ranking response giving MyScore, MyRank and MyRankPercent as ints, plus a RankShowType and a
 * list of EventUserPartInfo entries.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseSeveralRank : ResponseBase
	{
		public int MyScore { get; set; }
		public int MyRank { get; set; }
		public int MyRankPercent { get; set; }

		public RankShowType RankShowType{ get;set; }
		public List<EventUserPartInfo> UserInfo { get;set; }
		
		public ResponseSeveralRank() : base() {}
	}
}
