namespace Melvator
{
    public enum SkillType
    {
        ItemNeed,
        ItemLand,
        ItemLS,
        ItemOLS,
        ItemObstacle,
        ItemStorage,
        Adv,
    }
}
