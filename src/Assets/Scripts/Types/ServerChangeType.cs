namespace Melvator.Types
{
    /// <summary>
    /// How the login server was chosen; LoginSettingUI stores 3 when a server is picked by hand.
    /// </summary>
    public enum ServerChangeType
    {
        ProductionToOffline = 3,
    }
}
