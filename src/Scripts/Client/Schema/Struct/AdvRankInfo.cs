/*
 * One ranking entry made of a score, a rank and the ranked user's info.
 */
namespace Melvator.Struct
{
    public class AdvRankInfo
    {
        public AdvRankInfo()
        {
        }

        public AdvRankInfo(int score, int rank, UserPartInfo info)
        {
            Score = score;
            Rank = rank;
            // A null info is replaced by an empty UserPartInfo with level 0, so UserInfo is never
            // null after this constructor; the parameterless constructor leaves it null.
            if (info == null)
            {
                UserInfo = new UserPartInfo()
                {
                    UserId = string.Empty,
                    Level = 0,
                    Name = string.Empty,
                    Comment = string.Empty,
                    ProfileUrl = string.Empty
                };
            }
            else
            {
                UserInfo = info;
            }
        }

        public UserPartInfo UserInfo { get; set; }
        public int Score { get; set; }
        public int Rank { get; set; }
    }
}
