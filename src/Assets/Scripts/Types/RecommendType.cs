namespace Melvator.Types
{
    public enum RecommendType
    {
        None,
    }
}
