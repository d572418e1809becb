namespace Melvator.Analytics.Logger
{
    /// <summary>
    /// Analytics events of action.
    /// </summary>
    public static class Action
    {
        public static void Common(string action, string label)
        {
            Melvator.Analytics.Common.LogEvent("action", action, label, 0);
        }
    }
}
