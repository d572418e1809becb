/*
 * Two flags, reward given and rank updated, both false on creation.
 */
namespace Melvator.Struct
{
    public class EventResultFlag
    {
        public EventResultFlag()
        {
            IsRewardGiven = IsRankUpdated = false;
        }

        public bool IsRewardGiven { get; set; }

        public bool IsRankUpdated { get; set; }
    }
}
