// Stand-in for UnityEngine: Social (the platform's achievements); there is no social platform here.
namespace UnityEngine
{
    public static class Social
    {
        public static void ShowAchievementsUI()
        {
        }
    }
}
