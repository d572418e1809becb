namespace Melvator.Analytics.Logger
{
    /// <summary>
    /// Analytics events of retention.
    /// </summary>
    public static class Retention
    {
        public static void Level()
        {
            Melvator.Analytics.Common.LogEvent("retention", "level", string.Empty, Melvator.Farm.User.Instance.Info.Level);
        }
    }
}
