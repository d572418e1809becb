using System;
using Melvator.Data;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.Util
{
    /// <summary>
    /// Prices in cash for time, game money and Melvator points, and the exp bonus of upgrades.
    /// </summary>
    public static class Calculator
    {
        /// <summary>
        /// Cash to finish the remaining time at once: one cash a started minute, times the factor when it is used.
        /// </summary>
        public static int TimeToCashValue(int remainSeconds, bool useFactor = false, float factor = 1f)
        {
            if (remainSeconds <= 0)
            {
                return 0;
            }

            int minutes = (remainSeconds + 59) / 60;
            return (int)Math.Ceiling(minutes * (useFactor ? factor : 1f));
        }

        /// <summary>
        /// Cash for an amount of game money, at the production exchange rate (game money a cash).
        /// </summary>
        public static int GameMoneyToCashValue(int gameMoney)
        {
            if (gameMoney <= 0)
            {
                return 0;
            }

            float rate = SettingData.GetSettingValueAsFloat("cashProductionExchangeRate", 5.4f);
            return (int)Math.Ceiling(gameMoney / rate);
        }

        /// <summary>
        /// Cash for Melvator points: each point currency has its price in the setting MelvatorPointCashAmount.
        /// </summary>
        public static int MelvatorPointToCashValue(string currencyId, int count)
        {
            string[] prices = SettingData.GetSettingValue("MelvatorPointCashAmount", "10,20,40,80").Split(',');
            string[] currencyIds = { "10700000", "10700010", "10700020", "10700030" };
            int index = Array.IndexOf(currencyIds, currencyId);
            int price;
            if (index < 0 || index >= prices.Length || !int.TryParse(prices[index], out price))
            {
                return 0;
            }
            return price * count;
        }

        /// <summary>
        /// Extra exp that a facility's exp upgrade gives, a percent of the exp.
        /// </summary>
        public static int GetBonusExp(int exp, FacilityUpgradeInfo upgradeInfo)
        {
            if (upgradeInfo == null)
            {
                return 0;
            }
            return exp * upgradeInfo.GetUpgradeEffect(FacilityUpgradeType.IncreaseExpReward) / 100;
        }
    }
}
