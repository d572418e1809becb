/*
 * Per-event cooperation state: EP, submit count, rank, rank percent and reward collections. Only
 * the eventNumber constructor creates the collections and sets Rank to -1; the parameterless one
 * leaves them null.
 */
using Melvator.Types;
using System.Collections.Generic;
using System.ComponentModel;

namespace Melvator.Struct
{
	public class CoworkInfo
	{
		public CoworkInfo()
		{
		}

		public CoworkInfo(int eventNumber)
		{
			EventNumber = eventNumber;
			EP = 0;
			SubmitCount = 0;
			Rank = -1;
			HasUniqueReward = new HashSet<string>();
			GetAfterReward = new Dictionary<string, int>();
		}

		public int EventNumber { get; set; }
		public int EP { get; set; }
		public int SubmitCount { get; set; }
		
		[DefaultValue(-1)]
		public int Rank { get; set; }

		public int RankPercent { get; set; }
		public RankShowType RankShowType { get; set; }
		public HashSet<string> HasUniqueReward { get; set; }
		public Dictionary<string, int> GetAfterReward { get; set; }
	}
}
