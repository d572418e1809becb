/*
 * Response whose only member is a Url string, set through a plain property.
 */
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseUserProfileUpload : ResponseBase
	{
		public string Url { get;set; }

		public ResponseUserProfileUpload() : base() {}
	}
}
