/*
 * An event quest with missions, rewards and per-mission progress. It is complete only when every
 * mission's progress reaches that mission's required count.
 */
using System.Collections.Generic;
using Melvator.Data;

namespace Melvator.Struct
{
    public class EventQuestInfo
	{
		public EventQuestInfo(int id, int eventId)
		{
			Id = id;
			EventId = eventId;
			RewardReceived = false;

			Missions = new List<QuestMissionData>(3);
			Rewards = new List<RewardData>(4);
			Progress = new List<int>(3);
		}

		public int Id { get; set; }
		public string Npc { get; set; }
		public int EventId { get; set; }
		public long StartAt { get; set; }
		public long EndAt { get; set; }
		public List<QuestMissionData> Missions { get; set; }
		public List<RewardData> Rewards { get; set; }
		public List<int> Progress { get; set; }
		public bool RewardReceived { get; set; }
		
		public bool IsComplete()
		{
			// Fewer progress entries than missions counts as incomplete, which also keeps
			// Progress[i] in range below. Example: required counts 5 and 3 with progress 5 and 2
			// give false.
			if (Missions.Count > Progress.Count)
			{
				return false;
			}

			for (int i = 0; i < Missions.Count; ++i)
			{
				int requiredCount = Missions[i].Count;
				int progressCount = Progress[i];

				if (requiredCount > progressCount)
				{
					return false;
				}
			}
			return true;
		}
	}
}
