/*
 * Returns a DataInfo reward, an int-to-int map and a completion count, on top of the base result.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseEventNewYear : ResponseBase
	{
		public ResponseEventNewYear()
		{
		}

		public DataInfo Reward { get; set; }

		public Dictionary<int, int> EventNewYear { get; set; }

		public int EventNewYearCompleteCount { get; set; }
	}
}
