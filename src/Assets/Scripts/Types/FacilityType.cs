namespace Melvator.Types
{
    public enum FacilityType
    {
        Field,
        Factory,
        Livestock,
        Cage,
        FruitTree,
        FruitBush,
        Deco,
        Obstacle,
        ObstacleArea,
        BasicObj,
        Storage,
        House,
        Melvator,
        Treasure,
    }
}
