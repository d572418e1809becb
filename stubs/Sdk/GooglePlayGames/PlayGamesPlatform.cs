// Stand-in for Google Play Games (play-games-plugin-for-unity): PlayGamesPlatform, the achievement calls
// the game makes. Sign-in is never granted here: no achievement is known (GetAchievement answers null)
// and an increment fails (its callback gets false, at once).
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        private PlayGamesPlatform()
        {
        }

        public static PlayGamesPlatform Instance
        {
            get { return instance; }
        }

        public Achievement GetAchievement(string achId)
        {
            return null;
        }

        public void IncrementAchievement(string achId, int steps, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}
