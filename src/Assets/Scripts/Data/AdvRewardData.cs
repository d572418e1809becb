/*
 * Weighted reward candidate row for request quests, limited by MaxLevel and pointing at DataId.
 */
namespace Melvator.Data {
    /// <summary>
    /// 依頼クエストの報酬データ
    /// </summary>
    public class AdvRewardData {
        public string Id { get; set; }
        public int MaxLevel { get; set; }
        public string DataId { get; set; }
        public int Weight { get; set; }
    }
}
