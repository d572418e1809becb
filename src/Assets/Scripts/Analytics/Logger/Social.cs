namespace Melvator.Analytics.Logger
{
    /// <summary>
    /// Analytics events of social.
    /// </summary>
    public static class Social
    {
        public static void GiftSend(string userId, string dataId)
        {
            Melvator.Analytics.Common.LogEvent("social", "gift_send", string.Format("{0} {1}", userId, dataId), 0);
        }
    }
}
