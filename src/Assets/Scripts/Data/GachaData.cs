/*
 * Describes a gacha and its weighted pool. GachaData holds the display order, the open, close and
 * disappear dates, image file names and effect colors, prices for single and many pulls, and
 * separate rarity weights for free, normal and many pulls. GachaItemData rows point back to a
 * gacha through GachaId and carry a rarity, a count and a weight.
 */
using System.Collections.Generic;
using Melvator.Types;

namespace Melvator.Data
{
    public class GachaData
    {
        public GachaData()
        {
        }


        public string Id { get; set; }

        public int DisplayOrder { get; set; }

        /// <summary>
        /// Dates are raw strings; parsing them, and choosing a time zone, is left to the code that
        /// reads them.
        /// </summary>
        public string OpenDate { get; set; }
        public string CloseDate { get; set; }

        public string DisappearDate { get; set; }

        public bool IsPermanent { get; set; }

        public string MainImgFilename { get; set; }

        public string BigImgFilename { get; set; }

        public string MiniImgFilename { get; set; }


        public string EffectColor1 { get; set; }

        public string EffectColor2 { get; set; }

        public int FirstFree { get; set; }

        public int Cash { get; set; }
        public int CashMany { get; set; }
        public int ManyCount { get; set; }
        public int SaleCash { get; set; }
        public int TicketPrice { get; set; }

        public int SrareWeightFree { get; set; }
        public int RareWeightFree { get; set; }
        public int NormalWeightFree { get; set; }

        public int SrareWeight { get; set; }
        public int RareWeight { get; set; }
        public int NormalWeight { get; set; }

        public int PeakNum { get; set; }

        public int MelvatorPoint { get; set; }
        public int MelvatorPoint2 { get; set; }
        public int MelvatorPoint3 { get; set; }
        public int MelvatorPoint4 { get; set; }

        /// <summary>
        /// These are lists of weights rather than single values; their length is not checked
        /// against ManyCount here.
        /// </summary>
        public List<int> SrareWeightMany { get; set; }
        public List<int> RareWeightMany { get; set; }
    }

    public class GachaItemData
    {
        public GachaItemData()
        {
        }

        public string Id { get; set; }
        public string GachaId { get; set; }
        public string DataId { get; set; }
        public RarityType Rarity { get; set; }
        public int Count { get; set; }
        public int Weight { get; set; }
    }
}
