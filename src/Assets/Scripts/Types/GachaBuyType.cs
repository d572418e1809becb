namespace Melvator.Types
{
    public enum GachaBuyType
    {
        Free,
        Ticket,
        Cash,
        CashMany,
    }
}
