/*
 * Shop listing data: SalesInformationData places an object id in a ShopType, with an unlock level,
 * a MaxCount, open and close date strings, and a list of SalesPrice entries, each holding a
 * currency, an id and a price.
 */
using System.Collections.Generic;
using Melvator.Types;

namespace Melvator.Data
{
    public class SalesPrice
    {
        public SalesPrice()
        {
        }

        public CurrencyType Currency { get; set; }
        public string Id { get; set; }
        public int Price { get; set; }
    }

    public class SalesInformationData
    {
        public SalesInformationData()
		{
        }

        public string Id { get; set; }
        public ShopType ShopType { get; set; }
        public string ObjectId { get; set; }
        public int UnlockLevel { get; set; }
        public int MaxCount { get; set; }
        public List<SalesPrice> PriceInfo { get; set; }
        public int BuildExp { get; set; }
        public int IsEnable { get; set; }
        public string OpenDate { get; set; }
        public string CloseDate { get; set; }
    }
}
