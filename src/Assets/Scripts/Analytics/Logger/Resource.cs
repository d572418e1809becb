namespace Melvator.Analytics.Logger
{
    /// <summary>
    /// Analytics events of resource.
    /// </summary>
    public static class Resource
    {
        public static void EarnCash(int count)
        {
            Melvator.Analytics.Common.LogEvent("resource", "earn_cash", string.Empty, count);
        }

        public static void EarnGameMoney(int count)
        {
            Melvator.Analytics.Common.LogEvent("resource", "earn_game_money", string.Empty, count);
        }

        public static void SpendCash(int count)
        {
            Melvator.Analytics.Common.LogEvent("resource", "spend_cash", string.Empty, count);
        }

        public static void SpendGameMoney(int count)
        {
            Melvator.Analytics.Common.LogEvent("resource", "spend_game_money", string.Empty, count);
        }
    }
}
