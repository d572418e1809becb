/*
 * One cash shop row: product id, region, cash and the bonus cash and tickets.
 */
using Melvator.Types;

public class CashShopData {

    public string Id { get; set; }
    public string ProductId { get; set; }
    public RegionType Region { get; set; }
    public int Cash { get; set; }
    public int BonusCash { get; set; }
    public int BonusTicket { get; set; }

}
