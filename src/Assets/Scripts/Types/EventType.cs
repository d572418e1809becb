namespace Melvator.Types
{
    public enum EventType
    {
        None,
        Harvest,
        Cowork,
        NewYear,
        FriendInvite,
        CashShop,
        CashEvent,
        GameMoneyEvent,
        EventArborDay,
    }
}
