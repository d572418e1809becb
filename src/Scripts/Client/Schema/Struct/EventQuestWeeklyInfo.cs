/*
 * A weekly event quest with per-mission Progress and a stored IsCompleted flag list. OnProgress
 * pads Progress with zeros and caps each count at the mission's requirement. TrySetComplete copies
 * the live IsComplete result into IsCompleted, while GetCurrentStep reads only those stored flags.
 */
using System.Collections.Generic;
using Melvator.Data;

namespace Melvator.Struct
{
	public class EventQuestWeeklyInfo
	{
		public EventQuestWeeklyInfo(int id, int eventId)
		{
			Id = id;
			EventId = eventId;

			Missions = new List<QuestMissionData>();
			IsCompleted = new List<bool>();
			Rewards = new List<RewardData>();
			Story = new List<StoryData>();
			Progress = new List<int>();
			RewardReceived = false;
		}

        public int Id { get; set; }
		public string Npc { get; set; }
		public int EventId { get; set; }
		public long StartAt { get; set; }
		public long EndAt { get; set; }
		public List<QuestMissionData> Missions { get; set; }
		public List<bool> IsCompleted { get; set; }
		public List<RewardData> Rewards { get; set; }
		public List<StoryData> Story { get; set; }
		public List<int> Progress { get; set; }
		public bool RewardReceived { get; set; }

		/// <summary>
		/// Returns the index of the first false flag. Example: [true, false, false] gives 1, and
		/// all true gives the list length.
		/// </summary>
		public int GetCurrentStep()
		{
			if (IsCompleted == null)
			{
				return 0;
			}

			for (int i = 0; i < IsCompleted.Count; ++i)
			{
				if (IsCompleted[i] == false)
				{
					return i;
				}
			}
			return IsCompleted.Count;
		}

		public void OnProgress(int missionIdx, int count)
		{
			QuestMissionData missionData = Missions[missionIdx];
			
			if (Progress == null)
			{
				Progress = new List<int>();
			}

			// Pads with zeros so the index exists. Example: an empty Progress and missionIdx 2
			// become [0, 0, 0] before the add.
			while (Progress.Count <= missionIdx)
			{
				Progress.Add(0);
			}

			Progress[missionIdx] += count;
			if (Progress[missionIdx] > missionData.Count)
			{
				Progress[missionIdx] = missionData.Count;
			}
		}

		public int GetProgress(int missionIdx)
		{
			// A missing entry reads as 0.
			if (Progress == null
				|| Progress.Count <= missionIdx)
			{
				return 0;
			}
			return Progress[missionIdx];
		}

		public bool IsComplete(int missionIdx)
		{
			if (Missions == null
				|| Missions.Count <= missionIdx
				|| missionIdx < 0
				|| Progress == null
				|| Progress.Count <= missionIdx)
			{
				return false;
			}


			int progressCount = Progress[missionIdx];
			int requiredCount = Missions[missionIdx].Count;

			return progressCount >= requiredCount;
		}

		public void TrySetComplete(int missionIdx)
		{
			// Only updates an existing flag and never extends IsCompleted, so the list must
			// already be sized to the missions.
			if (IsCompleted == null
				|| IsCompleted.Count <= missionIdx
				|| missionIdx < 0)
			{
				return;
			}

			IsCompleted[missionIdx] = IsComplete(missionIdx);
		}

		/// <summary>
		/// Uses live progress, not the stored IsCompleted flags.
		/// </summary>
		public bool IsCompleteAll()
		{
			for (int i = 0; i < Missions.Count; ++i)
			{
				if (IsComplete(i) == false)
				{
					return false;
				}
			}
			return true;
		}

		public Dictionary<string, StoryData> GetStoryDict()
		{
			Dictionary<string, StoryData> storyDict = new Dictionary<string, StoryData>();

			for (int i = 0; i < Story.Count; ++i)
			{
				StoryData storyData = Story[i];
				// Dictionary.Add throws on a repeated key, so story ids must be unique.
				storyDict.Add(storyData.Id, storyData);
			}

			return storyDict;
		}
	}
}
