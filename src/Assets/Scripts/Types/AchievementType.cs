namespace Melvator.Types
{
    public enum AchievementType
    {
        Main,
        Daily,
        DailyAchievement = Daily,
    }
}
