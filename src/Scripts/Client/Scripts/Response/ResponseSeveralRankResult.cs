/*
 * Response holding a list of SeveralRankResultInfo under the property name List, with no further
 * members.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseSeveralRankResult : ResponseBase
	{
		public List<SeveralRankResultInfo> List { get;set; }

		public ResponseSeveralRankResult() : base() {}
	}
}
