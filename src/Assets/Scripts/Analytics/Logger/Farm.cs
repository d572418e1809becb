namespace Melvator.Analytics.Logger
{
    /// <summary>
    /// Analytics events of farm.
    /// </summary>
    public static class Farm
    {
        public static void Visit(string userId)
        {
            Melvator.Analytics.Common.LogEvent("farm", "visit", userId, 0);
        }
    }
}
