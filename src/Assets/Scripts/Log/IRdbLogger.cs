namespace Melvator.Log
{
    /// <summary>
    /// The server's relational-database log of a session; the client's is NullRdbLogContext.
    /// </summary>
    public interface IRdbLogger
    {
        void LogLandmarkExpUp(string objectId, string dataId, int totalExp, int totalGold, int prevLevel, int resultLevel, int prevExp, int resultExp, string decoList);
    }
}
