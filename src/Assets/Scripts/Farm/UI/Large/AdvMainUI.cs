using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator.Types;
using Melvator.Util;
using Melvator.Farm;
using Melvator.Data;
using Melvator.Struct;
using Melvator.Model;
using Melvator.GameAction.Adv;
using Melvator.Action;
using Melvator.Response;
using Melvator.UnityUtils;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.UI.Medium;

namespace Melvator.UI.Large {
	/// <summary>
	/// Holds the screen's panels as inspector references and keeps the current selection and reward
	/// data between calls.
	/// </summary>
	public class AdvMainUI : UIBase {
		private AdvMainUIHelper uiHelper;

		#region members to connect with scene object
		/// <summary>
		/// One slot per possible order; slots beyond quest.Orders.Count are set inactive in
		/// InitItems.
		/// </summary>
		public List<AdvSlot> Orders;
		public GameObject ContainerEachInfo;
		public GameObject InfoGuideLabel;
		public GameObject LabelSelectMelvator;
		public UISprite ItemIcon;
		public UILabel LabelCount;
		public UILabel LabelRewardExp;
		public UILabel LabelRewardGameMoney;
		public UIGrid GridItemBtn;
		public UIButton BtnHelp;
		public GameObject BtnHelpPack;
		public UILabel LabelBtnHelp;
		public UIButton BtnOk;

		public GameObject ContainerHelpedInfo;
		public UISprite HelpedItemIcon;
		public UILabel HelpedLabelCount;
		public UILabel LabelHelpedName;
		public UILabel LabelHelpedComment;
		public GameObject HelpedProfileObject;
		public UILabel LabelHelpedLevel;
		public GameObject HelpedBtnVisit;

		public GameObject ContainerVisitingSelected;
		public UIWidget ItemPart;
		public UISprite VisitingItemIcon;
		public UILabel VisitingLabelCount;

		public GameObject SelectMelvator;
		public UISprite IconSelectedMelvator;
		public GameObject ContainerNoMelvator;
		public GameObject BtnRide;
		public UILabel LabelRideReward;
		public GameObject LabelNoRideNoHome;
		public GameObject LabelNoRide;
		public GameObject ContainerMelvatorSelected;
		public UISprite IconMelvator;
		public UILabel LabelMelvatorLevelName;
		public UILabel LabelMelvatorExp;
		public UILabel LabelMelvatorEnergy;
		public UILabel LabelRemainTime;

		public GameObject ContainerRewardComplete;
		public UILabel LabelRewardExpComplete;
		public UILabel LabelRewardGameMoneyComplete;
		public UILabel LabelRewardQPComplete;
		public GameObject SendBtnPack;
		public UIButton SendBtn;
		public UILabel LabelBtnComplete;
		public TweenPosition TweenComplete;
		#endregion

		/// <summary>
		/// Stays true while a creature selection or explanation popup is open so repeated taps do
		/// not open a second one; CloseMelvatorUI clears it.
		/// </summary>
		public bool melvatorSelectBtnClicked = false;

		/// <summary>
		/// Object id of the chosen creature, or empty when none is chosen; it is used as the key
		/// into User.Instance.Qltons.
		/// </summary>
		private string melvatorObjectId = string.Empty;
		/// <summary>
		/// Set by PlayTweenComplete after a successful send; it blocks closing, the guide and
		/// creature changes from then on.
		/// </summary>
		private bool isComplete = false;

		private AdvInfo quest;

		private string selectedHelpedUserId;
		/// <summary>
		/// Index of the selected order slot, or -1 after SetContainerRewardGuideLabel when no slot
		/// is selected.
		/// </summary>
		private int selectedIndex;
		private int helpMaxCount;
		/// <summary>
		/// Full-alpha and partly transparent copies of each button's default color, built in Start
		/// and swapped in to show enabled and disabled states.
		/// </summary>
		private Color BtnHelpNormal;
		private Color BtnHelpAlpha;
		private Color SendBtnNormal;
		private Color SendBtnAlpha;

		public int earnedLevel = 0;
		private int rewardExp;
		private int rewardGameMoney;
		private int rewardMelvatorPoint;
		private string rewardMelvatorPointId;
		private CountData rewardItem;
		private bool hasMelvatorReward = false;
		private int melvatorEarnExp;
		private int melvatorSpendEnergy;
		private DataInfo melvatorReward;
		private bool hasMelvatorHome = false;

