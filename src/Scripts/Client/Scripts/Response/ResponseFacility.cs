/*
 * Returns one FacilityModel and a string objectId alongside the base result fields.
 */
using Melvator.Model;

namespace Melvator.Response
{
	public class ResponseFacility : ResponseBase
	{
		public ResponseFacility()
		{
		}

		public FacilityModel Model { get; set; }

		public string objectId { get; set; }
	}
}
