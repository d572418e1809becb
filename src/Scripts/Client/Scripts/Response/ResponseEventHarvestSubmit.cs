/*
 * Describes the outcome of a harvest event submission. EPDetail splits earned EP into basic,
 * submit and boost-deco parts and holds a reward list. BonusInfo records the deco id, gacha id,
 * count, EP rate and EP bonus behind one bonus. ResponseEventHarvestSubmit bundles both with the
 * EP, group and world ranks and a gift box update.
 */
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.Response
{
	public class EPDetail
	{
		public EPDetail()
		{
		    int epBoostDeco = 0, epSubmit = 0, epBasic = 0;
		    EPBoostDeco = epBoostDeco;
		    EPSubmit = epSubmit;
		    EPBasic = epBasic;

		    EPTotalPrev = 0;

			Rewards = new List<DataInfo>();
		}

		public int EPBasic { get; set; }

        public int EPSubmit { get; set; }

		public int EPBoostDeco { get; set; }

		public int EPTotalPrev { get; set; }

		public List<DataInfo> Rewards { get; set; }

		/// <summary>
		/// Sums all three parts: with EPBasic 100, EPSubmit 20 and EPBoostDeco 30 it returns 150,
		/// which equals GetEPBasic plus GetEPBonus (100 + 50). EPTotalPrev is not part of the sum.
		/// </summary>
		public int GetEPTotal()
		{
			return EPBasic + EPSubmit + EPBoostDeco;
		}

		public int GetEPBasic()
		{
			return EPBasic;
		}

		public int GetEPBonus()
		{
			return EPSubmit + EPBoostDeco;
		}
	}

	public class BonusInfo
	{
		public BonusInfo()
		{
			// DecoId starts as an empty string rather than null, so a new BonusInfo always has a
			// string there.
			DecoId = string.Empty;
            GachaId = 0;

            int epBonus = 0, epRate = 0, count = 0;
            EPBonus = epBonus;
            EPRate = epRate;
            Count = count;
		}

		public string DecoId { get; set; }

		public int GachaId { get; set; }

		public int Count { get; set; }

		public int EPRate { get; set; }

		public int EPBonus { get; set; }
	}

	public class ResponseEventHarvestSubmit : ResponseBase
	{
		public ResponseEventHarvestSubmit()
		{
		}

		public EPDetail EPInfo { get; set; }

		public BonusInfo SubmitInfo { get; set; }

		public BonusInfo BoostDecoInfo { get; set; }

		public int EP { get; set; }

		public int GroupRank { get; set; }

		public int WorldRank { get; set; }

		public int SubmitItemCount { get; set; }

		public int WorldRankPercent { get; set; }

		public RankShowType WorldRankShowType { get; set; }

		public RankShowType GroupRankShowType { get; set; }

		public Dictionary<long, GiftInfo> UpdateGiftBox { get; set; }
	}
}