		/// <summary>
		/// Becomes true only at the end of a Start that reaches helper creation;
		/// OnSelectMelvatorCallback waits on it.
		/// </summary>
		private bool isUILoaded = false;

		public int SelectedIndex {
			get {
				return selectedIndex;
			}
			set {
			}
		}

		public string SelectedMelvator {
			get {
				return melvatorObjectId;
			}
			set {
			}
		}
		
		public override void OnBackBtn() {
			OnClose();
		}
		
		/// <summary>
		/// Manual close is ignored after completion, so the reward flow in OnCloseAuto runs only
		/// once, through PlayTweenComplete.
		/// </summary>
		public void OnClose() {
			if (isComplete) {
				return;
			}

			OnCloseAuto();
		}

		/// <summary>
		/// Refreshes the farm quest list, closes every open UI, and then shows the rewards if the
		/// quest was completed.
		/// </summary>
		public void OnCloseAuto() {
			Melvator.UI.Screen.FarmUI.Instance.questList.UpdateAdv();
			UIManager.Instance.CloseAll();

			if (isComplete) {
				ShowReward();
			}
		}

		/// <summary>
		/// Tells each slot whether it has a matching order and refreshes its owned-item count, then
		/// fills the completion reward labels from the quest totals.
		/// </summary>
		public void InitItems() {
			for (int i = 0, size = Orders.Count; i < size; i++) {
				Orders[i].SetInfo(this, i < quest.Orders.Count, quest, i);
				Orders[i].CheckItemCount();
			}

			LabelRewardExpComplete.text = quest.RewardExp.ToString();
			LabelRewardGameMoneyComplete.text = quest.RewardGameMoney.ToString();
			LabelRewardQPComplete.text = quest.RewardMelvatorPoint.ToString();
		}

		/// <summary>
		/// Hides or shows the help, send and creature-select controls; when hiding, the grid is
		/// repositioned so the remaining buttons close up the gap.
		/// </summary>
		public void SetBtnActive(bool active) {
			BtnHelpPack.gameObject.SetActive(active);
			if (!active) {
				GridItemBtn.Reposition();
			}

			SendBtnPack.SetActive(active);
			if (SelectMelvator != null) {
				SelectMelvator.SetActive(active);
			}
		}

		/// <summary>
		/// Hides every detail panel; each SetContainer* method calls this first so only one panel
		/// is visible at a time.
		/// </summary>
		public void InitContainerReward() {
			if (ContainerHelpedInfo != null) {
				ContainerHelpedInfo.SetActive(false);
			}
			if (ContainerEachInfo != null) {
				ContainerEachInfo.SetActive(false);
			}
			if (ContainerVisitingSelected != null) {
				ContainerVisitingSelected.SetActive(false);
			}
			if (ContainerNoMelvator != null) {
				ContainerNoMelvator.SetActive(false);
			}
			if (ContainerMelvatorSelected != null) {
				ContainerMelvatorSelected.SetActive(false);
			}
			if (InfoGuideLabel != null) {
				InfoGuideLabel.SetActive(false);
			}
			if (LabelSelectMelvator != null) {
				LabelSelectMelvator.SetActive(false);
			}
		}

		/// <summary>
		/// Clears the slot selection and shows a guide label. The creature-selection label appears
		/// only when asked for and when every order of the user's adventure quest is completed;
		/// otherwise the general guide label appears.
		/// </summary>
		public void SetContainerRewardGuideLabel(bool isMelvatorLabel) {
			InitContainerReward();

			selectedIndex = -1;

			AdvInfo adv = User.Instance.AdvQuest;
			bool isMelvatorSelectLabel = isMelvatorLabel && adv != null && adv.IsCompletedAll();
			if (LabelSelectMelvator != null) {
				LabelSelectMelvator.SetActive(isMelvatorSelectLabel);
			}
			if (InfoGuideLabel != null) {
				InfoGuideLabel.SetActive(!isMelvatorSelectLabel);
			}
		}

		/// <summary>
		/// Shows the selected order's item, its rewards and an owned/required count. The count uses
		/// the first color code when the player has fewer than required and the second otherwise.
		/// For example, owning 2 of 5 gives "[D22313FF]2[59382BFF]/5".
		/// </summary>
		public void SetContainerRewardEachInfo(int index, AdvQuestPartInfo order) {
			if (ContainerEachInfo == null || ItemIcon == null || LabelRewardGameMoney == null || LabelRewardExp == null || LabelCount == null) {
				return;
			}
			InitContainerReward();

			selectedIndex = index;

			ContainerEachInfo.SetActive(true);

			UIHelper.SetItemIcon(ItemIcon, order.DataId, 1f, false);
			LabelRewardGameMoney.text = order.RewardGameMoney.ToString();
			LabelRewardExp.text = order.RewardExp.ToString();
			
			int haveCount = User.Instance.GetItemCount(order.DataId);
			string haveCountColor = haveCount < order.Count ? "D22313FF" : "2FB015FF";
			LabelCount.text = string.Format("[{0}]{1}[59382BFF]/{2}", haveCountColor, haveCount, order.Count);
		}

