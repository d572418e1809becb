/*
 * Response listing MarketModel entries together with the long MarketRefreshedTime value; both are
 * plain settable properties.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseMarketList : ResponseBase
	{

		public List<MarketModel> MarketList { get;set; }
		public long MarketRefreshedTime { get;set; }

		public ResponseMarketList() : base() {}
	}
}
