namespace Melvator.Types
{
    /// <summary>
    /// The order of the shop lists (farm shop, deco shop): as the data has it, or by price.
    /// </summary>
    public enum SortType
    {
        Default,
        PriceIncr,
        PriceDecr,
    }
}
