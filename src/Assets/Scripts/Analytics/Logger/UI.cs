namespace Melvator.Analytics.Logger
{
    /// <summary>
    /// Analytics events of screens.
    /// </summary>
    public static class UI
    {
        public static void Open(string name)
        {
            Melvator.Analytics.Common.LogEvent("ui", "open", name, 0);
        }
    }
}
