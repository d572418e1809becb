/*
 * Returns a FacilityIds string list and a Counts int list on top of the base result.
 */
using System.Collections.Generic;


namespace Melvator.Response
{
	public class ResponseGachaBuyMany : ResponseBase
	{
		public ResponseGachaBuyMany()
		{
		}

		public List<string> FacilityIds { get; set; }

		public List<int> Counts { get; set; }
	}
}
