// Stand-in for Google Play Games (play-games-plugin-for-unity): BasicApi.Achievement, the state of one
// achievement of the signed-in player (never given out here, as no one signs in).
namespace GooglePlayGames.BasicApi
{
    public class Achievement
    {
        public bool IsIncremental { get; set; }

        public int CurrentSteps { get; set; }
    }
}
