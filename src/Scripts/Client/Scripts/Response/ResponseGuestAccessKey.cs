/*
 * Response that carries a single guest access key string on top of the ResponseBase members.
 */
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseGuestAccessKey : ResponseBase
	{
		public string GuestAccessKey { get;set; }

		public ResponseGuestAccessKey() : base() {
			
		}
	}
}
