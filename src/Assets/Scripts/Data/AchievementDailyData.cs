/// <summary>
/// 日替わりミッションのデータ
/// </summary>
public class AchievementDailyData : Melvator.Data.AchievementData {
    /// <summary>
    /// These add to the inherited mission fields, and ConstData indexes the daily rows by the
    /// inherited Type.
    /// </summary>
    public int BeginLevel { get; set; }
    public int EndLevel { get; set; }
}
