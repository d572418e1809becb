namespace Melvator.Types
{
    public enum ObjectType
    {
        None,
        Item,
        Currency,
        Facility,
        Exp = 5,
        Cash,
        Various,
        Deco = Facility, // a decoration is a facility: rewards and gifts name it either way
    }
}
