namespace Melvator.Types
{
    public enum CurrencyType
    {
        GameMoney,
        Cash,
        FairyDrop,
        GachaTicket,
        GiftCoin,
        SlotTicket,
        MelvatorPoint,
        CashShopBonusTicket,
    }
}
