namespace Melvator.Types
{
    public enum ItemType
    {
        Vegetable,
        Fruit,
        Food,
        Product,
        LivestockFeed,
        LivestockProduct,
        Logging,
        Jewel,
        GameMoney,
        Melvator,
        LandExpansionMaterial,
        StorageExpansionMaterial,
    }
}