		/// <summary>
		/// Shows the visitor's view of an unhelped order: it dims ItemPart to 0.3 alpha and shows
		/// the same owned/required count markup as SetContainerRewardEachInfo.
		/// </summary>
		public void SetContainerVisitingSelect(int index, AdvQuestPartInfo order) {
			if (ContainerVisitingSelected == null || VisitingItemIcon == null || VisitingLabelCount == null || ItemPart == null) {
				return;
			}
			InitContainerReward();
			
			ItemPart.alpha = 0.3f;

			selectedIndex = index;

			ContainerVisitingSelected.SetActive(true);
			
			UIHelper.SetItemIcon(VisitingItemIcon, order.DataId, 1f, false);
			
			int haveCount = User.Instance.GetItemCount(order.DataId);
			string haveCountColor = haveCount < order.Count ? "D22313FF" : "2FB015FF";
			VisitingLabelCount.text = string.Format("[{0}]{1}[59382BFF]/{2}", haveCountColor, haveCount, order.Count);
		}

		/// <summary>
		/// Swaps between the "no creature" panel with its select button and the "creature chosen"
		/// panel with its selected icon.
		/// </summary>
		public void SetContainerRewardMelvator(bool IsMelvatorSelected) {
			InitContainerReward();

			if (ContainerNoMelvator != null) {
				ContainerNoMelvator.SetActive(!IsMelvatorSelected);
				LabelRideReward.text = string.Format("+ {0}", L.Get("Melvator.Ride.Desc6", true));
			}
			if (ContainerMelvatorSelected != null) {
				ContainerMelvatorSelected.SetActive(IsMelvatorSelected);
			}

			if (SelectMelvator != null) {
				SelectMelvator.SetActive(!IsMelvatorSelected);
			}
			if (IconSelectedMelvator != null) {
				IconSelectedMelvator.gameObject.SetActive(IsMelvatorSelected);
			}
		}

		/// <summary>
		/// Counts helped slots to show remaining help requests out of helpMaxCount. For example,
		/// with a maximum of 3 and 1 slot helped, the label gets 2 and 3.
		/// </summary>
		public void CheckHelpStatus() {
			int helpCount = 0;
			for (int i = 0, size = quest.Orders.Count; i < size; i++) {
				if (quest.IsHelpedSlot(i)) {
					helpCount++;
				}
			}

			LabelBtnHelp.text = L.Format("Btn.Help.Adv", helpMaxCount - helpCount, helpMaxCount);

			// Help stays available only while the selected slot is not already helped and the
			// limit is not reached. The button component and its collider are both switched so
			// taps stop, and the faded color is applied because the button no longer updates its
			// own state.
			bool isEnabled = !quest.IsHelpedSlot(selectedIndex) && helpCount < helpMaxCount;
			BtnHelp.enabled = isEnabled;
			BtnHelp.GetComponent<Collider>().enabled = isEnabled;
			if (isEnabled) {
				BtnHelp.defaultColor = BtnHelp.disabledColor = BtnHelpNormal;
				BtnHelp.UpdateColor(true);
			} else {
				BtnHelp.disabledColor = BtnHelp.defaultColor = BtnHelpAlpha;
				BtnHelp.UpdateColor(true);
			}
			LabelBtnHelp.effectColor = isEnabled ? ConstButtonColor.labelOutlineEnabledYellow : ConstButtonColor.labelOutlineDisabledYellow;
		}

		/// <summary>
		/// A helped order counts as fully delivered, so the count shows required/required instead
		/// of owned items.
		/// </summary>
		public void SetContainerRewardHelpedInfo(AdvQuestPartInfo order, int index) {
			ContainerEachInfo.SetActive(false);

			UIHelper.SetItemIcon(HelpedItemIcon, order.DataId, 1f, false);
			HelpedLabelCount.text = string.Format("{0}/{1}", order.Count, order.Count);
			
			SetHelpedInfo(index);
		}

