/*
 * A monthly event quest whose missions act as ordered steps. Progress holds one count per mission.
 * RewardReceived is only appended to as missions reach their counts, so it can be shorter than
 * Missions, and each reader checks its length before indexing.
 */
using System.Collections.Generic;
using Melvator.Data;

namespace Melvator.Struct
{
	public class EventQuestMonthlyInfo
	{
		public EventQuestMonthlyInfo(int id, int eventId)
		{
			Id = id;
			EventId = eventId;

			Missions = new List<QuestMissionData>(3);
            Rewards = new List<List<RewardData>>(3);
            Progress = new List<int>(3);

            RewardReceived = new List<bool>(3);
        }

		public int Id { get; set; }
		public string Npc { get; set; }
		public int EventId { get; set; }
		public long StartAt { get; set; }
		public long EndAt { get; set; }
		public List<QuestMissionData> Missions { get; set; }
		public List<List<RewardData>> Rewards { get; set; }
		public List<int> Progress { get; set; }
		public List<bool> RewardReceived { get; set; }

		/// <summary>
		/// Returns the first mission whose reward is not marked received. Example: RewardReceived
		/// [true, false] over 3 missions gives 1, and all true gives Missions.Count.
		/// </summary>
		public int GetCurrentStep()
		{
			int currentStep;
			for (currentStep = 0; currentStep < Missions.Count; ++currentStep)
			{
				if (RewardReceived.Count > currentStep
					&& RewardReceived[currentStep])
				{
					continue;
				}

				break;
			}
			return currentStep;
		}

		/// <summary>
		/// Progress must already hold an entry at missionIdx. The total is capped at the mission's
		/// required count, and a false entry is appended to RewardReceived whenever the capped
		/// total equals that count after the call.
		/// </summary>
		public void OnProgress(int missionIdx, int count)
		{
			QuestMissionData missionData = Missions[missionIdx];
			Progress[missionIdx] += count;

			if (Progress[missionIdx] > missionData.Count)
			{
				Progress[missionIdx] = missionData.Count;
			}

			if (Progress[missionIdx] == missionData.Count)
			{
				RewardReceived.Add(false);
			}
		}

		public bool IsComplete(int missionIdx)
		{
			if (Missions.Count <= missionIdx
				|| missionIdx < 0)
			{
				return false;
			}

			// A received reward counts as complete without looking at progress.
			if (RewardReceived.Count > missionIdx
				&& RewardReceived[missionIdx])
			{
				return true;
			}

			int requiredCount = Missions[missionIdx].Count;
			int progressCount = Progress[missionIdx];

			if (requiredCount > progressCount)
			{
				return false;
			}
			return true;
		}

		public bool IsRewardReceived(int missionIdx)
		{
            if (RewardReceived.Count <= missionIdx
                || missionIdx < 0)
            {
                return false;
            }

			return RewardReceived[missionIdx];
		}

		public bool IsRewardReceivedAll()
        {
            for (int i = 0; i < Missions.Count; i++)
            {
                // A missing entry counts as not received.
                if (RewardReceived.Count <= i)
					return false;

                if (!RewardReceived[i])
                    return false;
            }

            return true;
        }
	}
}
