/*
 * A shop product granting GameMoney plus BonusGameMoney, keyed by a product id and a region.
 */
using Melvator.Types;

public class GameMoneyShopData
{
    public GameMoneyShopData()
    {
    }

    public string Id { get; set; }
    public string ProductId { get; set; }
    public RegionType Region { get; set; }
    public int GameMoney { get; set; }
    public int BonusGameMoney { get; set; }
}