		/// <summary>
		/// Alpha 1 and a lower alpha are applied to the existing RGB, so the enabled and disabled
		/// looks keep the inspector's tint.
		/// </summary>
		void Start() {
            BtnHelpNormal = new Color(BtnHelp.defaultColor.r, BtnHelp.defaultColor.g, BtnHelp.defaultColor.b, 1f);
			BtnHelpAlpha = new Color(BtnHelp.defaultColor.r, BtnHelp.defaultColor.g, BtnHelp.defaultColor.b, 0.5882353f);
            SendBtnNormal = new Color(SendBtn.defaultColor.r, SendBtn.defaultColor.g, SendBtn.defaultColor.b, 1f);
			SendBtnAlpha = new Color(SendBtn.defaultColor.r, SendBtn.defaultColor.g, SendBtn.defaultColor.b, 0.5882353f);

			quest = Melvator.Farm.User.Instance.CurrentFarmUser.AdvQuest;
			// The maximum number of help requests comes from settings and defaults to 3.
			helpMaxCount = SettingData.GetSettingValueAsInteger("HelpCount", 3);

			FacilityModel melvatorFactory;
			// Creature selection later requires the creature factory to exist at level 1 or
			// higher.
			hasMelvatorHome = Melvator.Farm.User.Instance.IsFacilityExist(Define.MelvatorFactoryId, out melvatorFactory) && melvatorFactory.Level >= 1;

			if (Melvator.Farm.User.Instance.IsVisiting) {
				uiHelper = new AdvMainUIHelperFriend(this, quest);
			} else {
				// On the own farm, a quest that is not in progress closes the screen before a
				// helper is created and before isUILoaded is set.
				if (!quest.IsInProgress()) {
					UIManager.Instance.Close(this);
					return;
				}
				uiHelper = new AdvMainUIHelperMine(this, quest);
			}

			uiHelper.onStart();

			isUILoaded = true;
		}

		public void UpdateTime(long remains) {
			LabelRemainTime.text = Timer.ToString(remains);
		}

		/// <summary>
		/// Sending is allowed when no orders are delivered or all of them are, and is blocked in
		/// between. For example, with 3 orders, 0 or 3 completed enables it, while 1 or 2 disables
		/// it.
		/// </summary>
		public void CheckCompleteStatus() {
			int completeCount = 0;
			for (int i = 0; i < quest.Orders.Count; i++) {
				if (quest.Orders[i].IsCompleted) {
					completeCount++;
				}
			}

			bool isEnabled = completeCount <= 0 || completeCount >= quest.Orders.Count;

			if (SendBtn != null) {
				Collider collider = SendBtn.GetComponent<Collider>();
				if (collider != null) {
					collider.enabled = isEnabled;
				}

				Color color = isEnabled ? SendBtnNormal : SendBtnAlpha;
				SendBtn.defaultColor = SendBtn.disabledColor = color;
				SendBtn.UpdateColor(true);
			}

			if (LabelBtnComplete != null) {
                LabelBtnComplete.effectColor = isEnabled ? ConstButtonColor.labelOutlineEnabledGreen : ConstButtonColor.labelOutlineDisabledGreen;
            }
		}

		public void OnSelect(int index, bool isHelpCompleted) {
			uiHelper.onSelect(index, isHelpCompleted);
		}

		/// <summary>
		/// Fills the helper's profile, preferring the pending help request when it has a user id
		/// and falling back to the order's recorded helper. The visit button is hidden when the
		/// helper is the current user. When neither source exists, the labels and
		/// selectedHelpedUserId keep their previous values.
		/// </summary>
		private void SetHelpedInfo(int index) {
			ContainerHelpedInfo.SetActive(true);

			UserHelpRequestInfo helpedInfo = quest.GetHelpedSlot(index);
			UserPartInfo completeInfo = quest.Orders[index].HelpedUserInfo;
			if (helpedInfo != null && !string.IsNullOrEmpty(helpedInfo.UserId)) {
				selectedHelpedUserId = helpedInfo.UserId;
				LabelHelpedName.text = helpedInfo.UserName;
				LabelHelpedComment.text = helpedInfo.UserComment;
				LabelHelpedLevel.text = helpedInfo.UserLevel.ToString();

				Profile.SetProfile(this, HelpedProfileObject, helpedInfo.UserProfileUrl, helpedInfo.UserId, helpedInfo.IsProvideUserInfo);

				HelpedBtnVisit.SetActive(User.Instance.UserId != helpedInfo.UserId);
			} else if (completeInfo != null) {
				selectedHelpedUserId = completeInfo.UserId;
				LabelHelpedName.text = completeInfo.Name;
				LabelHelpedComment.text = completeInfo.Comment;
				LabelHelpedLevel.text = completeInfo.Level.ToString();
				
				Profile.SetProfile(this, HelpedProfileObject, completeInfo.ProfileUrl, completeInfo.UserId, completeInfo.IsProvideUserInfo);
				
				HelpedBtnVisit.SetActive(User.Instance.UserId != completeInfo.UserId);
			}
		}

