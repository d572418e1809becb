/*
 * Drives one NPC quest slot through five mutually exclusive panels chosen by Init: open quest,
 * waiting, repairing, unlocked and locked. The waiting and repairing panels run one-second
 * countdown coroutines on the owning UI. When the start time passes, or earlier after a paid
 * instant call, they hand off to that UI's box-reveal animation. Completing, instant calling and
 * repairing each send a game action through ActionHelper and then refresh the UI. Each of these
 * actions is refused while the player is visiting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.UI.Large;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Util;
using Melvator.UnityUtils;
using Melvator.Action;
using Melvator.Response;
using Melvator.UI.Screen;
using Melvator.UI.small;

namespace Melvator.UI.Slot
{
	public class NpcQuestSlot : MonoBehaviour
	{
		// Quest
		public GameObject Npc;
		public GameObject Open;
		public List<NpcQuestBoxSlot> Box;
		public List<NpcQuestRewardSlot> Reward;
		public GameObject BtnComplete;
		
		// Wait
		public GameObject Wait;
		public TweenWidth WaitTweenWidth;
		public TweenPosition WaitTweenPos1;
		public TweenPosition WaitTweenPos2;
		public GameObject WaitContent;
		public UILabel LabelRemainTime;
		public UILabel LabelCash;
		public GameObject LabelInstantWait;
		
		// Locked
		public GameObject Locked;
		public UILabel LabelLocked;
		
		// Unloced
		public GameObject Unlocked;
		public UILabel LabelDesc;
		public GameObject BtnRepair;
		public UISprite IconRepair;
		public UILabel LabelRepairPrice;
		
		// Repairing
		public GameObject Repairing;
		public UIProgressBar Progress;
		public UILabel LabelProgress;
		public UILabel LabelInstantRepairPrice;
		public GameObject LabelInstantRepair;
		
		private NpcQuestUI ui;
		private NpcQuestUIHelper uiHelper;
		private int questIdx;
		/// <summary>
		/// Constant data for this slot's 1-based quest number, filled by Init's TryGetValue when no
		/// quest exists; OnRepair later reads it to price the repair.
		/// </summary>
		private NpcQuestData data;
		
		/// <summary>
		/// Kept so that a paid instant call can stop the running countdown before triggering the
		/// reveal itself; each handle is cleared when its loop ends.
		/// </summary>
		private Coroutine showRepairingCoroutine;
		private Coroutine showWaitCoroutine;
		
		/// <summary>
		/// Set after the first tap shows the purchase warning, so the next tap goes through; reset
		/// when the instant call request returns, whether it succeeds or fails.
		/// </summary>
		private bool isCashUsageAlerted;
		
		/// <summary>
		/// Blocks a second action while one is pending; each action coroutine clears it after
		/// ActionHelper finishes.
		/// </summary>
		private bool isDoingAction;
		
		public bool isAnimatingCompleteAnim;
		public bool isAnimatingHideRewardAndShowBoxAnim;
		
		public bool isAnimatingEndWaitAndShowBoxAnim;
		public bool isAnimatingEndRepairAndShowBoxAnim;
		
		#region Init
		
		/// <summary>
		/// With a quest, the quest content shows once its start time has passed; before that, a
		/// quest with Id 1 or less shows repairing and a higher Id shows waiting. With no quest,
		/// the slot is unlocked only when the player reaches the required level of the entry at
		/// questIdx + 1. A missing entry falls through to the locked panel with data null.
		/// </summary>
		public void Init(NpcQuestUI ui, NpcQuestUIHelper uiHelper, int questIdx, int ownQuestCount)
		{
			this.ui = ui;
			this.uiHelper = uiHelper;
			this.questIdx = questIdx;
			
			var quest = uiHelper.GetQuest(this.questIdx);
			if(quest != null)
			{
				var timestamp = Melvator.Util.Timer.GetTimestamp();
				if(timestamp >= quest.StartedAt)
				{
					ShowQuest();
				}
				else if(quest.Id <= 1)
				{
					ShowRepairing();
				}
				else
				{
					ShowWait();
				}
			}
			else if(ConstData.Instance.NpcQuest.TryGetValue(this.questIdx + 1, out data) == true
			     && (int)User.Instance.Info.Level >= data.Level)
			{
				ShowUnlocked(data, ownQuestCount);
			}
			else
			{
				ShowLocked(data);
			}
		}
		
		/// <summary>
		/// Shows the quest only when it exists, has started and has no pending reward; otherwise it
		/// returns without changing any panel.
		/// </summary>
		public void InitFriend(NpcQuestUI ui, NpcQuestUIHelper uiHelper, int questIdx)
		{
			this.ui = ui;
			this.uiHelper = uiHelper;
			this.questIdx = questIdx;
			
			var timestamp = Melvator.Util.Timer.GetTimestamp();
			var quest = uiHelper.GetQuest(this.questIdx);
			if(quest == null || timestamp < quest.StartedAt || quest.HasReward() == true)
			{
				return;
			}
			
			ShowQuest();
		}
		
		/// <summary>
		/// Hides every reward and box widget first. It then activates as many widgets as the
		/// pending reward list has entries, or as the box list has when no reward is pending.
		/// Entries beyond the widget count are not shown. The complete button is evaluated only in
		/// the box branch.
		/// </summary>
		private void ShowQuest()
		{
			Open.SetActive(true);
			Wait.SetActive(false);
			Locked.SetActive(false);
			Unlocked.SetActive(false);
			Repairing.SetActive(false);
			
			for(int i = 0; i < this.Reward.Count; ++i)
				this.Reward[i].gameObject.SetActive(false);
			
			for(int i = 0; i < this.Box.Count; ++i)
				this.Box[i].gameObject.SetActive(false);
			
			this.BtnComplete.SetActive(false);
			
			var quest = uiHelper.GetQuest(this.questIdx);
			if(quest.HasReward() == true)
			{
				for(int i = 0; i < this.Reward.Count; ++i)
				{
					var isActive = i < quest.Reward.Count;
					this.Reward[i].gameObject.SetActive(isActive);
					if(isActive == true)
						this.Reward[i].Show(this.ui, this.questIdx, i, quest.Reward[i]);
				}
				
			}
			else
			{
				for(int i = 0; i < this.Box.Count; ++i)
				{
					var isActive = i < quest.Box.Count;
					this.Box[i].gameObject.SetActive(isActive);
					
					if(isActive == true)
					{
						var help = quest.GetHelpedSlot(this.questIdx, i);
						Box[i].Show(this.ui, this.questIdx, i, quest.Box[i], help);
					}
				}
				this.SetCompleteState(quest.IsCompletedAll());
			}
		}
		
		public void SetCompleteState(bool isCompletedAll)
		{
			// The complete button appears only when all boxes are done and the player is not
			// visiting.
			this.BtnComplete.SetActive(isCompletedAll == true && User.Instance.IsVisiting == false);
		}
		
		public void OnComplete()
		{
			if(this.isDoingAction == true || User.Instance.IsVisiting == true)
				return;
			
			this.isDoingAction = true;
			this.BtnComplete.SetActive(false);
			
			this.ui.StartCoroutine(this.OnCompleteCoroutine());
		}
		
		private IEnumerator OnCompleteCoroutine()
		{
			var quest = this.uiHelper.GetQuest(this.questIdx);
			// Read before the request, so CompleteAnim gets the box count from before
			// UpdateNpcQuest refreshes the data.
			var questBoxCount = quest.Box.Count;
			
			var action = new GameAction.NpcQuest.NpcQuestCompleteAction(
				User.Instance.Context, this.questIdx) {
					GameObject = gameObject,
				};
			var helper = new ActionHelper<ResponseBase>(action, false, false);
			yield return helper.StartCoroutine((res) =>
			    {
					this.ui.UpdateNpcQuest();
					
					// effect..
					this.ui.CompleteAnim(this.questIdx, this.Npc, questBoxCount, this.Box);
					
					FarmUI.Instance.questList.UpdateNpcQuest();
					return true;
				});
			
			this.isDoingAction = false;
		}
		
		#endregion
		
		#region Repairing
		
		private void ShowRepairing()
		{
			Open.SetActive(false);
			Wait.SetActive(false);
			Locked.SetActive(false);
			Unlocked.SetActive(false);
			Repairing.SetActive(true);
			
			this.showRepairingCoroutine = this.ui.StartCoroutine(this.ShowRepairingCoroutine());
		}
		
		/// <summary>
		/// Ticks once a second until StartedAt arrives. Progress is elapsed time over total repair
		/// time; e.g. a data.Time of 3600 with 900 seconds left gives 0.75. Each tick also prices
		/// an instant finish from the remaining seconds. The price label shows while that price is
		/// above zero, and the instant label shows otherwise.
		/// </summary>
		private IEnumerator ShowRepairingCoroutine()
		{
			NpcQuestData data;
			if(ConstData.Instance.NpcQuest.TryGetValue(this.questIdx + 1, out data) == false)
				yield break;
			
			var factor = SettingData.GetSettingValueAsFloat("NpcQuestInstCallFactor", 1.0f);
			var quest = uiHelper.GetQuest(this.questIdx);
			while(true)
			{
				var now = Melvator.Util.Timer.GetTimestamp();
				var remains = quest.StartedAt - now;
				
				if(remains <= 0L)
				{
					this.EndRepairAndShowBox();
					break;
				}
				
				this.LabelProgress.text = Melvator.Util.Timer.ToString(remains);
				this.Progress.value = (float)((float)(data.Time - remains) / (float)data.Time);
				
				var cash = Calculator.TimeToCashValue((int)remains, true, factor);
				this.LabelInstantRepairPrice.text = cash.ToString();
				this.LabelInstantRepairPrice.gameObject.SetActive(cash > 0);
				this.LabelInstantRepair.SetActive(cash <= 0);
				
				yield return new WaitForSeconds(1);
			}
			
			FarmUI.Instance.questList.UpdateNpcQuest();
			
			this.showRepairingCoroutine = null;
		}
		
		private void EndRepairAndShowBox()
		{
			var quest = this.uiHelper.GetQuest(this.questIdx);
			this.ui.EndRepairAndShowBox(this.questIdx, this.Npc, quest.Box.Count, this.Box);
		}
		
		#endregion
		
		#region Wait
		
		private void ShowWait()
		{
			Open.SetActive(false);
			Wait.SetActive(true);
			WaitContent.SetActive(true);
			Locked.SetActive(false);
			Unlocked.SetActive(false);
			Repairing.SetActive(false);
			
			this.showWaitCoroutine = this.ui.StartCoroutine(this.ShowWaitCoroutine());
		}
		
		/// <summary>
		/// Same countdown as repairing but without a progress bar; the remaining time and the
		/// instant-call price refresh every second.
		/// </summary>
		private IEnumerator ShowWaitCoroutine()
		{
			var factor = SettingData.GetSettingValueAsFloat("NpcQuestInstCallFactor", 1.0f);
			var quest = uiHelper.GetQuest(this.questIdx);
			while(true)
			{
				var now = Melvator.Util.Timer.GetTimestamp();
				var remains = quest.StartedAt - now;
				
				if(remains <= 0L)
				{
					this.EndWaitAndShowBox();
					break;
				}
				
				LabelRemainTime.text = Melvator.Util.Timer.ToString(remains);
				
				var cash = Calculator.TimeToCashValue((int)remains, true, factor);
				LabelCash.text = cash.ToString();
				LabelCash.gameObject.SetActive(cash > 0);
				LabelInstantWait.SetActive(cash <= 0);
				
				yield return new WaitForSeconds(1);
			}
			
			FarmUI.Instance.questList.UpdateNpcQuest();
			
			this.showWaitCoroutine = null;
		}
		
		public void OnInstantCall(GameObject obj)
		{
			// Ignored while an action runs, for a null sender, while visiting, or while the UI
			// reports the NPC moving in NpcQuest.Wait.Leave.
			if(this.isDoingAction == true || obj == null || User.Instance.IsVisiting == true
			   || this.ui.IsNpcMoving(this.questIdx, "NpcQuest.Wait.Leave") == true)
				return;
			
			this.isDoingAction = true;
			
			// When the tutorial check passes and double-click-to-spend is on, the first tap only
			// shows the purchase warning over the sender, and the second tap sends the request.
			if(Tutorial.Tutorial.Instance.IsEnable(this) == true && GameSettings.IsDoubleClickToUseCash == true
			   && this.isCashUsageAlerted == false)
			{
				FloatingMessage.Create(L.Get("BuyAlert", true), obj);
				this.isCashUsageAlerted = true;
				
				this.isDoingAction = false;
				return;
			}
			
			this.ui.StartCoroutine(this.InstantCallCoroutine());
		}
		
		private IEnumerator InstantCallCoroutine()
		{
			var quest = this.uiHelper.GetQuest(this.questIdx);
			var clientRemains = quest.StartedAt - Melvator.Util.Timer.GetTimestamp();
			var action = new GameAction.NpcQuest.NpcQuestInstantCallAction(
				User.Instance.Context, this.questIdx, (int)clientRemains) {
					GameObject = gameObject,
				};
			var helper = new ActionHelper<ResponseBase>(action, false, false);
			yield return helper.StartCoroutine((res) =>
			    {
					this.isCashUsageAlerted = false;
					
					this.ui.UpdateNpcQuest();
					
					// Whichever countdown still runs is stopped and its reveal is triggered at
					// once; if neither runs, only the refreshes happen.
					if(this.showWaitCoroutine != null)
					{
						this.ui.StopCoroutine(this.showWaitCoroutine);
						this.showWaitCoroutine = null;
						this.EndWaitAndShowBox();
					}
					else if(this.showRepairingCoroutine != null)
					{
						this.ui.StopCoroutine(this.showRepairingCoroutine);
						this.showRepairingCoroutine = null;
						this.EndRepairAndShowBox();
					}
					
					FarmUI.Instance.questList.UpdateNpcQuest();
					
					return true;
				},
				(res) =>
				{
					this.isCashUsageAlerted = false;
					return false;
				});
			
			this.isDoingAction = false;
		}
		
		/// <summary>
		/// Passes either the reward widgets or the box widgets, with the count from that same list,
		/// so the reveal matches what ShowQuest would draw.
		/// </summary>
		private void EndWaitAndShowBox()
		{
			var quest = this.uiHelper.GetQuest(this.questIdx);
			
			var reward = quest.HasReward() ? this.Reward : null;
			var boxs = quest.HasReward() ? null : this.Box;
			var questCount = quest.HasReward() ? quest.Reward.Count : quest.Box.Count;
			
			this.ui.EndWaitAndShowBox(this.questIdx, this.Npc, questCount, boxs, reward);
		}
		
		#endregion
		
		#region Locked
		
		private void ShowLocked(NpcQuestData data)
		{
			Open.SetActive(false);
			Wait.SetActive(false);
			Locked.SetActive(true);
			Unlocked.SetActive(false);
			Repairing.SetActive(false);
			
			LabelLocked.text = data != null ? L.Format("NpcQuest.Locked", data.Level) : string.Empty;
		}
		
		#endregion
		
		#region Unlocked
		
		private void ShowUnlocked(NpcQuestData data, int ownQuestCount)
		{
			Open.SetActive(false);
			Wait.SetActive(false);
			Locked.SetActive(false);
			Unlocked.SetActive(true);
			Repairing.SetActive(false);
			
			// Slots whose index exceeds the owned quest count get the alternate text and no repair
			// button; e.g. with 2 owned quests, questIdx 2 gets the button and questIdx 3 does
			// not.
			if(this.questIdx > ownQuestCount)
			{
				LabelDesc.text = L.Get("NpcQuest.Unlocked.But", true);
				
				BtnRepair.SetActive(false);
			}
			else
			{
				LabelDesc.text = L.Get("NpcQuest.Unlocked", true);
				
				BtnRepair.SetActive(true);
				switch(data.Currency)
				{
				case Melvator.Types.CurrencyType.GameMoney:
					UIHelper.SetItemIcon(IconRepair, "10100000", 0.6f);
					break;
				case Melvator.Types.CurrencyType.Cash:
					UIHelper.SetItemIcon(IconRepair, "10200000", 0.6f);
					break;
				case Melvator.Types.CurrencyType.MelvatorPoint:
					UIHelper.SetItemIcon(IconRepair, data.DataId, 0.4f);
					break;
				}
				
				LabelRepairPrice.text = data.Count.ToString();
			}
		}
		
		/// <summary>
		/// Opens a confirmation whose OK handler rechecks the level requirement. It starts the
		/// repair directly when the player has enough currency. Otherwise it opens the resource
		/// purchase screen with StartRepair as its follow-up.
		/// </summary>
		public void OnRepair()
		{
			if(this.isDoingAction == true || User.Instance.IsVisiting == true)
				return;
			
			this.isDoingAction = true;
			
			var ui = UIManager.Instance.Open<ConfirmUI>();
			if(ui == null)
			{
				this.isDoingAction = false;
				return;
			}
			
			ui.Text = L.Get("NpcQuest.Repair.Confirm", true);
			ui.okCallback = new EventDelegate(delegate
			{
				if(data == null || (int)User.Instance.Info.Level < data.Level)
					return;
				
				this.isDoingAction = true;
				// cost holds the player's balance for cash or game money, so the purchase screen
				// asks only for the shortfall: a price of 50 with 30 cash owned requests 20. For
				// other currencies cost stays 0 and the full price is requested.
				var cost = 0;
				var itemId = data.DataId;
				if(data.Currency == Melvator.Types.CurrencyType.Cash)
				{
					itemId = "10200000";
					cost = User.Instance.Info.Cash;
				}
				else if(data.Currency == Melvator.Types.CurrencyType.GameMoney)
				{
					itemId = "10100000";
					cost = (int)User.Instance.Info.GameMoney;
				}
				
				if(User.Instance.CheckCurrency(itemId, data.Count) == false)
				{
					var ui2 = UIManager.Instance.Open<BuyResourceUI>();
					ui2.Show(itemId, data.Count - cost, "npcQuest_repair");
					ui2.SetInfo(this.StartRepair);
					
					this.isDoingAction = false;
					return;
				}
				
				this.StartRepair();
			});
			
			this.isDoingAction = false;
		}
		
		public void StartRepair()
		{
			this.isDoingAction = true;
			
			if(User.Instance.IsVisiting == true)
				return;
			
			this.ui.StartCoroutine(this.RepairCoroutine());
		}
		
		private IEnumerator RepairCoroutine()
		{
			var action = new GameAction.NpcQuest.NpcQuestRepairAction(
				User.Instance.Context, this.questIdx) {
					GameObject = gameObject,
				};
			var helper = new ActionHelper<ResponseBase>(action, false, false);
			yield return helper.StartCoroutine((res) =>
			    {
					this.ui.UpdateNpcQuest();
					
					// The repaired slot and the slot after it, when one exists, are restarted so
					// both redraw their new state.
					this.ui.Restart(this.questIdx);
					if(this.questIdx + 1 < this.ui.Slot.Count)
						this.ui.Restart(this.questIdx + 1);
					
					Melvator.Farm.Farm.Instance.NpcQuestManager.UpdateCushion(this.questIdx);
					
					return true;
				});
			
			this.isDoingAction = false;
		}
		
		#endregion
	}
}
