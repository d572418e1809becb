/*
 * Response that carries one string, objectId, whose name is lower-case unlike most properties
 * here.
 */
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseObjectId : ResponseBase
	{
		public string objectId{ get;set; }

		public ResponseObjectId() : base() {}
	}
}
