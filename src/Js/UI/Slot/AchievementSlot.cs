/*
 * Fills one row of the achievement list for the tab and row index chosen by ParentUI, and lets the
 * player collect its pending reward. UpdateData reads the static definition (GetData) and the
 * player's progress (GetModel) and sets the title, medals, progress bar, count and reward labels.
 * CollectReward hides the button and starts CollectRewardAsync. That coroutine sends the collect
 * action and, in the response callback, shows the reward popup and calls UpdateData and the
 * parent's refresh. It also raises the house facility's level to the number of completed
 * achievements. The tooltip methods use the same definition to describe one medal's level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator;
using Melvator.Data;
using Melvator.Model;
using Melvator.Types;
using Melvator.Action;
using Melvator.GameAction.Achievement;
using Melvator.Response;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.Farm;
using Melvator.Effect;

namespace Melvator.UI.Slot
{
	public class AchievementSlot : ScrollListItem
	{
		public UILabel LabelTitle;
		public UILabel LabelDesc;
		public UISprite IconComplete;
		public UIProgressBar Progress;
		public UILabel LabelCount;
		public UIButton BtnReward;
		public UIGrid MedalGrid;
		public UISprite[] IconMedals;
		public UIGrid RewardGrid;
		public UILabel LabelGameMoney;
		public UILabel LabelExp;
		public UILabel LabelCash;
		public UILabel LabelDeco;
		public GameObject CompleteMsg;
		public UISprite DecoIcon;
		
		/// <summary>
		/// Sprite names indexed by medal position (0 copper, 1 silver, 2 gold). These must hold at
		/// least as many entries as IconMedals.
		/// </summary>
		readonly string[] MedalEmpty = { "empty_copper_00", "empty_silver_00", "empty_gold_00" };
		readonly string[] Medals = { "medal_copper_00", "medal_silver_00", "medal_gold_00" };
		Vector3 labelTitlePos = new Vector3(-285, 40, 0);
		Vector3 labelDescPos = new Vector3(-285, 11, 0);
		/// <summary>
		/// Title and description positions used only for a fully finished row with nothing to
		/// collect. The other pair is restored on every UpdateData, so recycled rows start from the
		/// normal layout.
		/// </summary>
		Vector3 labelTitleCompletePos = new Vector3(-285, 17, 0);
		Vector3 labelDescCompletePos = new Vector3(-285, -15, 0);
		
		//===============================
		// Property
		//===============================
		public AchievementUI ParentUI { get; set; }

		//===============================
		// Public Method
		//===============================
		public void UpdateData()
		{
			// Clears the labels first, so a row whose index is past the list, or whose data is
			// missing, is left blank instead of keeping a recycled row's text.
			LabelTitle.text = string.Empty;
			LabelDesc.text = string.Empty;
			IconComplete.gameObject.SetActive(false);
			LabelCount.text = string.Empty;
			if (ParentUI.IdBag[ParentUI.SelectedTab].Count <= Index) {
				return;
			}
			
			AchievementData data = GetData();
			AchievementModel model = GetModel();
			if (data == null || model == null) {
				return;
			}
			if (ParentUI.SelectedTab == AchievementType.DailyAchievement) {
				LabelTitle.text = L.Get(string.Format("AchievementDaily.Title.{0}", data.Id));
			} else if (ParentUI.SelectedTab == AchievementType.Main) {
				LabelTitle.text = L.Get(string.Format("Achievement.Title.{0}", data.Id));
			}
			
			// Finished when the stored level reaches the number of defined levels. Rewardable when
			// any Collected entry is still false.
			bool isCompleteAll = data.Levels.Count <= model.Level;
			bool isRewardable = (model.Collected.IndexOf(false) >= 0);
			// The complete icon marks both a finished row and one with a reward to take. The
			// progress bar shows while unfinished or collectable. The reward preview shows only
			// while unfinished with nothing pending. The complete message shows only when finished
			// with nothing pending.
			IconComplete.gameObject.SetActive(isCompleteAll || isRewardable);
			BtnReward.gameObject.SetActive(isRewardable);
			Progress.gameObject.SetActive((!isCompleteAll || isRewardable));
			RewardGrid.gameObject.SetActive((!isCompleteAll && !isRewardable));
			if (CompleteMsg != null) {
				CompleteMsg.gameObject.SetActive((isCompleteAll && !isRewardable));
			}
			
			// medal.
			for (int i = 0; i < IconMedals.Length; i++) {
				UISprite icon = IconMedals[i];
				// Fills a medal if its Collected entry exists and its position is at most one past
				// the last true entry. Example: Collected [true,false] gives LastIndexOf 0, +1 =
				// 1, so medals 0 and 1 are filled and medal 2 (no entry) is empty.
				if (model.Collected.Count > i && model.Collected.LastIndexOf(true)+1 >= i) {
					icon.spriteName = Medals[i];
				} else {
					icon.spriteName = MedalEmpty[i];
				}
				icon.MakePixelPerfect();
				// Medals beyond the defined levels are hidden, and Reposition then closes the gaps
				// in the grid.
				icon.gameObject.SetActive((data.Levels.Count > i));
			}
			MedalGrid.Reposition();
			
			// Picks the level to describe: the last level when finished, otherwise the first
			// uncollected one. If nothing is uncollected (IndexOf gives -1), it falls back to
			// model.Level. Example: 3 levels, Level 1, Collected [true] gives index 1, the next
			// goal.
			int lvIdx = (isCompleteAll) ? (model.Level - 1) : model.Collected.IndexOf(false);
			if (lvIdx < 0) {
				lvIdx = model.Level;
			}
			AchievementLevelData levelData = data.Levels[lvIdx];
			
			// desc.
			int levelCount = levelData.Count;
			// Daily-type missions take their target from the user's daily total instead of the
			// level's own count.
			if (data.Type == MissionType.DailyAchievement) {
				levelCount = User.Instance.GetAchievementDailyTotal();
			}
			LabelDesc.text = L.MissionTypeText(data.Type, data.ParamId, levelCount);
			
			// progress.
			if (isCompleteAll) {
				// A finished row shows target/target, whatever model.Count holds.
				LabelCount.text = string.Format("{0}/{1}", levelCount, levelCount);
			} else {
				LabelCount.text = string.Format("{0}/{1}", model.Count, levelCount);
			}
			LabelCount.gameObject.SetActive(!isCompleteAll || isRewardable);
			
			// reward.
			if (levelData.GameMoney > 0) {
				LabelGameMoney.gameObject.SetActive(true);
				LabelGameMoney.text = string.Format("x{0}", levelData.GameMoney);
			} else {
				LabelGameMoney.gameObject.SetActive(false);
			}
			if (levelData.Cash > 0) {
				LabelCash.gameObject.SetActive(true);
				LabelCash.text = string.Format("x{0}", levelData.Cash);
			} else {
				LabelCash.gameObject.SetActive(false);
			}
			LabelExp.text = string.Format("x{0}", levelData.Exp);
			if (!string.IsNullOrEmpty(levelData.Deco)) {
				LabelDeco.gameObject.SetActive(true);
				LabelDeco.text = string.Format("x{0}", 1);
			} else {
				LabelDeco.gameObject.SetActive(false);
			}
			if (DecoIcon != null) {
				DecoIcon.spriteName = string.Empty;
				UITexture texture = DecoIcon.GetComponentInChildren<UITexture>();
				if (texture != null) {
					texture.mainTexture = null;
				}
				if (!string.IsNullOrEmpty(levelData.Deco)) {
					UIHelper.SetDecoIcon(DecoIcon, levelData.Deco);
				}
			}
			
			// 実績情報.
			Progress.value = (float)model.Count / levelCount;
			LabelTitle.transform.localPosition = labelTitlePos;
			LabelDesc.transform.localPosition = labelDescPos;
			LabelTitle.alpha = 1f;
			LabelDesc.alpha = 1f;
			// Runs after the earlier visibility settings, so for a fully done row it overrides
			// them: labels move to the centred positions, fade to half alpha, and the bar and
			// count are hidden.
			if (isCompleteAll && !isRewardable) {
				LabelTitle.transform.localPosition = labelTitleCompletePos;
				LabelDesc.transform.localPosition = labelDescCompletePos;
				LabelTitle.alpha = 0.5f;
				LabelDesc.alpha = 0.5f;
				Progress.gameObject.SetActive(false);
				LabelCount.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 報酬の受け取り.
		/// </summary>
		public void CollectReward()
		{
			// Hides the button before the request so it cannot be pressed twice.
			BtnReward.gameObject.SetActive(false);
			StartCoroutine(CollectRewardAsync());
			// The coroutine runs only up to its first yield before this call, so this refresh
			// happens before the server replies. The callback refreshes again afterwards.
			ParentUI.Refresh();
		}
		
		/// <summary>
		/// 報酬の受け取り(coroutine).
		/// </summary>
		IEnumerator CollectRewardAsync()
		{
			AchievementData data = GetData();
			AchievementModel model = GetModel();
			if (data == null || model == null) {
				yield break;
			}
			// Stops when there are no levels or nothing to collect, so the index read further down
			// stays in range.
			if (data.Levels.Count == 0) {
				yield break;
			}
			if (model.Collected.IndexOf(false) < 0) {
				yield break;
			}
			UIManager.Instance.ShowIndicator();
			// Takes the pending level before the request, so the popup shows the reward that was
			// just earned and not the next one.
			AchievementLevelData levelData = data.Levels[model.Collected.IndexOf(false)];
			ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(
				new AchievementCollectAction(User.Instance.Context, ParentUI.SelectedTab, data.Id) { GameObject = gameObject });
			yield return helper.StartCoroutine((ResponseBase response) => {
				RewardReceiveUI receiveUI = UIManager.Instance.Open<RewardReceiveUI>();
				if (receiveUI != null) {
					receiveUI.Show(levelData);
					receiveUI.SetEarnedLevel(response.EarnedLevel);
				}
				UIManager.Instance.HideIndicator();
				UpdateData();
				if (ParentUI != null) {
					ParentUI.UpdateTitle();
					ParentUI.Refresh();
				}
				// Only the first facility whose data id is the house is updated, because of the
				// break.
				foreach (KeyValuePair<string, FacilityModel> item in User.Instance.Facility) {
					if (item.Value.DataId == Define.HouseId) {
						FacilityModel newModel = User.Instance.Facility[item.Key];
						// House level follows the completed-achievement count, limited to 1–10.
						// Example: 0 gives 1, 12 gives 10.
						newModel.Level = Mathf.Clamp(User.Instance.GetCompleteAchievementsCount(), 1, 10);
						
						Effect.Effect.Create(
							"FacilityDustLarge.prefab",
							Coordinate.CalcStructPosition(item.Value.Col,item.Value.Row,3,3)
						);
						// Runs the upgrade after a one-second delay on the farm, while the dust
						// effect plays at the 3×3 footprint.
						Farm.Farm.Instance.StartCoroutine(Farm.Farm.Instance.UpgradeFacilityDelay(item.Key, 1f));
						Farm.Farm.Instance.MelvatorManager.InteractMelvatorWithUpgradeFacility(item.Key);
						
						break;
					}
				}
				return true;
			});
		}
		
		/// <summary>
		/// ツールチップ表示.
		/// </summary>
		/// <param name="obj">押下したオブジェクト</param>
		public void ShowTooltip(GameObject obj)
		{
			AchievementData data = GetData();
			if (data == null) {
				return;
			}
			// Reads the medal level from the last character of the tapped object's name, for
			// example "Medal2" gives 2. A name not ending in a digit makes int.Parse throw.
			int idx = int.Parse(obj.name.Substring(obj.name.Length - 1));
			if (data.Levels.Count <= idx) {
				return;
			}
			string title = string.Empty;
			if (ParentUI.SelectedTab == AchievementType.DailyAchievement) {
				title = L.Get(string.Format("AchievementDaily.Title.{0}", data.Id));
			} else if (ParentUI.SelectedTab == AchievementType.Main) {
				title = L.Get(string.Format("Achievement.Title.{0}", data.Id));
			}
			string caption = L.MissionTypeText(data.Type, data.ParamId, data.Levels[idx].Count);
			FloatingUI.FloatingUI.Instance.tooltip.ShowText(obj, title, caption);
		}
		
		/// <summary>
		/// ツールチップ非表示
		/// </summary>
		public void HideTooltip()
		{
			FloatingUI.FloatingUI.Instance.tooltip.Hide();
		}
		
		//===============================
		// Inner Method
		//===============================
		AchievementData GetData()
		{
			// Uses Index to look up this row's id in the selected tab's list. Unknown ids or tabs
			// give null, which callers treat as "show nothing".
			string id = ParentUI.IdBag[ParentUI.SelectedTab][Index];
			if (ParentUI.SelectedTab == AchievementType.DailyAchievement) {
				if (!ConstData.Instance.AchievementDaily.ContainsKey(id)) {
					return null;
				} else {
					return ConstData.Instance.AchievementDaily[id];
				}
			} else if (ParentUI.SelectedTab == AchievementType.Main) {
				if (!ConstData.Instance.Achievement.ContainsKey(id)) {
					return null;
				} else {
					return ConstData.Instance.Achievement[id];
				}
			}
			return null;
		}
		
		AchievementModel GetModel()
		{
			// Reads progress from User for the same id, split by tab like GetData. Other tabs give
			// null.
			string id = ParentUI.IdBag[ParentUI.SelectedTab][Index];
			if (ParentUI.SelectedTab == AchievementType.DailyAchievement) {
				return User.Instance.GetAchievementDaily(id);
			} else if (ParentUI.SelectedTab == AchievementType.Main) {
				return User.Instance.GetAchievement(id);
			}
			return null;
		}
	}
}
