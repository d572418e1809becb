/*
 * Response carrying Exp and Energy integers together with one DataInfo reward, all of them plain
 * settable properties.
 */
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseMelvatorReward : ResponseBase
	{
		public int Exp { get;set; }
		public int Energy { get;set; }
		public DataInfo Reward{ get;set; }

		public ResponseMelvatorReward() : base() {}
	}
}
