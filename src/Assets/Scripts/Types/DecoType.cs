namespace Melvator.Types
{
    public enum DecoType
    {
        None,
        Floor,
        Road,
        Fence,
        Tree,
        Flower,
        Topiary,
        Lamp,
        Chair,
        Table,
        Bed,
        Waterpool,
        Landmark,
        Etc,
    }
}
