namespace Melvator.Analytics.Logger
{
    /// <summary>
    /// Analytics events of cash usage.
    /// </summary>
    public static class CashUsage
    {
        public static void Common(string usage, string itemId, int cash)
        {
            Melvator.Analytics.Common.LogEvent("cash_usage", usage, itemId, cash);
        }

        public static void Lack(string label)
        {
            Melvator.Analytics.Common.LogEvent("cash_lack", label, string.Empty, 0);
        }
    }
}
