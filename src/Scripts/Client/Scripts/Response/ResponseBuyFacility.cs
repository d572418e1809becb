/*
 * Adds a list of SalesPrice entries to the fields inherited from ResponseObjectId.
 */
using System.Collections.Generic;
using Melvator.Data;

namespace Melvator.Response
{
	public class ResponseBuyFacility : ResponseObjectId
	{
		public ResponseBuyFacility()
		{}

		public List<SalesPrice> PriceInfo { get; set; }
	}
}
