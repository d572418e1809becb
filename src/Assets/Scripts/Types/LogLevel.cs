namespace Melvator.Types
{
    public enum LogLevel
    {
    }
}
