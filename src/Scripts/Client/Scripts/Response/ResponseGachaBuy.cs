/*
 * Returns one FacilityId string and its Count on top of the base result.
 */
namespace Melvator.Response
{
	public class ResponseGachaBuy : ResponseBase
	{
		public ResponseGachaBuy()
		{
		}

		public string FacilityId { get; set; }

		public int Count { get; set; }
	}
}
