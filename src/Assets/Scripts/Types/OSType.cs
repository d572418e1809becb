namespace Melvator.Types
{
    public enum OSType
    {
        Android,
        IOS,
    }
}
