/*
 * Response for a landmark experience change: the landmark ID, its updated FacilityModel, and the
 * IDs of the objects spent on it.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Helper;
using Melvator.Types;
using Newtonsoft.Json.Serialization;
    
namespace Melvator.Response
{
	public class ResponseLandmarkExpUp : ResponseBase
	{
		public string LandmarkId{ get;set;}
		public FacilityModel LandmarkModel{ get;set;}
		public List<string> SpendObjectIdList{ get;set;}

		public ResponseLandmarkExpUp() : base() {
			
		}
	}
}
