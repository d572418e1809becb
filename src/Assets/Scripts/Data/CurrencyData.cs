/*
 * Currency row mapping an id to its CurrencyType.
 */
namespace Melvator.Data {
    /// <summary>
    /// 通貨データ
    /// </summary>
    public class CurrencyData {
        public string Id { get; set; }
        public Types.CurrencyType Type { get; set; }
    }
}
