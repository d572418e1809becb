/*
 * Returns a UserStatusModel, today's gather count, FacilityModel entries keyed by string and
 * expand material ids, on top of the base result.
 */
using System.Collections.Generic;
using Melvator.Model;

namespace Melvator.Response
{
	public class ResponseFieldLivestock : ResponseBase
	{
		public ResponseFieldLivestock()
		{

		}

		public UserStatusModel Status { get; set; }

		public int GatherCountOnToday { get; set; }

		public Dictionary<string, FacilityModel> Facility  { get; set; }

		public List<string> ExpandMaterialIds { get; set; }
	}
}
