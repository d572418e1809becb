namespace Melvator.Types
{
    public enum SeveralRankType
    {
        BoardQuest,
        Help,
        GetHappySeconds,
        UserShopSell,
        AdvScore,
    }
}