		/// <summary>
		/// Visits the last helper shown by SetHelpedInfo; it does nothing when there is none or
		/// when it is the current user.
		/// </summary>
		public void OnVisit() {
			if (string.IsNullOrEmpty(selectedHelpedUserId) || User.Instance.UserId == selectedHelpedUserId) {
				return;
			}

			FriendVisitHelper.Visit(selectedHelpedUserId);
		}

		public void SetSlotHelp(int index) {
			Orders[index].SetHelp();
		}
		
		/// <summary>
		/// Ignores out-of-range indexes or missing slots. It re-reads the quest from the current
		/// farm user so the slot gets the latest order state, then rechecks every slot's count
		/// because a delivery changes the inventory other slots read.
		/// </summary>
		public void SetSlotInfo(int index, bool isContainable, bool isCompletedNow) {
			if (Orders == null || index < 0 || index >= Orders.Count || Orders[index] == null) {
				return;
			}

            quest = Melvator.Farm.User.Instance.CurrentFarmUser.AdvQuest;
            Orders[index].SetInfo(this, isContainable, quest, index, isCompletedNow);
			
			for (int i = 0; i < Orders.Count; i++) {
				Orders[i].CheckItemCount();
			}
		}

		public void OnHelp() {
			uiHelper.onHelp(selectedIndex);
		}
		
		/// <summary>
		/// Delivers the selected order in three stages. If the items are short, it opens the
		/// purchase screen for just the shortfall (for example, needing 5 and owning 2 gives
		/// {DataId: 3}) and passes the helper callback to it. If the delivery would use up the last
		/// of an item, it asks for confirmation first, and UseLastOK continues. Otherwise it calls
		/// the helper directly with no purchased material.
		/// </summary>
		public void OnPartlyComplete() {
			var order = quest.Orders[selectedIndex];
			bool spend = Farm.User.Instance.CheckSpendItem(order.DataId, order.Count);
			if (!spend) {
				var Items = new Dictionary<string, int>();
				Items.Add(order.DataId, (order.Count - Farm.User.Instance.GetItemCount(order.DataId)));
				BuyResourceUI ui = UIManager.Instance.Open<BuyResourceUI>();
				if (ui != null) {
                    ui.SetInfoWithoutAction(Items, uiHelper.onPartlyCompleteCallback, null);
					ui.Show(Items, string.Empty, string.Empty);
				}
				return;
			}

			string outId;
			bool remain = Farm.User.Instance.CheckWillRemain(order.DataId, order.Count, true, out outId);
			if (!remain) {
				CommonHelper.ShowLastUse(outId, new EventDelegate(UseLastOK));
				return;
			}

			uiHelper.onPartlyCompleteCallback(null);
		}

		/// <summary>
		/// Confirmation handler for the last-use prompt; it proceeds with delivery without
		/// purchased material.
		/// </summary>
		public void UseLastOK() {
			uiHelper.onPartlyCompleteCallback(null);
		}

		/// <summary>
		/// Help requests are keyed as "AdvId:slotIndex", so with AdvId 7 and slot 2 the key is
		/// "7:2". With isRemoveAll, every adventure request is removed regardless of slot;
		/// otherwise only the selected slot's request is removed. The friend's help state is
		/// refreshed in both cases.
		/// </summary>
		public void RemoveHelpRequestState(string friendUserId, bool isRemoveAll) {
			if (Melvator.Farm.User.Instance.VisitingUserReceivedHelpRequest == null) {
				return;
			}

			string helpParamValue = string.Format("{0}:{1}", quest.AdvId, selectedIndex);

			if (isRemoveAll) {
				var found = Melvator.Farm.User.Instance.VisitingUserReceivedHelpRequest.FindAll(x => {
					return x.HelpRequestType == HelpRequestType.Adventure;
				});

				if (found != null && found.Count > 0) {

					for (int i = 0; i < found.Count; i++) {
						Melvator.Farm.User.Instance.VisitingUserReceivedHelpRequest.Remove(found[i]);
					}
				}
			} else {
				var found = Melvator.Farm.User.Instance.VisitingUserReceivedHelpRequest.Find(x => {
					return x.HelpRequestType == HelpRequestType.Adventure && x.HelpParamValue == helpParamValue;
				});
				if (found != null) {
					Melvator.Farm.User.Instance.VisitingUserReceivedHelpRequest.Remove(found);
				}
			}

			Melvator.Farm.User.Instance.RefreshHelpState(friendUserId);
		}

