namespace Melvator.Types
{
    public enum ObjectType
    {
        None,
        Item,
        Currency,
        Facility,
        Deco,
        Exp,
        Cash,
        Various,
    }
}
