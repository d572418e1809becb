namespace Melvator.Data
{
    /// <summary>
    /// Named ranks of a facility's Deco_Rank: Ex1 is the first of the Ex ranks (the ranks above it can't be sent as gifts).
    /// </summary>
    public static class FacilityRank
    {
        public const Deco_Rank Ex1 = Deco_Rank.ExNormal;
    }
}