		/// <summary>
		/// Ignores repeated taps after completion; otherwise the helper decides how to finish.
		/// </summary>
		public void OnComplete() {
			if (isComplete) {
				return;
			}

			uiHelper.onComplete();
		}

		/// <summary>
		/// Marks completion only on success. It plays the completion tween when there is one and
		/// otherwise closes right away. It then hides the loading indicator, sends the airship
		/// away, refreshes the quest list and clears the global adventure-action flag so another
		/// action can start.
		/// </summary>
		public void PlayTweenComplete(bool completed) {
			if (completed) {
				isComplete = true;
			}

			if (TweenComplete != null) {
				TweenComplete.PlayForward();
			} else {
				OnCloseAuto();
			}

			UIManager.Instance.HideIndicator();

			Melvator.Farm.Farm.Instance.AdvManager.SetIndicator(false);
			Melvator.Farm.Farm.Instance.AdvManager.AdvAirship.Leave(completed);

			Melvator.UI.Screen.FarmUI.Instance.questList.UpdateAdv();

			Melvator.Util.StaticObjects.Instance.IsAdvDoingAction = false;
		}

		public void SetEarnedLevel(int earnedLevel) {
			this.earnedLevel = earnedLevel;
		}
		
		/// <summary>
		/// The reward values are only stored here; ShowReward reads them after the screen closes.
		/// </summary>
		public void SetRewardInfo(int Exp, int GameMoney, int MelvatorPoint, CountData Item, string MelvatorPointId) {
			rewardExp = Exp;
			rewardGameMoney = GameMoney;
			rewardMelvatorPoint = MelvatorPoint;
			rewardItem = Item;
			rewardMelvatorPointId = MelvatorPointId; 
		}

		/// <summary>
		/// Sets hasMelvatorReward, which is the only switch that makes ShowReward open the creature
		/// result screen.
		/// </summary>
		public void SetMelvatorRewardInfo(int exp, int energy, DataInfo reward)
		{
			hasMelvatorReward = true;
			melvatorEarnExp = exp;
			melvatorSpendEnergy = energy;
			melvatorReward = reward;
		}
		
		/// <summary>
		/// earnedLevel goes to exactly one screen. When the creature's reward is of type Exp, it is
		/// passed to the creature result screen and the adventure reward gets 0; otherwise the
		/// adventure reward gets it and the creature screen gets 0. The creature screen is pushed
		/// on top of the reward screen, and it needs melvatorObjectId to be a key in Qltons.
		/// </summary>
		private void ShowReward() {
			bool melvatorRewardIsExp = hasMelvatorReward && melvatorReward != null && melvatorReward.ObjectType == ObjectType.Exp;

			int rewardExpForMelvator = melvatorRewardIsExp ? 0 : earnedLevel;
			int rewardExpForMelvatorEarn = melvatorRewardIsExp ? earnedLevel : 0;

			AdvRewardUI rewardUI = UIManager.Instance.Open<AdvRewardUI>();
			if (rewardUI != null) {
				rewardUI.Init(rewardExp, rewardExpForMelvator, rewardGameMoney, rewardMelvatorPoint, rewardItem, rewardMelvatorPointId);
			}

			if (hasMelvatorReward)
			{
				MelvatorModel melvator = Melvator.Farm.User.Instance.Qltons[melvatorObjectId];
				MelvatorWorkResultUI melvatorRewardUi = UIManager.Instance.Push<MelvatorWorkResultUI>();
				if (melvatorRewardUi != null) {
					melvatorRewardUi.Init(melvator.DataId, melvatorEarnExp, melvatorSpendEnergy, rewardExpForMelvatorEarn, melvatorReward);
				}
			}
		}

		public void OnShowGuide() {
			if (isComplete) {
				return;
			}

			UIManager.Instance.Open<AdvGuideUI>();
		}

