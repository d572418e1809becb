namespace Melvator.Types
{
    public enum TraderType
    {
    }
}
