namespace Melvator.Data
{
    public enum Deco_Rank
    {
        Normal,
        Rare,
        SRare,
        ExNormal,
        ExRare,
        ExSRare,
    }
}
