/*
 * Response carrying one MarketModel as MarketSlot, with no attributes or logic beyond
 * ResponseBase.
 */
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseMarket : ResponseBase
	{

		public MarketModel MarketSlot { get;set; }

		public ResponseMarket() : base() {}
	}
}