		/// <summary>
		/// Refreshes the creature panel for the current selection and fills in the icons, "Lv. N
		/// Name" and the energy cost. The cost is looked up by both data id and level; with no
		/// match, the energy label keeps its old text.
		/// </summary>
		public void OnClickMelvator() {
			bool isMelvatorSelected = !string.IsNullOrEmpty(melvatorObjectId);

			SetContainerRewardMelvator(isMelvatorSelected);

			if (!isMelvatorSelected) {
				return;
			}

			MelvatorModel melvator = Melvator.Farm.User.Instance.Qltons[melvatorObjectId];
			UIHelper.SetFacilityIcon(IconMelvator, melvator.DataId, 1f);
			if (IconSelectedMelvator != null) {
				UIHelper.SetFacilityIcon(IconSelectedMelvator, melvator.DataId, 1f);
			}
			LabelMelvatorLevelName.text = string.Format("Lv. {0} {1}", melvator.Level, melvator.Name);

			QltonsData qd = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level);
			if (qd != null) {
				LabelMelvatorEnergy.text = string.Format("-{0}", qd.SpendEnergy);
			}
		}

		/// <summary>
		/// Ignored after completion, while visiting, or while a popup from this button is still
		/// open. The selector opens only when the creature factory exists and every order is
		/// completed; otherwise an explanation popup opens, and both popups report closing through
		/// CloseMelvatorUI.
		/// </summary>
		public void OnSelectMelvator() {
			if (isComplete || Melvator.Farm.User.Instance.IsVisiting || melvatorSelectBtnClicked) {
				return;
			}

			melvatorSelectBtnClicked = true;
			if (hasMelvatorHome == true && Farm.User.Instance.AdvQuest.IsCompletedAll()) {
				MelvatorSelectUI ui = UIManager.Instance.Open<MelvatorSelectUI>();
				if (ui != null) {
					ui.Show(SkillType.Adv, OnSelectMelvatorCallback, CloseMelvatorUI);
				}
			} else {
				MelvatorNoAdvUI ui = UIManager.Instance.Open<MelvatorNoAdvUI>();
				if (ui != null) {
					ui.Show(CloseMelvatorUI);
				}
			}
		}
 
		/// <summary>
		/// A selection can arrive before Start has finished, so the panel refresh is put off until
		/// isUILoaded is set.
		/// </summary>
		public void OnSelectMelvatorCallback(string objectId) {
			melvatorObjectId = objectId;
			if (isUILoaded) {
				OnClickMelvator();
			} else {
				StartCoroutine(WaitUILoadedCoroutine());
			}
		}

		/// <summary>
		/// Checks once per frame until the screen has loaded, then refreshes the creature panel.
		/// </summary>
		private IEnumerator WaitUILoadedCoroutine() {
			while (!isUILoaded) {
				yield return null;
			}

			OnClickMelvator();
		}

		public void OnDeselectMelvator() {
			if (isComplete || Melvator.Farm.User.Instance.IsVisiting) {
				return;
			}

			melvatorObjectId = string.Empty;

			OnClickMelvator();
		}

