/*
 * Manages the NPC quest baskets. Each BasketController is paired by list position with the user's
 * NpcQuest at the same index. A farm render re-initialises every controller and restarts the
 * per-quest wait timers. Each timer polls once a second and calls NpcCome once the quest's
 * StartedAt is reached; NpcLeave starts a new timer for the next visit. Item changes refresh
 * baskets whose quest has no pending reward, and a level event can move the camera to a quest's
 * broken cushion. CheckHelp copies newly completed boxes from another quest list and can raise a
 * controller's indicator.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Melvator.Data;
using Melvator.Model;
using Melvator.Schema;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UnityUtils;
using Melvator.Util;
using Melvator.GameEvent;

namespace Melvator.Farm
{
	/// <summary>
	/// Npc quest manager.
	/// 
	/// NPC Application의 생성, 초기화, 등장,퇴장 등의 로직을 다루는 클래스
	/// </summary>
	public class NpcQuestManager : MonoBehaviour
	{
		public Transform Npcs;
		public List<BasketController> BasketControllers;
		public List<Vector3> OriginPos;

		/// <summary>
		/// Keyed by quest index, holding the running wait coroutine or null. SetWaitTimer or
		/// NpcLeave creates it on first use.
		/// </summary>
		Dictionary<int, Coroutine> waitTimerCoroutine;

		void Start()
		{
			// Hooked up in Start and removed in OnDestroy, because the static events keep these
			// handlers alive until then.
			GameEvent.GameEvent.FarmRender += Render;
			GameEvent.GameEvent.ItemEarn += OnItemChange;
			GameEvent.GameEvent.ItemSpend += OnItemChange;
			GameEvent.GameEvent.Level += TryToFocus;
		}

		void OnDestroy()
		{
			GameEvent.GameEvent.FarmRender -= Render;
			GameEvent.GameEvent.ItemEarn -= OnItemChange;
			GameEvent.GameEvent.ItemSpend -= OnItemChange;
			GameEvent.GameEvent.Level -= TryToFocus;
		}

		private void OnItemChange(object sender, ItemEventArgs e)
		{
			if (e.Count == 0)
			{
				return;
			}

			UserSchema schema = User.Instance.CurrentFarmUser;
			for (int i=0; i < BasketControllers.Count; i++)
			{
				if (BasketControllers[i] == null)
				{
					continue;
				}

				// Reads the current farm user's quests. Three controllers with two quests give
				// controller 2 a null quest, which is skipped, as is any quest with a pending
				// reward.
				NpcQuestModel _quest = schema.NpcQuest != null && i < schema.NpcQuest.Count ? schema.NpcQuest[i] : null;
				if (_quest == null || _quest.HasReward())
				{
					continue;
				}

				BasketControllers[i].InitBaskets(i, _quest);
			}
		}

		void Render(object sender, CommonEventArgs e)
		{
			InitAll();
			SetWaitTimer();
		}


		/// <summary>
		/// Inits all Basket
		/// </summary>
		public void InitAll()
		{
			if (BasketControllers == null)
			{
				return;
			}
			for (int i = 0; i < BasketControllers.Count; i++)
			{
				Refresh(i);
			}
		}

		/// <summary>
		/// Sets the wait timer.
		/// </summary>
		void SetWaitTimer()
		{
			if (User.Instance.IsVisiting)
			{
				return;
			}
			
			List<NpcQuestModel> npcQuests = User.Instance.NpcQuest;
			if (npcQuests == null)
			{
				return;
			}
			if (waitTimerCoroutine == null)
			{
				waitTimerCoroutine = new Dictionary<int, Coroutine>();
			}
			
			long now = Timer.GetTimestamp();
			for (int i = 0; i < npcQuests.Count; i++)
			{
				// Stops any running timer for the index first, so repeated renders never leave two
				// timers on one quest. Only quests whose StartedAt is still in the future get a
				// new timer.
				if (waitTimerCoroutine.ContainsKey(i) && waitTimerCoroutine[i] != null)
				{
					StopCoroutine(waitTimerCoroutine[i]);
				    waitTimerCoroutine[i] = null;
				}

				var quest = npcQuests[i];
				if (now < quest.StartedAt)
				{
				    waitTimerCoroutine[i] = StartCoroutine(WaitTimerCoroutine(i));
				}
			}
		}
		
		IEnumerator WaitTimerCoroutine(int questIdx)
		{
			// StartedAt at now + 3 gives about three one-second waits, then NpcCome and exit. If
			// visiting begins first, the loop ends without calling NpcCome.
			while (User.Instance.IsVisiting == false)
			{
				long now = Timer.GetTimestamp();
				var quest = User.Instance.NpcQuest[questIdx];
				
				long remains = quest.StartedAt - now;
				if (remains <= 0)
				{
					NpcCome(questIdx);
					break;
				}
				
				yield return new WaitForSeconds(1f);
			}
		}

		/// <summary>
		/// Refresh the specified BasketController
		/// </summary>
		public void Refresh(int questIdx)
		{
			if (BasketControllers == null ||
			    questIdx >= BasketControllers.Count ||
			    BasketControllers[questIdx] == null)
			{
				return;
			}

			UserSchema schema = User.Instance.CurrentFarmUser;
			// Init receives null when the schema has no quest at this index.
			NpcQuestModel _quest = schema.NpcQuest != null && questIdx < schema.NpcQuest.Count ? schema.NpcQuest[questIdx] : null;
			BasketControllers[questIdx].Init(questIdx, _quest);
		}

		public bool IsNpcMoving(int questIdx)
		{
			if (BasketControllers == null ||
			    questIdx >= BasketControllers.Count ||
			    BasketControllers[questIdx] == null)
			{
				return false;
			}
			return BasketControllers[questIdx].IsMoving;
		}


		/// <summary>
		/// Come Npcs.
		/// </summary>
		public void NpcCome(int questIdx)
		{
			if (BasketControllers == null ||
			    questIdx >= BasketControllers.Count ||
			    User.Instance.NpcQuest == null ||
			    questIdx >= User.Instance.NpcQuest.Count)
			{
				return;
			}

			// The cushion is updated before Visit, and then the quest list UI is refreshed.
			NpcQuestModel _quest = User.Instance.NpcQuest[questIdx];
			BasketControllers[questIdx].UpdateCushion(questIdx, _quest);
			BasketControllers[questIdx].Visit(questIdx);
			
			FarmUI farmUI = FarmUI.Instance;
			farmUI.questList.UpdateNpcQuest();
		}

		/// <summary>
		/// Leave Npcs.
		/// </summary>
		public void NpcLeave(int questIdx)
		{
			if (BasketControllers == null ||
			    questIdx >= BasketControllers.Count)
			{
				return;
			}

			BasketControllers[questIdx].Leave();
			
			// NPC 다음 쿠션 다시 오는 것 처리
			if (waitTimerCoroutine == null)
			{
				waitTimerCoroutine = new Dictionary<int, Coroutine>();
			}
			if (waitTimerCoroutine.ContainsKey(questIdx) && waitTimerCoroutine[questIdx] != null)
			{
				StopCoroutine(waitTimerCoroutine[questIdx]);
			    waitTimerCoroutine[questIdx] = null;
			}
	
		    // A new timer always starts here. If StartedAt has already passed, its first iteration
		    // calls NpcCome at once.
		    waitTimerCoroutine[questIdx] = StartCoroutine(WaitTimerCoroutine(questIdx));
		}

		/// <summary>
		/// Npcs show basket.
		/// </summary>
		public void NpcShowBasket(int questIdx)
		{
			if (BasketControllers == null ||
			    questIdx >= BasketControllers.Count)
			{
				return;
			}
			
			BasketControllers[questIdx].ShowBasket(questIdx);
		}

		public void UpdateCushion(int questIdx)
		{
			if (BasketControllers == null ||
			    questIdx >= BasketControllers.Count ||
			    User.Instance.NpcQuest == null ||
			    questIdx >= User.Instance.NpcQuest.Count)
			{
				return;
			}

			NpcQuestModel _quest = User.Instance.NpcQuest[questIdx];
			BasketControllers[questIdx].UpdateCushion(questIdx, _quest);
		}

		void TryToFocus(object sender, LevelEventArgs e)
		{
			if (User.Instance.IsVisiting == true)
			{
				return;
			}

			NpcQuestData _data = ConstData.Instance.NpcQuest.Find(x => x.Level == (int)User.Instance.Info.Level);
			if (_data == null)
			{
				return;
			}
			
			// Quest data is matched by the player's level, and its Id minus one is the controller
			// index, so Id 1 maps to controller 0. Focusing happens only when that controller has
			// a BrokenCushion.
			int questIdx = _data.Id - 1;
			if (BasketControllers == null ||
			    questIdx >= BasketControllers.Count ||
			    BasketControllers[questIdx].BrokenCushion == null)
			{
				return;
			}
			
			StartCoroutine(TryToFocusCoroutine(questIdx));
		}

		IEnumerator TryToFocusCoroutine(int questIdx)
		{
			// Waits in half-second steps until no UI is open before focusing.
			while (UIManager.Instance.GetOpenUICount() > 0)
			{
				yield return new WaitForSeconds(0.5f);
			}
			BasketController c = BasketControllers[questIdx];
			
			// 쿠션의 위치를 이동 시도
			c.SetHelpMelvator(questIdx, true);
			MainCamera.Instance.MoveTo(c.BrokenCushion.transform.position, 1.6f);
		}
		
		public void CheckHelp (List<NpcQuestModel> npcQuests)
		{
			var current = User.Instance.NpcQuest;
			if (current == null || npcQuests == null)
			{
				return;
			}
			
			long now = Timer.GetTimestamp();
			// Both lists are paired by index. A pair is used only when both quests exist, have
			// boxes, have no pending reward, share the same Id, and the current one has started.
			for (int i=0; i<npcQuests.Count; ++i)
			{
				if (i >= current.Count)
				{
					continue;
				}
				
				var q1 = current[i];
				var q2 = npcQuests[i];
				if (q1 == null || q1.Box == null || q1.HasReward() ||
					q2 == null || q2.Box == null || q2.HasReward())
				{
					continue;
				}
				
				bool isVisible = now >= q1.StartedAt;
				if (!isVisible || q1.Id != q2.Id)
				{
					continue;
				}

				bool isHelpAvaliable = false;
				
				for (int j=0; j<q2.Box.Count; ++j)
				{
					if (j >= q1.Box.Count)
					{
						continue;
					}
					
					var box1 = q1.Box[j];
					var box2 = q2.Box[j];
					if (box1 == null || box2 == null)
					{
						continue;
					}

					// Only a box that is incomplete locally but completed in the incoming list is
					// copied and its basket re-initialised. For example, false and true is copied,
					// while true and true is left alone.
					if (!box1.Completed && box2.Completed)
					{
						box1.Completed = box2.Completed;
						// The |= keeps the flag set once any qualifying box is a helped slot whose
						// help is not yet received.
						isHelpAvaliable |= box2.IsHelpReceived == false && q2.IsHelpedSlot(i, j);
						
						var basket = BasketControllers[i].Baskets[j];
						basket.Init(isVisible, box1, q2.GetHelpedSlot(i, j));
					}
				}
						
				if (isHelpAvaliable)
				{
					// This only turns the indicator on; nothing here turns it off.
					BasketControllers[i].SetIndicator(true);
				}
			}
		}
	}
}
