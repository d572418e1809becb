/*
 * Quest progress: an id, one counter per mission, a reward-received flag and a list of visited
 * users. The parameterless constructor leaves both lists null until Init runs.
 */
using System.Collections.Generic;

namespace Melvator.Model
{
    public class QuestModel
    {
        public QuestModel()
        {
        }

        public QuestModel(string id, int missionLength)
        {
            Init(id, missionLength);
        }

        public string Id { get; set; }
        public List<int> MissionsCount { get; set; }
        public bool RewardReceived { get; set; }

        public List<string> VisitedUser { get; set; }
        
        /// <summary>
        /// Resets state in place, reusing existing lists when present. missionLength 3 gives
        /// MissionsCount [0, 0, 0], and 0 or a negative value gives an empty list. VisitedUser is
        /// always left empty and RewardReceived false.
        /// </summary>
        public void Init(string id, int missionLength)
        {
            Id = id;

            if (MissionsCount == null)
            {
                MissionsCount = new List<int>();
            }
            else
            {
                MissionsCount.Clear();
            }

            for (int i = 0; i < missionLength; ++i)
            {
                MissionsCount.Add(0);
            }

            RewardReceived = false;

            if (VisitedUser == null)
            {
                VisitedUser = new List<string>();
            }
            else
            {
                VisitedUser.Clear();
            }
        }
    }
}