		/// <summary>
		/// Clears the open-popup flag before closing so the select button works again.
		/// </summary>
		public void CloseMelvatorUI(UIBase ui) {
			melvatorSelectBtnClicked = false;

			UIManager.Instance.Close(ui);
		}
	}

	// Visiting
	public class AdvMainUIHelperFriend : AdvMainUIHelper {
		public AdvMainUIHelperFriend(AdvMainUI ui, AdvInfo info) : base(ui, info) {
		}

		/// <summary>
		/// The visiting variant: it hides the owner's action buttons, shows a guide naming the
		/// visited friend, and keeps a countdown running.
		/// </summary>
		public override void onStart() {
			MainUI.SetBtnActive(false);

			MainUI.SetContainerRewardGuideLabel(false);

			MainUI.InitItems();

			if (MainUI.InfoGuideLabel != null) {
				UILabel label = MainUI.InfoGuideLabel.GetComponent<UILabel>();
				if (label != null) {
					label.text = L.Format("Adv.Main.Visiting", Farm.User.Instance.VisitingUser.Info.Name);
				}
			}

			MainUI.StartCoroutine(QuestTimerCoroutine());
		}
		
		/// <summary>
		/// Counts down from the quest start using the DurationTime setting, which defaults to 36000
		/// in the same units as Timer.GetTimestamp, and updates the label once per second. For
		/// example, 1000 units after the start it shows 35000. When the time runs out it calls
		/// OnClose, which does nothing if the quest is already complete.
		/// </summary>
		IEnumerator QuestTimerCoroutine() {
			int durationTime = SettingData.GetSettingValueAsInteger("DurationTime", 36000);
			long questStartedAt = Melvator.Farm.User.Instance.CurrentFarmUser.AdvQuest.StartedAt;
			
			while (true) {
				long now = Melvator.Util.Timer.GetTimestamp();
				long elapsed = now - questStartedAt;
				long remains = durationTime - elapsed;
				if (remains <= 0) {
					break;
				}
				
				MainUI.UpdateTime(remains);
				
				yield return new WaitForSeconds(1f);
			}
			
			MainUI.OnClose();
		}

		/// <summary>
		/// Completed orders cannot be selected. An unhelped order shows the visitor's delivery
		/// panel, and an already helped order shows its reward details.
		/// </summary>
		public override void onSelect(int index, bool isHelpCompleted) {
			if (info.Orders[index].IsCompleted) {
				return;
			}

			if (!info.IsHelpedSlot(index)) {
				MainUI.SetContainerVisitingSelect(index, info.Orders[index]);
			} else {
				MainUI.SetContainerRewardEachInfo(index, info.Orders[index]);
			}
		}

		/// <summary>
		/// Visitors cannot request help or finish the quest, so these overrides do nothing.
		/// </summary>
		public override void onHelp(int selectedIndex) {
			
		}

		public override void onComplete() {
			
		}

		/// <summary>
		/// Runs on CoroutineManager rather than on the screen, so the request keeps going if this
		/// screen's object is disabled or closed.
		/// </summary>
		public override void onPartlyCompleteCallback(Dictionary<string, int> material) {
			CoroutineManager.Instance.StartCoroutine(PartlyCompleteCoroutine(material));
		}
		
		IEnumerator PartlyCompleteCoroutine(Dictionary<string, int> material) {
			// The selected index is captured once so the success handler updates the slot that was
			// sent, even if the selection changes during the request.
			int selectedIndex = MainUI.SelectedIndex;

			UIManager.Instance.ShowIndicator();
			
			string friendUserId = Farm.User.Instance.VisitingUserId;
			int advId = info.AdvId;
			
			AdvPartlyCompleteAction action = new AdvPartlyCompleteAction(Farm.User.Instance.Context, selectedIndex, friendUserId, advId, material);
			action.GameObject = MainUI.gameObject;
			ActionHelper<ResponseAdvQuest> helper = new ActionHelper<ResponseAdvQuest>(action, false, false);
			yield return helper.StartCoroutine(
				(response) => {	// success
					// On success, it removes the friend's matching help request, refreshes their
					// help state, and marks the slot as just completed before showing the helper
					// details.
					string helpParamValue = string.Format("{0}:{1}", advId, selectedIndex);
					
					var found = Melvator.Farm.User.Instance.VisitingUserReceivedHelpRequest.Find(x => {
						return x.HelpRequestType == HelpRequestType.Adventure && x.HelpParamValue == helpParamValue;
					});
					if (found != null) {
						Melvator.Farm.User.Instance.VisitingUserReceivedHelpRequest.Remove(found);
					}
					
					Melvator.Farm.User.Instance.RefreshHelpState(friendUserId);
					
					MainUI.SetSlotInfo(selectedIndex, false, true);
					MainUI.SetContainerRewardHelpedInfo(info.Orders[selectedIndex], selectedIndex);
					
					// 액션의 Success 에서 barn에 넣었으므로
					Melvator.Util.StaticObjects.Instance.IsExpWithdrawStarted = true;
					// The farm is paused while the level-up and experience display are handled.
					Melvator.Util.StaticObjects.Instance.IsFarmPaused = true;
					
					CommonHelper.ShowLevelUp();
					
					// Offer 갯수 텍스트 갱신
					OfferNoticeCanvas offerNoticeCanvas = UIManager.Instance.Get<OfferNoticeCanvas>();
					if (offerNoticeCanvas != null) {
						offerNoticeCanvas.SetOfferCount();
					}
					
					Melvator.UI.Screen.FarmUI.Instance.FindAllExpText(false);
					Melvator.UI.Screen.FarmUI.Instance.FindAllCountdownText();
					User.Instance.DispatchMessage(Define.Success);
					
					UIManager.Instance.HideIndicator();
					return true;
				},
				(response) => {	// failure
					// On failure, only the indicator is hidden; the slot and the help request stay
					// as they were.
					UIManager.Instance.HideIndicator();
					return false;
				},
				false
			);
		}
	}
}
