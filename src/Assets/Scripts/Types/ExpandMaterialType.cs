namespace Melvator.Types
{
    public enum ExpandMaterialType
    {
        LandExpand,
        ObstacleRemove,
        WarehouseExpand,
        QltonhouseExpand,
    }
}
