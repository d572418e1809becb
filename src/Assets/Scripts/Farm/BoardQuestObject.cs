/*
 * Shows board quest markers and their completion checks. On the player's own farm SetInfo starts a
 * loop that re-checks every slot once a second against the current farm user's BoardQuest data,
 * with slot i looked up under the key "i". A deleted quest stays hidden until RegenTime seconds
 * have passed since DeletedAt; then DeletedAt is reset and a visibility event is raised. When
 * visiting, the number of unlocked slots comes from level thresholds, and each slot and its check
 * are shown at random.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.Model;
using Melvator.Util;
using Melvator.Repository;

namespace Melvator.Farm
{
	public class BoardQuestObject : MonoBehaviour
	{
		// BoardQuest.ID 에 따라서 보이고 안보임, 
		// index와 id가 일치 하지 않을 수 있지만 순서대로 일치 시킬 수 있도록함 
		public GameObject[] Quests;
		/// <summary>
		/// Checks[i] pairs with Quests[i]; SetInfo refuses to run unless the arrays have equal
		/// length.
		/// </summary>
		public GameObject[] Checks;


		public void SetInfo()
		{
			if (false == User.Instance.Login || Quests.Length != Checks.Length)
			{
				return;
			}

			if (User.Instance.IsVisiting)
			{
				ShowRandomList();
			}
			else
			{
				// The loop never ends by itself and runs until Unity stops it when the object is
				// disabled or destroyed.
				StartCoroutine( SetList());
			}


		}

		private IEnumerator SetList()
		{
			while( true )
			{
				UpdateList();
				yield return new WaitForSeconds(1.0f);
			}
		}

		void OnDestroy()
		{
			if (User.Instance.IsVisiting)
			{
				return;
			}
		}

		void UpdateList()
		{
			if (null == User.Instance.BoardQuest)
			{
				return;
			}

			for (int i = 0; i < Quests.Length; ++i)
			{
				BoardQuestCheck(i);
			}
		}

		public bool BoardQuestCheck(int index)
		{
			var boardQ = User.Instance.CurrentFarmUser.BoardQuest;
			// The board data is keyed by the index as a string, e.g. index 2 reads "2".
			var slot = index.ToString();
			if( !boardQ.ContainsKey(slot) )
			{
				Quests[index].SetActive(false);
				return false ; 
			}
			var boardQuest = boardQ[slot];
			if (null == boardQuest || null == boardQuest.Orders)
			{
				Quests[index].SetActive(false);
				return false;
			}

			var now = Timer.GetTimestamp();
			if (boardQuest.DeletedAt > 0)
			{
				// E.g. DeletedAt 100, RegenTime 60: at now 130 remains is 30 and the slot is
				// hidden; at 160 it reaches 0, so the slot shows, DeletedAt is cleared and the
				// event fires once.
				var passed = (int)(now - boardQuest.DeletedAt);
				var remains = boardQuest.RegenTime - passed;

				Quests[index].SetActive(remains <= 0);
				if (remains <= 0)
				{
					boardQuest.DeletedAt = 0;
					GameEvent.GameEvent.OnBoardQuestVisible(this, new GameEvent.BoardQuestVisibleArgs(index));
				}
			}
			// This also covers a quest that regenerated just above, so its check is set in the
			// same pass.
			if (boardQuest.DeletedAt <= 0)
			{
				Quests[index].SetActive(true);
				Checks[index].SetActive(boardQuest.IsCompleted(User.Instance.CurrentFarmUser));
			}
			
			// True when the slot is both visible and checked.
			return Quests[index].activeSelf && Checks[index].activeSelf;
		}

		private void ShowRandomList()
		{
			string MaxUnlockList = Data.SettingData.GetSettingValue("BoardQuestMaxUnlockList");
			// Thresholds are comma-separated levels with spaces removed; counting stops at the
			// first one the visited user does not reach, e.g. "5,10,20" at level 12 unlocks 3
			// slots.
			string[] arMaxUnlockList = MaxUnlockList.Replace(" ", string.Empty).Split(',');

			int unlockQuestCount = 1; // 1단계는 기본적으로 표시됨
			foreach (string value in arMaxUnlockList)
			{
				int minLv = int.Parse(value);
				if ((int)User.Instance.VisitingUser.Info.Level >= minLv)
				{
					unlockQuestCount++;
				}
				else
				{
					break;
				}
			}

			for( int i = 0 ; i < Quests.Length ; ++i )
			{
				// Each unlocked slot shows with a one-in-two chance, and a shown slot is checked
				// with another one-in-two chance; checks of hidden slots are left as they were.
				Quests[i].SetActive(i < unlockQuestCount && Random.Range(0,2) != 0 );
				if( true == Quests[i].activeSelf )
				{
					Checks[i].SetActive(  Random.Range(0,2) == 0  );
				}
			}
		}
	}

}
