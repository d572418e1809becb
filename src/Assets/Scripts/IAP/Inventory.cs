using System.Collections.Generic;

namespace Melvator.IAP
{
    /// <summary>
    /// The store plugin's inventory: the products on sale and the purchases not consumed yet (see IabPlugin).
    /// </summary>
    public class Inventory
    {
        public class SkuDetail
        {
            public string productId;
            public string type;
            public string price;
            public long priceAmountMicros;
            public string priceCurrencyCode;
            public string title;
            public string description;
        }

        public Dictionary<string, SkuDetail> skuMap = new Dictionary<string, SkuDetail>();
        public Dictionary<string, Purchase> purchaseMap = new Dictionary<string, Purchase>();
    }
}
