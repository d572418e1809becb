/*
 * Shows one request paper on the quest board, driven by BoardQuestUI. SetData chooses between two
 * states. A deleted quest shows its regeneration countdown and buy price. A live quest shows its
 * rewards and whether the owned items cover every order. Property setters write straight to the
 * labels. IsDeleted swaps the paper sprite and hides the reward labels. It reads
 * rewardMelvatorPoint, which the RewardMelvatorPoint setter stores. Finally the paper is tinted by
 * quest type when both tint colours are set.
 */
using System;
using System.Linq;
using UnityEngine;
using Melvator;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Struct;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.Util;

namespace Melvator.UI.Slot
{
	public class BoardQuestSlot : MonoBehaviour
	{
		public BoardQuestUI ui;
		
		public UISprite sprite;
		public UISprite clock;
		public UILabel LabelEP;
		public UILabel labelGameMoney;
		public UILabel labelExp;
		public UISprite IconMelvatorPoint;
		public UILabel LabelMelvatorPoint;
		public GameObject Complete;
		public UILabel labelTime;
		public Color ColorNormal;
		public Color ColorJewel;
		
		// 幸せクエストか.
		BoardQuestType questType;
		
		// 削除判定.
		bool deleted;
		
		// ゲーム内通貨以外の報酬.
		string rewardMelvatorPointId;
		/// <summary>
		/// Kept so the IsDeleted setter can decide whether the point label should reappear.
		/// </summary>
		int rewardMelvatorPoint;
		
		// 針の色.
		readonly string clockGreen = "request_timer_icon";
		readonly string clockBrown = "request_timer_icon_2";


		public int RewardGameMoney {
			set {
				// The event-point label repeats the game-money value and shows only while the
				// cowork event is in its main state.
				labelGameMoney.text = value.ToString();
				
				if (LabelEP != null) {
					bool isEventCoworkPeriod = (User.Instance.EventCoworkInfo != null &&
				            User.Instance.EventCoworkInfo.State == EventState.Main);
					
					this.LabelEP.gameObject.SetActive(isEventCoworkPeriod);
					this.LabelEP.text = value.ToString();
				}
			}
		}

		public int RewardExp {
			set {
				labelExp.text = value.ToString();
			}
		}
		
		public int RewardMelvatorPoint {
			set {
				// The icon uses rewardMelvatorPointId, so SetData assigns the id before setting
				// this value.
				this.rewardMelvatorPoint = value;
				if (this.LabelMelvatorPoint != null) {
					LabelMelvatorPoint.text = value.ToString();
					LabelMelvatorPoint.gameObject.SetActive(value > 0);
					this.IconMelvatorPoint.spriteName = this.rewardMelvatorPointId;
				}
			}
		}

		public int Time {
			set {
				// Negative remaining time is shown as zero.
				if (value < 0) {
					value = 0;
				}
				labelTime.text = Timer.ToString(value);
			}
		}
		
		public bool IsComplete {
			get {
				// Completion state lives only in the Complete object's activeSelf.
				return Complete.activeSelf;
			}
			set {
				Complete.SetActive(value);
			}
		}
		
		public bool IsDeleted {
			get {
				return deleted;
			}
			set {
				// Setting the same value again does nothing, so the sprite is not reloaded and
				// resized needlessly.
				if (this.deleted == value) {
					return;
				}
				deleted = value;
				// A live quest uses request_paper2 and a deleted one uses request_paper1. The
				// reward labels are hidden while deleted.
				sprite.spriteName = (!deleted) ? "request_paper2" : "request_paper1";
				sprite.MakePixelPerfect();
				labelGameMoney.gameObject.SetActive(!value);
				labelExp.gameObject.SetActive(!value);
				if (LabelMelvatorPoint != null) {
					LabelMelvatorPoint.gameObject.SetActive(
						!value &&
						rewardMelvatorPoint > 0);
				}

				if (this.LabelEP != null) {
					bool isEventCoworkPeriod = (User.Instance.EventCoworkInfo != null &&
				            User.Instance.EventCoworkInfo.State == EventState.Main);
					
					this.LabelEP.gameObject.SetActive(isEventCoworkPeriod && !value);
				}
			}
		}

