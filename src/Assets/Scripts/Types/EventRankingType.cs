namespace Melvator.Types
{
    public enum EventRankingType
    {
        Group,
        World,
    }
}
