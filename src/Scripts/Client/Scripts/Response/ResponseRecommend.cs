/*
 * Response carrying one RecommendModel, the same type that the polling response delivers
 * optionally under the same name.
 */
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseRecommend : ResponseBase
	{
		public RecommendModel Recommend { get;set; }

		public ResponseRecommend() : base() {}
	}
}
