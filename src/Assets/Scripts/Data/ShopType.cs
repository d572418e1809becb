namespace Melvator.Data
{
    public enum ShopType
    {
        Facility,
        FacilitySpecial,
        Livestock,
        FruitTree,
        Deco,
        UseDeco,
        RoadFence,
        Melvator,
        NonSale,
    }
}
