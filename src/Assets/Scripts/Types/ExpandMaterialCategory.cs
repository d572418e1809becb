namespace Melvator.Types
{
    public enum ExpandMaterialCategory
    {
        Basic,
        HappySecond,
        Melvator,
    }
}