		/// <summary>
		/// このクエストを選択します。
		/// </summary>
		public void SelectQuest()
		{
			this.ui.Select(gameObject.name);
			TweenRotation();
		}

		/// <summary>
		/// 張り紙を回転させます。
		/// </summary>
		public void TweenRotation()
		{
			// Deleted papers do not rotate when selected.
			if (!deleted) {
				TweenRotation[] twrots = GetComponents<TweenRotation>();
				foreach (TweenRotation twrot in twrots) {
					twrot.ResetToBeginning();
					twrot.PlayForward();
				}
			}
		}

		/// <summary>
		/// 選択中の状態に応じて、選択時計を変更します。
		/// </summary>
		/// <param name='isSeleted'>
		/// Is seleted.
		/// </param>
		public void ChangeClock(bool isSeleted)
		{
			// Only deleted papers change their clock. Live ones keep the brown clock set in
			// SetData.
			if (!deleted) {
				return;
			}
			string iconName = (isSeleted) ? this.clockGreen : this.clockBrown;
			clock.spriteName = iconName;
		}
		
		/// <summary>
		/// 表示時に、指定されたクエストからデータを取得.
		/// </summary>
		public void SetData(BoardQuestUI ui, string key, BoardQuestModel quest, long now)
		{
			if (quest == null) {
				Debug.LogError("BoardQuestSlot is null ( BoardQuestSlot.cs / SetData / 108.line )");
				return;
			}
			if (quest.DeletedAt > 0) {
				// Time left to regenerate is RegenTime minus the time since deletion. Example:
				// RegenTime 600, deleted 100 s ago, gives 500.
				int diffSec = (int)(now - quest.DeletedAt);
				int remainSec = quest.RegenTime - diffSec;
				IsComplete = false;
				IsDeleted = true;
				Time = remainSec;
				ui.ShowBuyCashValue(key, remainSec);
			} else {
				// 納品完了判定.
				bool isComplete = true;
				if (quest.Orders == null) {
					// Without orders, the method returns before the rewards, flags and tint are
					// updated.
					return;
				}
				
				// 幸せクエストか.
				questType = quest.Type;
				
				foreach (BoardQuestOrderModel order in quest.Orders) {
					int count = User.Instance.GetItemCount(order.DataId);
					// Complete only if every order's owned count reaches its required count. No
					// orders leaves it true.
					isComplete = isComplete && !(count < order.Count);
				}
				
				RewardGameMoney = quest.RewardGameMoney;
				RewardExp = quest.RewardExp;

				if (quest.RewardMelvatorPoint != null
				    && quest.RewardMelvatorPoint.Keys.Count > 0) {
					// Only the first key of the point-reward map is shown.
					this.rewardMelvatorPointId = quest.RewardMelvatorPoint.Keys.FirstOrDefault();
					RewardMelvatorPoint = quest.RewardMelvatorPoint[rewardMelvatorPointId];
				} else {
					RewardMelvatorPoint = 0;
				}
				
				IsComplete = isComplete;
				IsDeleted = false;
				this.clock.spriteName = this.clockBrown;
			}
			
			// 幸せの色で表示するか判定.
			if (ColorNormal != Color.clear && ColorJewel != Color.clear) {
				// Deleted papers and normal quests use ColorNormal. Other quest types use
				// ColorJewel.
				Color color = (IsDeleted || questType == BoardQuestType.Normal) ? ColorNormal : ColorJewel;
				if (this.sprite.color == color) {
					return;
				}
				this.sprite.color = color;
				UIButton uiButton = sprite.gameObject.GetComponent<UIButton>();
				if (uiButton != null) {
					// Setting hover and pressed to the same colour keeps the button from replacing
					// the tint when touched.
					uiButton.hover = color;
					uiButton.pressed = color;
				}
			}
		}
	}
}
