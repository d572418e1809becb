namespace Melvator.Types
{
    public enum RarityType
    {
        Normal,
        Rare,
        Srare,
    }
}
