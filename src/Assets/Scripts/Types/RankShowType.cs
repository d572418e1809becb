namespace Melvator.Types
{
    public enum RankShowType
    {
        None,
        Count,
        Percent,
        NoShow,
    }
}
