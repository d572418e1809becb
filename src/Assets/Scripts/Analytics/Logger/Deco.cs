using System.Collections.Generic;

namespace Melvator.Analytics.Logger
{
    /// <summary>
    /// Analytics events of deco.
    /// </summary>
    public static class Deco
    {
        public static void GachaBuy(string facilityId, int cash)
        {
            Melvator.Analytics.Common.LogEvent("deco", "gacha_buy", facilityId, cash);
        }

        public static void GachaBuyMany(List<string> facilityIds, int cash)
        {
            Melvator.Analytics.Common.LogEvent("deco", "gacha_buy_many", string.Join(",", facilityIds), cash);
        }
    }
}
