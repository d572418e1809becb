/*
 * Response pairing an object ID string with a FacilityModel and a MelvatorModel, all of them plain
 * settable properties.
 */
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseMelvator : ResponseBase
	{
		public string ObjectId{ get;set;}
		public FacilityModel Facility{ get;set;}
		public MelvatorModel Melvator{ get;set;}

		public ResponseMelvator() : base() {}
	}
}
