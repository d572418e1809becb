/*
 * A quest and its missions: QuestData links to the next quest by NextId, holds an UnlockLevel, and
 * carries money, exp and item rewards; each QuestMissionData names a MissionType, a parameter id
 * and a count.
 */
using System;
using System.Collections.Generic;
using Melvator.Types;

namespace Melvator.Data
{
    public class QuestData
    {
        public QuestData()
        {
        }

        public string Id { get; set; }

        public string NextId { get; set; }

        /// <summary>
        /// Type is a plain string here, unlike the MissionType enum used on missions.
        /// </summary>
        public string Type { get; set; }

        public int UnlockLevel { get; set; }

        public List<QuestMissionData> Missions { get; set; }

        public int RewardGameMoney { get; set; }

        public int RewardExp { get; set; }

        public string RewardItemId { get; set; }

        public int RewardItemCount { get; set; }

        public string Portrait { get; set; }
    }

    public class QuestMissionData
    {
        public QuestMissionData()
        {
        }

        public MissionType Type { get; set; }

        public string ParamId { get; set; }

        public int Count { get; set; }
    }
}
