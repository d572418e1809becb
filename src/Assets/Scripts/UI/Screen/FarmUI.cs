/*
 * Builds and drives the farm screen's main overlay: the player status, menu, event buttons with
 * live countdowns, edit-mode controls, follow and unfollow while visiting, and the return-home
 * sequence. A lazily created singleton adds the preloaded prefab under the UI root and shares that
 * object through StaticObjects. Init and SetEventModules read the shared Farm.User and Farm.Farm
 * state to decide which widgets show, depending on whether the player is visiting another farm.
 * Server calls go through Action.ActionHelper coroutines whose callbacks update user data and
 * widgets. Countdown coroutines tick once a second until their event data disappears or runs out,
 * then re-run their setup method to hide the widget.
 */
using Holoville.HOTween;
using Melvator.Struct;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Screen {
    public class FarmUI : MonoBehaviour {
        /// <summary>
        /// Cached component of the preloaded overlay; it stays null until the Instance getter first
        /// finds a UIRoot.
        /// </summary>
        private static FarmUI _instance;
        public static FarmUI Instance {
            get {
                // The getter creates or activates the overlay only when nothing is cached. When
                // StaticObjects.UIRoot is null it does nothing and returns null.
                if (_instance == null) {
                    UIRoot root = StaticObjects.UIRoot;
                    if (null != root) {
                        // The prefab is instantiated only once and kept in
                        // StaticObjects.Instance.FarmUIPreload, so later lookups reuse that
                        // object.
                        if (StaticObjects.Instance.FarmUIPreload == null) {
                            GameObject obj = Resources.Load<GameObject>("Assets/FarmUIPreload");
                            // If the prefab can't be loaded, the user is logged out and a
                            // component on a fresh, empty GameObject is returned instead. That
                            // component is not cached, so the next access tries loading again.
                            if (obj == null) {
                                Farm.User.Instance.Logout();
                                GameObject dummy = new GameObject();
                                return dummy.AddComponent<FarmUI>();
                            }

                            // NGUITools.AddChild parents the copy under the UI root, so it sits in
                            // the NGUI hierarchy.
                            StaticObjects.Instance.FarmUIPreload = NGUITools.AddChild(root.gameObject, obj);
                        }

                        GameObject farmUI = StaticObjects.Instance.FarmUIPreload;
                        farmUI.name = "FarmUI";
                        // The preloaded object may be inactive, so it is renamed and switched on
                        // before its component is cached.
                        farmUI.SetActive(true);
                        _instance = farmUI.GetComponent<FarmUI>();
                    }
                }

                return _instance;
            }
        }

        public UserStateUI userState;
        public FriendFarmUI friendState;
        public StorageGaugeUI storageGauge;

        public UIToggle menu;
        public FarmBottomUI bottom;
        public UIButton HomeButton;
        public HomeContainer homeContainer;
        public GameObject friendContainer;

        public GameObject recommendIcon;
        public UILabel recommendLabel;
        public GameObject cashDiscountIcon;
        public UILabel cashDiscountLabel;
        public GameObject BtnCashShopEvent;
        public UILabel LabelCashShopEvent;

        public QuestListUI questList;
        public TweenTransform questListTween;

        public GameObject BtnShopOrigin;
        public GameObject BtnDecoOrigin;

        public GameObject WorldBtn;
        public GameObject newMenu;
        public GameObject newCollection;
        public GameObject newFriend;
        public GameObject newBoard;
        public GameObject newGift;
        public UILabel LabelNewFriend;
        public UILabel LabelNewBoard;
        public UILabel LabelNewGift;
        public GameObject PageForGlobal;
        public GameObject BtnShowOtherCurrency;
        public FarmShopBalloon Tooltip;

        public UIGrid EventGrid;
        public GameObject EventModule;
        public GameObject EventCowork;
        public UILabel LabelEventCowork;
        public GameObject EventNewYearModule;
        public GameObject EventFriendInviteModule;
        public GameObject EventArborDay;
        public GameObject EventWeekly;
        public UILabel WeeklyTimeLabel;
        public GameObject EventNewbie;
        public UILabel NewbieTimeLabel;

        public GameObject EditModeIndicator;
        public GameObject BtnEditModeOff;
        public GameObject BtnDecoStoreAll;
        public GameObject BtnLandScapeMode;
        public GameObject BtnLandScapeModeUp;
        public GameObject BtnFloorMode;
        public GameObject BtnFloorModeUp;
        public EditSubModeUI EditSubModeUI;

        public TweenPosition ContainerNoticeTweener;
        public UILabel LabelNotice;

        public GameObject LoginRewardUIBtn;

        public bool IsCashUsageAlerted;

        public bool WaitToggleFollow;

        /// <summary>
        /// Badge background widths chosen by the length of the count text: index 0 for one digit, 1
        /// for two, 2 for "99+".
        /// </summary>
        private readonly System.Collections.Generic.List<int> newCountBgSize = new System.Collections.Generic.List<int>() {30, 40, 50};

        /// <summary>
        /// Minimum gap in seconds between two floating messages, or between two notice-button
        /// clicks.
        /// </summary>
        private readonly float floatingMessageTime = 1.0f;
        /// <summary>
        /// Starting at -1 lets the first message through, because Time.time - (-1) is at least 1.
        /// </summary>
        private float messageShownTime = -1;

        private float messageButtonClickTime;

        /// <summary>
        /// Last notice text shown; SetNoticeMsg compares against it to tell whether the banner must
        /// slide in or out.
        /// </summary>
        private string noticeMsg = string.Empty;

        /// <summary>
        /// Coroutines started by name can be stopped by the same name, so each restart replaces the
        /// running countdown instead of adding a second one.
        /// </summary>
        private readonly string CashShopEventCoroutineFunction = "CashShopEventCoroutine";
        private readonly string CashDiscountCoroutineFunction = "CashDiscountCoroutine";

        /// <summary>
        /// Configures the overlay for the current farm: own farm or a visited one. Home, shop,
        /// event and login-reward widgets are hidden while visiting, and the friend container is
        /// shown instead.
        /// </summary>
        public void Init()
        {
            UIHelper.ChangeFont(gameObject);
            if (!SystemOption.IsDisableVersionStrDisplay)
            {
                VersionView.Create();
            }

            var isEditMode = Farm.Farm.Instance.EditModeMgr.IsOnEditMode();

            userState.Refresh();
            homeContainer.gameObject.SetActive(!Farm.User.Instance.IsVisiting);
            userState.level.SetActive(!Farm.User.Instance.IsVisiting);
            bottom.btnShop.SetActive(!Farm.User.Instance.IsVisiting);
            // The deco buttons need both conditions: the player is on their own farm and edit mode
            // is already on.
            bottom.btnDeco.SetActive(!Farm.User.Instance.IsVisiting && isEditMode);
            homeContainer.BtnDeco.SetActive(!Farm.User.Instance.IsVisiting && isEditMode);
            EventModule.SetActive(!Farm.User.Instance.IsVisiting);
            if (EventNewYearModule != null)
            {
                EventNewYearModule.SetActive(!Farm.User.Instance.IsVisiting);
            }

            EventFriendInviteModule.SetActive(!Farm.User.Instance.IsVisiting);
            if (EventArborDay != null)
            {
                EventArborDay.SetActive(!Farm.User.Instance.IsVisiting);
            }

            if (EventWeekly != null)
            {
                EventWeekly.SetActive(!Farm.User.Instance.IsVisiting);
            }

            friendContainer.SetActive(Farm.User.Instance.IsVisiting);
            if (LoginRewardUIBtn != null)
            {
                LoginRewardUIBtn.SetActive(!Farm.User.Instance.IsVisiting);
            }

            CheckWorldButton();

            if (null != friendState)
            {
                friendState.Init();
            }

            // On the own farm the fade has no delay and the event, menu badge and unlock state are
            // set up here. When visiting, these steps are skipped.
            if (!Farm.User.Instance.IsVisiting)
            {
                var alpha = GetComponent<TweenAlpha>();
                alpha.delay = 0;
                SetEventModules();
                InitNewMenu();
                CheckUnlockMenu();
            }
            else
            {
                // While visiting, the panel starts fully transparent and fades in after a 3 second
                // delay.
                var panel = GetComponent<UIPanel>();
                panel.alpha = 0;

                var alpha = GetComponent<TweenAlpha>();
                alpha.delay = 3.0f;
                alpha.ResetToBeginning();
                alpha.PlayForward();
            }

            // The global page object appears only for the two global deploy targets.
            if (PageForGlobal != null)
            {
                PageForGlobal.SetActive(Version.DeployTarget == Types.DeployTarget.PRODUCTION_GLOBAL_PUB ||
                                        Version.DeployTarget == Types.DeployTarget.QA_GLOBAL_PUB);
            }
        }

        /// <summary>
        /// Recomputes which event buttons show and restarts their countdowns. It does nothing while
        /// visiting, because Init has already hidden these modules.
        /// </summary>
        public void SetEventModules()
        {
            if (Farm.User.Instance.IsVisiting)
            {
                return;
            }

            SetLoginRewardBtn();

            SetWeeklyEvent();

            SetNewbieQuest();

            this.SetEventHarvest();

            this.SetEventCowork();

            // The event board is covered when either the harvest or the cowork event is in any
            // state other than None. Its animation is played only when one of them is in Main.
            if (Farm.User.Instance.CurrentHarvest != null || Farm.User.Instance.CurrentCowork != null)
            {
                bool isMain = Farm.User.Instance.HarvestInfo.State == EventState.Main ||
                              Farm.User.Instance.EventCoworkInfo.State == EventState.Main;
                bool isCover = Farm.User.Instance.HarvestInfo.State != EventState.None ||
                               Farm.User.Instance.EventCoworkInfo.State != EventState.None;
                Farm.Farm.Instance.EventBoard.SetCover(isCover || isMain);
                Farm.Farm.Instance.EventBoard.UpdateEventAni(isMain);
            }

            // These modules are switched again from the server's open-event list, overriding the
            // plain not-visiting values set in Init.
            var eventState = Farm.User.Instance.EventState;
            if (EventNewYearModule != null)
            {
                EventNewYearModule.SetActive(eventState.IsOpenEvent(Types.EventType.NewYear));
            }

            if (EventFriendInviteModule != null)
            {
                EventFriendInviteModule.SetActive(eventState.IsOpenEvent(Types.EventType.FriendInvite));
            }

            if (EventArborDay != null)
            {
                EventArborDay.SetActive(eventState.IsOpenEvent(Types.EventType.EventArborDay));
            }

            InitCashShopEvent();

            // Repositioning waits a frame inside EventGridReposition so the SetActive changes
            // above are applied before the grid lays out.
            StartCoroutine(this.EventGridReposition());
        }

        /// <summary>
        /// The harvest module shows only when a current harvest exists and its state is Main.
        /// </summary>
        private void SetEventHarvest()
        {
            bool isFlag = Farm.User.Instance.CurrentHarvest != null &&
                          Farm.User.Instance.HarvestInfo.State == EventState.Main;
            this.EventModule.SetActive(isFlag);
        }

        /// <summary>
        /// Cowork uses the same rule as harvest. Its label shows the total EP percent, for example
        /// 37 becomes "37%".
        /// </summary>
        private void SetEventCowork()
        {
            var isFlag = Farm.User.Instance.CurrentCowork != null &&
                         Farm.User.Instance.EventCoworkInfo.State == EventState.Main;
            if (this.EventCowork != null)
            {
                this.EventCowork.SetActive(isFlag);
            }

            if (this.LabelEventCowork != null)
            {
                this.LabelEventCowork.text =
                    string.Format("{0}%", Farm.User.Instance.EventCoworkTotalEPPercent);
            }
        }

        /// <summary>
        /// The button shows only when the tutorial allows input, no monthly reward is pending, and
        /// the per-user, per-day PlayerPrefs flag is still at its default of 0.
        /// </summary>
        private void SetLoginRewardBtn()
        {
            if (LoginRewardUIBtn != null)
            {
                LoginRewardUIBtn.SetActive(Tutorial.Tutorial.Instance.IsEnable() &&
                                           !Farm.User.Instance.HasLoginMonthlyReward &&
                                           PlayerPrefs.GetInt(string.Format("{0}.LoginMonthly.{1}",
                                                   Farm.User.Instance.UserId, Farm.User.Instance.LastRefreshedDay),
                                               0) == 0);
            }
        }

        /// <summary>
        /// Shows the player's level, exp and money again after they changed outside the usual events.
        /// </summary>
        public void FindAllExpText(bool isIncrease)
        {
            this.userState.Refresh();
        }

        /// <summary>
        /// Starts the event modules' remaining-time labels again.
        /// </summary>
        public void FindAllCountdownText()
        {
            // Rebuilds every event module, and so restarts the weekly and newbie timers along with
            // the cash-shop countdown.
            this.SetEventModules();
        }

        /// <summary>
        /// The remaining time is EndAt minus the current timestamp. For example, EndAt 1000 at now
        /// 400 leaves 600 and shows the button, while now 1200 gives -200 and hides it.
        /// </summary>
        public void SetWeeklyEvent()
        {
            EventQuestWeeklyInfo info = Farm.User.Instance.EventQuestWeekly;
            int remainTime = -1;
            if (info != null)
            {
                long now = Util.Timer.GetTimestamp();
                remainTime = (int)(info.EndAt - now);
            }

            // With no weekly info, remainTime stays -1, so the flag is false even before the null
            // check.
            bool isFlag = info != null && !info.RewardReceived && remainTime >= 0;
            if (EventWeekly != null)
            {
                EventWeekly.SetActive(isFlag);
                if (isFlag)
                {
                    // The timer starts only when the button is actually shown.
                    StartCoroutine(EventQuestWeeklyTimer());
                }
            }
        }

        private void SetNewbieQuest()
        {
            EventNewbieInfo info = Farm.User.Instance.EventNewbie;
            bool isFlag = info != null && !info.IsCompleted;
            if (EventNewbie != null)
            {
                EventNewbie.SetActive(isFlag);
                if (isFlag)
                {
                    StartCoroutine(NewbieQuestTimer());
                }
            }
        }

        /// <summary>
        /// Copies the shared remaining-time string into the label every second while weekly data
        /// exists. Once the data is cleared, it calls SetWeeklyEvent, which then hides the button.
        /// </summary>
        private System.Collections.IEnumerator EventQuestWeeklyTimer()
        {
            Farm.User user = Farm.User.Instance;
            Util.CoroutineManager coroutineManager = Util.CoroutineManager.Instance;
            while (user.EventQuestWeekly != null)
            {
                if (WeeklyTimeLabel != null)
                {
                    WeeklyTimeLabel.text = StaticObjects.Instance.EventQuestWeeklyRemainTimeStr;
                }

                yield return new WaitForSeconds(1.0f);
            }

            SetWeeklyEvent();
        }

        /// <summary>
        /// Works like the weekly timer, but is driven by EventNewbie. When that becomes null,
        /// SetNewbieQuest hides the button.
        /// </summary>
        private System.Collections.IEnumerator NewbieQuestTimer()
        {
            Farm.User user = Farm.User.Instance;
            while (user.EventNewbie != null)
            {
                if (NewbieTimeLabel != null)
                {
                    NewbieTimeLabel.text = StaticObjects.Instance.EventNewbieRemainTimeStr;
                }

                yield return new WaitForSeconds(1.0f);
            }

            SetNewbieQuest();
        }

        /// <summary>
        /// Ignores the tap once the newbie event is gone or completed.
        /// </summary>
        public void OpenNewbieQuest()
        {
            if (Farm.User.Instance.EventNewbie == null || Farm.User.Instance.EventNewbie.IsCompleted)
            {
                return;
            }

            UIManager.Instance.Open<Large.EventNewbieUI>();
        }

        public void OpenEventQuestWeekly()
        {
            if (Farm.User.Instance.EventQuestWeekly == null)
            {
                return;
            }

            UIManager.Instance.Open<Large.EventQuestWeeklyUI>();
        }

        /// <summary>
        /// Skipping one frame lets Unity apply the pending SetActive changes on the grid's
        /// children, so Reposition only lays out the visible modules.
        /// </summary>
        private System.Collections.IEnumerator EventGridReposition()
        {
            yield return null;
            this.EventGrid.Reposition();
            yield return null;
        }

        /// <summary>
        /// Fades the overlay in (true) or out (false) through its TweenAlpha. On the own farm, the
        /// happy-seconds indicators fade in step with it. Fading out also closes the bottom panel
        /// and hides the MelvatorUI.
        /// </summary>
        public void Activation(bool newFlag)
        {
            var tweenAlpha = Instance.GetComponent<TweenAlpha>();
            tweenAlpha.delay = 0;
            if (newFlag)
            {
                tweenAlpha.PlayForward();

                if (!Farm.User.Instance.IsVisiting)
                {
                    // Entries in the shared indicator list can be destroyed objects, so null
                    // entries are skipped.
                    foreach (var indicator in StaticObjects.Instance.HappySecondsIndicatorList)
                    {
                        if (indicator == null)
                        {
                            continue;
                        }

                        var indicatorTween = indicator.GetComponent<TweenAlpha>();
                        indicatorTween.PlayForward();
                    }
                }
            }
            else
            {
                tweenAlpha.PlayReverse();
                bottom.Hide();

                if (!Farm.User.Instance.IsVisiting)
                {
                    foreach (var indicator in StaticObjects.Instance.HappySecondsIndicatorList)
                    {
                        if (indicator == null)
                        {
                            continue;
                        }

                        var indicatorTween = indicator.GetComponent<TweenAlpha>();
                        indicatorTween.PlayReverse();
                    }
                }
            }

            if (!newFlag)
            {
                MelvatorUI.Instance.HideWithTween();
            }
        }

        /// <summary>
        /// Floating UI is hidden first so it doesn't cover the shop panel that opens at the bottom.
        /// </summary>
        public void ShowShop(Data.ShopType shopType)
        {
            FloatingUI.FloatingUI.Instance.HideAll();
            bottom.ShowShop(shopType);
        }

        public void ShowDeco(int tab)
        {
            FloatingUI.FloatingUI.Instance.HideAll();
            bottom.ShowDeco(tab);
        }

        /// <summary>
        /// Setting the toggle to false collapses the menu before the bottom panel is hidden.
        /// </summary>
        public void Hide()
        {
            menu.value = false;
            bottom.Hide();
        }


        public void SetVisibleUIForBuildState(bool isvisible)
        {
            if (null != homeContainer)
            {
                homeContainer.gameObject.SetActive(isvisible);
            }

            if (null != WorldBtn)
            {
                WorldBtn.SetActive(isvisible);
            }
        }

        /// <summary>
        /// Clicks are ignored while the tutorial blocks input, or within one second of the last
        /// accepted click. For example, an accepted click at 10.0 s blocks one at 10.5 s but allows
        /// one at 11.0 s.
        /// </summary>
        public void OnClickMessage()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this) || Time.time - messageButtonClickTime < floatingMessageTime)
            {
                return;
            }

            messageButtonClickTime = Time.time;

            // The popup event name is built from the deploy target name in lower case.
            string eventName = string.Format("qltonk_{0}_notice", Version.DeployTarget.ToString().ToLower());
            IgaworksUnity.IgaworksUnityWrapper.LiveOps.showPopUp(eventName);
        }

        public void OnClickEvent()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            Farm.Farm.Instance.EventBoard.OnClick();
        }

        public void OnClickEventNewYear()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            UIManager.Instance.Open<Large.EventNewYearUI>();
        }

        public void OnClickEventArborDay()
        {
            // The player's id is appended as a user_id query parameter to the configured page URL.
            string url = SystemOption.ArborDayEventPageUrl;
            string openUrl = string.Format("{0}?user_id={1}", url, Farm.User.Instance.UserId);
            Application.OpenURL(openUrl);
        }

        public void OnClickEventFriendInvite()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            UIManager.Instance.Open<Large.EventFriendInviteUI>();
        }

        public void OnClickWorld()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            // Follow features need the player's level to reach the FollowUnlockLevel setting,
            // which defaults to 0 when unset. For example, an unlock level of 10 blocks a level 7
            // player.
            int unlockLevel = Data.SettingData.GetSettingValueAsInteger("FollowUnlockLevel", 0);
            if (unlockLevel > (int)Farm.User.Instance.Info.Level)
            {
                return;
            }

            UIManager.Instance.Open<Large.FriendsUI>();
        }

        /// <summary>
        /// Leaving is blocked during the happy-seconds tutorial step until that step is finished.
        /// The moving flag is set before the reload coroutine starts.
        /// </summary>
        public void OnClickHome()
        {
            if (Tutorial.Tutorial.Instance.CurrentStep == TutorialStep.HappySeconds &&
                !Tutorial.Tutorial.Instance.IsFinishedHappySeconds)
            {
                return;
            }

            Farm.Farm.Instance.IsMovingToOtherFarm = true;
            StartCoroutine(ReturnToHome());
        }

        /// <summary>
        /// Reloads the player's own farm behind the cloud transition and moves the loading
        /// percentage from 10 to 100 as it goes. The home button stays disabled for the whole
        /// sequence so the reload can't start twice.
        /// </summary>
        private System.Collections.IEnumerator ReturnToHome()
        {
            HomeButton.enabled = false;

            // Clearing the visiting id comes first, so later steps treat the farm as the player's
            // own.
            Farm.User.Instance.VisitingUserId = string.Empty;

            VisitClouds.Create();
            VisitClouds.Close(true);

            VisitClouds.ShowTip();
            VisitClouds.SetActiveLoadingPercent(true);
            yield return new WaitForSeconds(1);
            VisitClouds.ProgressLoadingPercent(10);

            // The roadside shop indicator turns on if any shop slot is sold; the scan stops at the
            // first one.
            bool soldButNotGatheredExist = false;
            if (Farm.User.Instance.UserShop != null)
            {
                foreach (var slot in Farm.User.Instance.UserShop)
                {
                    if (slot.Value.IsSold)
                    {
                        soldButNotGatheredExist = true;
                        break;
                    }
                }
            }

            VisitClouds.ProgressLoadingPercent(20);

            Farm.Farm.Instance.RoadsideShop.GetComponent<Farm.UIFacility>()
                .SetActiveIndicator(soldButNotGatheredExist);

            VisitClouds.ProgressLoadingPercent(30);
            // The visited farm's objects are removed and the switch event is raised before
            // own-farm objects are rendered; the coroutine waits for rendering to finish before
            // Load.
            Farm.Farm.Instance.RemoveObjects();

            VisitClouds.ProgressLoadingPercent(35);
            GameEvent.GameEvent.OnSwitchFarm();

            VisitClouds.ProgressLoadingPercent(50);
            yield return StartCoroutine(Farm.Farm.Instance.RenderObjects(false));

            VisitClouds.ProgressLoadingPercent(100);
            Farm.Farm.Instance.Load();

            UnityUtils.BatchObjectManager.Instance.RemoveMaterialPackList();
            HomeButton.enabled = true;
        }

        /// <summary>
        /// Moves the grid between two heights. Any y below -0.6 (the hidden -0.8 position) raises
        /// it to -0.02, and anything else lowers it to -0.8.
        /// </summary>
        public void OnToggleFarmGrid()
        {
            GameObject Grid = Farm.Farm.Instance.Grid;
            if (null == Grid)
            {
                return;
            }

            var v = Grid.transform.localPosition;
            if (Grid.transform.localPosition.y < -0.6f)
            {
                Grid.transform.localPosition = new Vector3(v.x, -0.02f, v.z);
            }
            else
            {
                Grid.transform.localPosition = new Vector3(v.x, -0.8f, v.z);
            }
        }

        /// <summary>
        /// Ignored during the first farm load or when the tutorial blocks input. Otherwise floating
        /// UI and the bottom panel are closed first.
        /// </summary>
        public void OnToggleMenu()
        {
            if (Farm.Farm.Instance.IsFirstLoad)
            {
                return;
            }

            if (!Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            FloatingUI.FloatingUI.Instance.HideAll();
            bottom.Hide();

            // While menu.value is true the "new" badge and the happy-seconds receive-all button
            // are hidden. Otherwise the badge is recomputed from its sub-badges and the button is
            // shown.
            if (menu.value)
            {
                newMenu.SetActive(false);

                if (null != StaticObjects.Instance.HappySecondsReceiveAllButton)
                {
                    StaticObjects.Instance.HappySecondsReceiveAllButton.Hide();
                }
            }
            else
            {
                CheckNewMenu();

                if (null != StaticObjects.Instance.HappySecondsReceiveAllButton)
                {
                    StaticObjects.Instance.HappySecondsReceiveAllButton.Show();
                }
            }
        }

        /// <summary>
        /// Clears all sub-badges, then restores the gift count and board flag from PlayerPrefs. The
        /// top badge is computed last, so it reflects the restored values.
        /// </summary>
        private void InitNewMenu()
        {
            newCollection.SetActive(false);
            newBoard.SetActive(false);
            newFriend.SetActive(false);
            newGift.SetActive(false);
            SetMenuNewCount(false, newGift, LabelNewGift, PlayerPrefs.GetInt("GiftBoxNewCount", 0));
            // The board badge flag is read from a per-user key; any stored count above 0 turns it
            // on.
            this.SetMenuNew(PlayerPrefs.GetInt(string.Format("{0}.{1}", Farm.User.Instance.UserId, "PrivateBoardNewCount"), 0) > 0, this.newBoard);

            this.CheckUISystemOption();
            this.CheckNewMenu();
        }

        public void CheckMenu()
        {
            this.CheckUnlockMenu();
            this.CheckWorldButton();
        }

        /// <summary>
        /// Greys out and disables the button holding the board badge while the player is below
        /// FollowUnlockLevel. The color uses 0.5 on the RGB channels for a grey tint. It does
        /// nothing if the board badge isn't assigned.
        /// </summary>
        public void CheckUnlockMenu()
        {
            if (this.newBoard == null)
            {
                return;
            }

            var unlockLevel = Data.SettingData.GetSettingValueAsInteger("FollowUnlockLevel", 0);
            var alpha = unlockLevel > (int)Farm.User.Instance.Info.Level ? 0.5f : 1.0f;
            var unlocked = unlockLevel <= (int)Farm.User.Instance.Info.Level;
            var sprite = this.newBoard.GetComponentInParent<UISprite>();
            if (sprite != null)
            {
                sprite.color = new Color(alpha, alpha, alpha);
            }

            var button = this.newBoard.GetComponentInParent<UIButton>();
            if (button != null)
            {
                button.enabled = unlocked;
            }
        }

        /// <summary>
        /// Unlike CheckUnlockMenu, the world button is dimmed through the alpha channel (0.5)
        /// rather than the RGB channels. It also assumes WorldBtn has both a UISprite and a
        /// UIButton.
        /// </summary>
        public void CheckWorldButton()
        {
            var unlockLevel = Data.SettingData.GetSettingValueAsInteger("FollowUnlockLevel", 0);
            if (unlockLevel > (int)Farm.User.Instance.Info.Level)
            {
                this.WorldBtn.GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                this.WorldBtn.GetComponent<UIButton>().enabled = false;
            }
            else
            {
                this.WorldBtn.GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1f);
                this.WorldBtn.GetComponent<UIButton>().enabled = true;
            }
        }

        /// <summary>
        /// Debug and coupon buttons are looked up by child name under the menu's SubMenu and shown
        /// according to SystemOption flags. Any that are missing are skipped.
        /// </summary>
        private void CheckUISystemOption()
        {
            // MainMenu
            var submenu = this.menu.transform.Find("SubMenu");
            if (null != submenu)
            {
                var btn = submenu.Find("BtnCheat");
                if (null != btn)
                {
                    btn.gameObject.SetActive(SystemOption.EnableCheatView);
                }

                var btnDeco = submenu.Find("BtnCheatDeco");
                if (null != btnDeco)
                {
                    btnDeco.gameObject.SetActive(SystemOption.EnableSubCheatView);
                }

                var btnCoupon = submenu.Find("BtnCoupon");
                if (null != btnCoupon)
                {
                    btnCoupon.gameObject.SetActive(SystemOption.EnableSubCheatView);
                }

                var btnGrid = submenu.Find("BtnGrid");
                if (null != btnGrid)
                {
                    btnGrid.gameObject.SetActive(SystemOption.EnableSubCheatView);
                }
            }

            // The cash add button is a sibling of the cash label and is hidden when purchases are
            // closed.
            var parent = this.userState.labelCash.transform.parent;
            var btnAddCash = parent.Find("BtnAdd");
            if (null != btnAddCash)
            {
                btnAddCash.gameObject.SetActive(!SystemOption.IsPurchaseClosed);
            }
        }

        /// <summary>
        /// The top menu badge is on when the board or gift sub-badge is active. The collection and
        /// friend badges don't count here.
        /// </summary>
        private void CheckNewMenu()
        {
            var flag = this.newBoard.activeSelf || this.newGift.activeSelf;
            this.newMenu.SetActive(flag);
        }

        public void OnMenuSettings()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            UIManager.Instance.Open<Large.OptionUI>();
        }

        public void OnMenuMemo()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            newCollection.SetActive(false);
            CheckNewMenu();
        }

        /// <summary>
        /// Uses the same level gate as OnClickWorld. The friend badge is cleared only after the
        /// screen has opened.
        /// </summary>
        public void OnMenuFriends()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            int unlockLevel = Data.SettingData.GetSettingValueAsInteger("FollowUnlockLevel", 0);
            if (unlockLevel > (int)Farm.User.Instance.Info.Level)
            {
                return;
            }

            UIManager.Instance.Open<Large.FriendsUI>();
            newFriend.SetActive(false);

            CheckNewMenu();
        }

        /// <summary>
        /// Opening the board resets the stored per-user board count to 0 and saves it, so
        /// InitNewMenu won't show the badge again.
        /// </summary>
        public void OnMenuBoard()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            var unlockLevel = Data.SettingData.GetSettingValueAsInteger("FollowUnlockLevel", 0);
            if (unlockLevel > (int)Farm.User.Instance.Info.Level)
            {
                return;
            }

            UIManager.Instance.Open<Large.BoardUI>();
            newBoard.SetActive(false);

            PlayerPrefs.SetInt(string.Format("{0}.{1}", Farm.User.Instance.UserId, "PrivateBoardNewCount"), 0);
            PlayerPrefs.Save();

            CheckNewMenu();
        }

        /// <summary>
        /// Opens the gift box and writes 0 to a per-user gift count key before recomputing the top
        /// badge.
        /// </summary>
        public void OnMenuGift()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            UIManager.Instance.Open<Large.GiftBoxUI>();
            newGift.SetActive(false);

            string key = string.Format("{0}:GiftBoxNewCount", Farm.User.Instance.UserId);
            PlayerPrefs.SetInt(key, 0);
            PlayerPrefs.Save();

            CheckNewMenu();
        }

        public void OnMenuCheat()
        {
            UIManager.Instance.Open<Large.CheatUI>();
        }

        public void OnMenuCheatDeco()
        {
            UIManager.Instance.Open<Large.CheatDecoUI>();
        }

        /// <summary>
        /// Limits messages to one per second, shared by all callers. The message is the localized
        /// key formatted with the unlock level.
        /// </summary>
        private void ShowFloatingMessage(string key, int unlockLevel)
        {
            float now = Time.time;
            if (now - messageShownTime < floatingMessageTime)
            {
                return;
            }

            messageShownTime = now;
            FloatingMessage.Create(L.Format(key, unlockLevel));
        }

        /// <summary>
        /// Shows the poll button only on the own farm, when a poll URL is set, the open level is
        /// positive, and the player's level has reached it.
        /// </summary>
        public void ActivePollBtn()
        {
            if (Farm.User.Instance.IsVisiting)
            {
                return;
            }

            if (string.IsNullOrEmpty(SystemOption.CBTPollURL))
            {
                return;
            }

            if (SystemOption.CBTPollOpenLevel <= 0 || SystemOption.CBTPollOpenLevel > (int)Farm.User.Instance.Info.Level)
            {
                return;
            }

            var farmUI = FarmUI.Instance;
            var transform = farmUI.transform.Find("BtnCBTPoll");
            if (null == transform)
            {
                return;
            }

            transform.gameObject.SetActive(true);
        }

        /// <summary>
        /// Repeats the same URL and level checks before the confirm dialog opens. The URL itself is
        /// opened only in CBTPoll_OK.
        /// </summary>
        public void OpenCBTPoll()
        {
            if (string.IsNullOrEmpty(SystemOption.CBTPollURL))
            {
                return;
            }

            if (SystemOption.CBTPollOpenLevel <= 0 || SystemOption.CBTPollOpenLevel > (int)Farm.User.Instance.Info.Level)
            {
                return;
            }

            var alert = UIManager.Instance.Open<small.ConfirmUI>();
            if (null == alert)
            {
                return;
            }

            alert.okCallback = new EventDelegate(CBTPoll_OK);
            alert.Text = L.Get("Confirm.SubmitPoll.Msg");
        }

        private void CBTPoll_OK()
        {
            if (!string.IsNullOrEmpty(SystemOption.CBTPollURL))
            {
                Application.OpenURL(SystemOption.CBTPollURL);
            }
        }

        public void OnFriendToggle(GameObject go)
        {
        }

        /// <summary>
        /// On a visited farm the button acts as a toggle based on whether the visiting user is
        /// already followed. NPC farms are ignored.
        /// </summary>
        public void OnFriendToggleFollow()
        {
            if (Farm.User.Instance.IsVisitingNpc)
            {
                return;
            }

            if (Farm.User.Instance.Follows.Contains(Farm.User.Instance.VisitingUserId))
            {
                // Unfollowing is refused while the happy-seconds object still has touches counted.
                if (Helper.HappySecondsObject.Instance.TouchCount > 0)
                {
                    small.CommonUI.Show(L.Get("Title.Unfollow"), L.Get("Error.UnfollowHappySeconds"));
                    return;
                }

                Sound.SoundManager.Instance.PlaySound("se158_ss_unfollow.ogg", Sound.SoundType.E_EFFECT_TYPE);
                var confirmUI = UIManager.Instance.Open<small.ConfirmUI2>();
                if (confirmUI != null)
                {
                    confirmUI.okCallback = new EventDelegate(Unfollow);
                    confirmUI.SetText(L.Get("Title.Unfollow"), L.Get("Text.Unfollow"));
                    confirmUI.SetBtnText(L.Get("Btn.RequestStop"), L.Get("Btn.Cancel"));
                }
            }
            else
            {
                // The follow cap is parsed from the SocialMaxFollowCount setting, and int.Parse
                // throws if that value isn't numeric. At or above the cap, an alert links to the
                // follow list instead of following.
                int maxFollowCount = int.Parse(Data.ConstData.Instance.Setting["SocialMaxFollowCount"].Value);

                if (Farm.User.Instance.Follows.Count >= maxFollowCount)
                {
                    small.AlertUI alert = UIManager.Instance.Open<small.AlertUI>();
                    if (alert != null)
                    {
                        alert.Show(L.Get("FollowMaxError"), new EventDelegate(ShowFollowList));
                    }

                    return;
                }

                Sound.SoundManager.Instance.PlaySound("se157_ss_follow.ogg", Sound.SoundType.E_EFFECT_TYPE);
                var confirmUI = UIManager.Instance.Open<small.ConfirmUI2>();
                if (confirmUI != null)
                {
                    confirmUI.okCallback = new EventDelegate(Follow);
                    confirmUI.SetText(L.Get("Title.Follow"), L.Get("Text.Follow"));
                    confirmUI.SetBtnText(L.Get("Btn.Request"), L.Get("Btn.Cancel"));
                }
            }
        }

        public void OnFriendWorld()
        {
            UIManager.Instance.Open<Large.BoardUI>();
        }

        public void OnFriendGift()
        {
            UIManager.Instance.Open<Large.GiftSendUI>();
        }

        /// <summary>
        /// Shows the level-required tooltip only for the world and board buttons, matched by object
        /// name, when the player is below the unlock level.
        /// </summary>
        public void OnCheckUnlockLevel(GameObject obj)
        {
            int unlockLevel = 0;
            switch (obj.name)
            {
                case "BtnWorld":
                case "BtnBoard":
                {
                    unlockLevel = Data.SettingData.GetSettingValueAsInteger("FollowUnlockLevel", 0);

                    if ((int)Farm.User.Instance.Info.Level < unlockLevel)
                    {
                        this.ShowFloatingMessage("Tooltip.Open.RequireUserLevel", unlockLevel);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// WaitToggleFollow blocks a second request while one is in flight. OnToggleFriend clears
        /// it once the response arrives.
        /// </summary>
        private void Follow()
        {
            if (this.WaitToggleFollow)
            {
                return;
            }

            this.WaitToggleFollow = true;
            this.StartCoroutine(this.FollowAsync());
        }

        /// <summary>
        /// The same handler is passed as both callbacks, so success and error both go through
        /// OnToggleFriend. The loading indicator is hidden after the helper finishes.
        /// </summary>
        private System.Collections.IEnumerator FollowAsync()
        {
            UIManager.Instance.ShowIndicator();
            var helper = new Action.ActionHelper<Response.ResponseFollowChange>(new GameAction.Friend.FriendFollowAction(Farm.User.Instance.Context, Farm.User.Instance.VisitingUserId) { GameObject = this.gameObject });
            yield return helper.StartCoroutine(this.OnToggleFriend, this.OnToggleFriend);
            UIManager.Instance.HideIndicator();
        }

        private void Unfollow()
        {
            if (this.WaitToggleFollow)
            {
                return;
            }

            this.WaitToggleFollow = true;
            this.StartCoroutine(this.UnfollowAsync());
        }

        private System.Collections.IEnumerator UnfollowAsync()
        {
            UIManager.Instance.ShowIndicator();
            var helper = new Action.ActionHelper<Response.ResponseFollowChange>(new GameAction.Friend.FriendUnfollowAction(Farm.User.Instance.Context, Farm.User.Instance.VisitingUserId) { GameObject = this.gameObject });
            yield return helper.StartCoroutine(this.OnToggleFriend, this.OnToggleFriend);
            UIManager.Instance.HideIndicator();
        }

        /// <summary>
        /// Releases the follow guard first, so a failed request doesn't block later taps. Errors
        /// show a message and return true just like success does.
        /// </summary>
        private bool OnToggleFriend(Response.ResponseFollowChange response)
        {
            this.WaitToggleFollow = false;
            if (response.IsError())
            {
                if (response.Result == Types.ResultType.NotClearedHappySeconds)
                {
                    small.CommonUI.Show(string.Empty, L.Get("Error.UnfollowHappySeconds"));
                }
                else
                {
                    FloatingMessage.Create(response.Result);
                }

                return true;
            }

            var user = Farm.User.Instance;
            var id = response.UpdateFriendUserId;
            // Following creates the list if needed, adds the id only once and caches the returned
            // partial user info. Unfollowing removes the id if present.
            if (response.IsFollow)
            {
                if (!string.IsNullOrEmpty(id))
                {
                    if (user.Follows == null)
                    {
                        user.Follows = new System.Collections.Generic.List<string>();
                    }

                    if (!user.Follows.Contains(id))
                    {
                        user.Follows.Add(id);
                    }

                    if (response.UpdateUserPartInfo != null)
                    {
                        user.UserInfo[id] = response.UpdateUserPartInfo;
                    }
                }
            }
            else
            {
                if (user.Follows != null && user.Follows.Contains(id))
                {
                    user.Follows.Remove(id);
                }
            }

            // On a visited farm the happy-seconds state and recommend indicators are updated to
            // match the new follow state.
            if (user.IsVisiting)
            {
                Helper.HappySecondsObject.Instance.OnChangeFollow(response.IsFollow, id);
                HappySecondsRecommendIndicator.Instance.UpdateRecommendIndicators();
            }

            if (null != friendState)
            {
                friendState.OnToggleFriend();
            }

            return true;
        }

        private void ShowFollowList()
        {
            var friendsUI = UIManager.Instance.Open<Large.FriendsUI>();
            if (friendsUI != null)
            {
                friendsUI.ShowUnfollowMode();
            }
        }

        /// <summary>
        /// Counts of 0 or less change nothing. Above 99 the label reads "99+". Its length picks the
        /// badge width: "7" gives 30, "42" gives 40 and "99+" gives 50.
        /// </summary>
        public void SetMenuNewCount(bool setMenu, GameObject menu, UILabel label, int newCount)
        {
            if (newCount <= 0)
            {
                return;
            }

            if (setMenu)
            {
                this.newMenu.SetActive(true);
            }

            menu.SetActive(true);
            label.text = newCount > 99 ? "99+" : newCount.ToString();
            var setSize = this.newCountBgSize[label.text.Length - 1];
            menu.GetComponent<UISprite>().width = setSize;
        }

        /// <summary>
        /// Sets a sub-badge on or off. The top badge is only ever switched on here, never off;
        /// CheckNewMenu does that.
        /// </summary>
        public void SetMenuNew(bool flag, GameObject menu)
        {
            if (flag)
            {
                this.newMenu.SetActive(true);
            }

            menu.SetActive(flag);
        }

        public void InitCashShopEvent()
        {
            StopCoroutine(CashShopEventCoroutineFunction);
            StartCoroutine(CashShopEventCoroutineFunction);
        }

        /// <summary>
        /// Shows the cash-shop button only while the event is open, then updates its label each
        /// second with the time left until EndAt. The button is hidden once that reaches 0.
        /// </summary>
        private System.Collections.IEnumerator CashShopEventCoroutine()
        {
            var isOpen = Farm.User.Instance.EventState.IsOpenEvent(Types.EventType.CashShop);
            if (BtnCashShopEvent != null)
            {
                BtnCashShopEvent.SetActive(isOpen);
            }

            if (!isOpen)
            {
                yield break;
            }

            var cashShopEvent = Farm.User.Instance.EventState.GetOpenEvent(Types.EventType.CashShop);
            // The loop exits only through the remaining-time check; isOpen isn't read again inside
            // it.
            while (isOpen)
            {
                long now = Util.Timer.GetTimestamp();
                long remains = cashShopEvent.EndAt - now;
                if (remains <= 0)
                {
                    break;
                }

                if (LabelCashShopEvent != null)
                {
                    LabelCashShopEvent.text = Util.Timer.ToString(remains);
                }

                yield return new WaitForSeconds(1.0f);
            }

            if (BtnCashShopEvent != null)
            {
                BtnCashShopEvent.SetActive(false);
            }
        }

        public void OnCashShopEventBtn()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this) || !Farm.User.Instance.EventState.IsOpenEvent(Types.EventType.CashShop))
            {
                return;
            }

            UIManager.Instance.Open<Large.SpecialBonusUI>();
        }

        public void InitRecommend()
        {
        }

        /// <summary>
        /// Ignored while the tutorial blocks input. Otherwise the discount countdown is restarted
        /// by name, replacing any earlier one.
        /// </summary>
        public void InitCashDiscount()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            StopCoroutine(CashDiscountCoroutineFunction);
            StartCoroutine(CashDiscountCoroutineFunction);
        }

        /// <summary>
        /// Waits up to 60 one-second polls for the store product matching the discount, and stops
        /// early if the discount disappears or runs out. It then waits for any StoryUI to close,
        /// opens the popup if the discount asks for it, and shows a countdown until Remaining
        /// reaches 0.
        /// </summary>
        private System.Collections.IEnumerator CashDiscountCoroutine()
        {
            IAP.ProductInfo productInfo = null;
            for (int i = 0; i < 60; i++)
            {
                if (Farm.User.Instance.CashDiscount == null || Farm.User.Instance.CashDiscount.Remaining <= 0)
                {
                    yield break;
                }

                IAP.ProductManager.Instance.Products.TryGetValue(Farm.User.Instance.CashDiscount.ProductId, out productInfo);
                if (productInfo != null)
                {
                    break;
                }

                yield return new WaitForSeconds(1.0f);
            }

            // If no product was found after 60 polls, nothing is shown.
            if (productInfo == null)
            {
                yield break;
            }

            while (UIManager.Instance.IsOpened<StoryUI>())
            {
                yield return new WaitForSeconds(1.0f);
            }

            if (Farm.User.Instance.CashDiscount.Popup)
            {
                OnCashDiscountBtn();
            }

            if (cashDiscountIcon != null)
            {
                cashDiscountIcon.SetActive(true);
            }

            while (true)
            {
                CashDiscountInfo info = Farm.User.Instance.CashDiscount;
                if (info == null || info.Remaining <= 0)
                {
                    break;
                }

                if (cashDiscountLabel != null)
                {
                    cashDiscountLabel.text = Util.Timer.ToString(info.Remaining);
                }

                yield return new WaitForSeconds(1.0f);
            }

            if (cashDiscountIcon != null)
            {
                cashDiscountIcon.SetActive(false);
            }
        }

        public void OnCashDiscountBtn()
        {
            if (Farm.User.Instance.CashDiscount == null)
            {
                return;
            }

            UIManager.Instance.Open<small.CashDiscountUI>();
        }

        /// <summary>
        /// Both the tooltip title and its description key come from the pressed object's name. For
        /// example, an object named X gives the key "Item.X.DESC".
        /// </summary>
        public void OnPressCurrencyIcon(GameObject obj)
        {
            string name = obj.name;
            string desc = L.Get(string.Format("Item.{0}.DESC", name));

            Tooltip.SetTarget(obj, L.Item(name), desc);
        }

        public void OnPressDecoLimitIcon(GameObject obj)
        {
            string name = obj.name;
            string desc = L.Get(string.Format("{0}.Desc", name));

            Tooltip.SetTarget(obj, L.Get(name), desc);
        }

        public void OnPressMelvatorLimitIcon(GameObject obj)
        {
            Tooltip.SetTarget(obj, L.Get("Melvator.Limit.Title"), L.Get("Melvator.Limit.Desc"));
        }

        /// <summary>
        /// Matches on the object's lower-cased name, and "greenpoint" is checked before
        /// "happiness". A name containing neither shows no tooltip.
        /// </summary>
        public void OnPressDPIcon(GameObject obj)
        {
            string tooltipKey = string.Empty;
            string objName = obj.name.ToLower();
            if (objName.Contains("greenpoint"))
            {
                tooltipKey = "Tooltip.DP1";
            }
            else if (objName.Contains("happiness"))
            {
                tooltipKey = "Tooltip.DP2";
            }

            if (string.IsNullOrEmpty(tooltipKey))
            {
                return;
            }

            string desc = L.Get(string.Format("{0}.Desc", tooltipKey));
            Tooltip.SetTarget(obj, L.Get(tooltipKey), desc);
        }

        /// <summary>
        /// Passing a null target with the final flag set clears the tooltip.
        /// </summary>
        public void OnReleaseCurrencyIcon()
        {
            Tooltip.SetTarget(null, null, string.Empty, true);
        }

        /// <summary>
        /// Ignored with two or more touches down (for example a pinch), during lazy loading, or
        /// when the tutorial blocks input. isOnEditMode holds the state being switched to, not the
        /// current one.
        /// </summary>
        public void OnToggleEditMode()
        {
            if (Input.touchCount >= 2)
            {
                return;
            }

            if (!Tutorial.Tutorial.Instance.IsEnable(this) || Farm.Farm.Instance.isLazyLoading)
            {
                return;
            }

            var isOnEditMode = !Farm.Farm.Instance.EditModeMgr.IsOnEditMode();
            var edit = Farm.Farm.Instance.EditModeMgr;

            userState.gameObject.SetActive(!isOnEditMode);

            WorldBtn.SetActive(!isOnEditMode);
            menu.gameObject.SetActive(!isOnEditMode);

            homeContainer.BtnDeco.SetActive(isOnEditMode);
            bottom.btnDeco.SetActive(isOnEditMode);

            // Entering edit mode always starts in LandScape. Any running session is ended first,
            // so StartEditMode begins from an ended state.
            if (isOnEditMode)
            {
                if (edit.IsOnEditMode())
                {
                    edit.EndEditMode();
                }

                edit.StartEditMode();
                edit.ChangeMode(EditModeState.LandScape);
            }
            else
            {
                edit.EndEditMode();
            }

            if (EditModeIndicator != null)
            {
                EditModeIndicator.SetActive(isOnEditMode);
            }

            SetEditModeUI(isOnEditMode);
        }

        /// <summary>
        /// Enters edit mode if needed, hiding the same widgets as OnToggleEditMode, then switches
        /// to the mode matching the pressed button. Any other object leaves the mode unchanged.
        /// </summary>
        public void SelectEditModeState(GameObject obj)
        {
            var edit = Farm.Farm.Instance.EditModeMgr;
            if (!edit.IsOnEditMode())
            {
                userState.gameObject.SetActive(false);
                WorldBtn.SetActive(false);
                menu.gameObject.SetActive(false);

                edit.StartEditMode();
            }

            if (BtnLandScapeMode.Equals(obj))
            {
                edit.ChangeMode(EditModeState.LandScape);
            }
            else if (BtnFloorMode.Equals(obj))
            {
                edit.ChangeMode(EditModeState.Floor);
            }

            SetEditModeUI(true);
        }

        /// <summary>
        /// Each mode has a normal button and an "Up" button. The current mode shows its Up button,
        /// the other mode shows its normal one, and all of them are hidden when the edit UI is
        /// hidden.
        /// </summary>
        public void SetEditModeUI(bool isShowEditUI)
        {
            EditModeState curModeState = Farm.Farm.Instance.EditModeMgr.CurModeState;
            if (BtnEditModeOff != null)
            {
                BtnEditModeOff.SetActive(isShowEditUI);
            }

            if (BtnDecoStoreAll != null)
            {
                BtnDecoStoreAll.SetActive(isShowEditUI);
            }

            if (EditSubModeUI != null)
            {
                EditSubModeUI.gameObject.SetActive(isShowEditUI);
            }

            if (BtnFloorMode != null)
            {
                BtnFloorMode.SetActive(isShowEditUI && !(curModeState == EditModeState.Floor));
            }

            if (BtnFloorModeUp != null)
            {
                BtnFloorModeUp.SetActive(isShowEditUI && curModeState == EditModeState.Floor);
            }

            if (BtnLandScapeMode != null)
            {
                BtnLandScapeMode.SetActive(isShowEditUI && !(curModeState == EditModeState.LandScape));
            }

            if (BtnLandScapeModeUp != null)
            {
                BtnLandScapeModeUp.SetActive(isShowEditUI && curModeState == EditModeState.LandScape);
            }
        }

        /// <summary>
        /// Does the same button swap as SetEditModeUI without reading the manager's state. Any mode
        /// other than LandScape is treated as Floor.
        /// </summary>
        public void ActiveEditModeBtn(EditModeState activeMode)
        {
            if (activeMode == EditModeState.LandScape)
            {
                if (BtnLandScapeModeUp != null)
                    BtnLandScapeModeUp.SetActive(true);
                if (BtnLandScapeMode != null)
                    BtnLandScapeMode.SetActive(false);
                if (BtnFloorMode != null)
                    BtnFloorMode.SetActive(true);
                if (BtnFloorModeUp != null)
                    BtnFloorModeUp.SetActive(false);
            }
            else
            {
                if (BtnLandScapeModeUp != null)
                    BtnLandScapeModeUp.SetActive(false);
                if (BtnLandScapeMode != null)
                    BtnLandScapeMode.SetActive(true);
                if (BtnFloorMode != null)
                    BtnFloorMode.SetActive(false);
                if (BtnFloorModeUp != null)
                    BtnFloorModeUp.SetActive(true);
            }
        }

        public void OnDecoStoreAll()
        {
            var comfirmUI = UIManager.Instance.Open<small.ConfirmGeneralUI>();
            if (comfirmUI != null)
            {
                comfirmUI.Title = L.Get("StoreAll.Title");
                comfirmUI.Text = L.Get("StoreAll.Text");
                comfirmUI.OkText = L.Get("Btn.StoreAll");
                comfirmUI.OkCallback = new EventDelegate(this.DecoStoreAll);
            }
        }

        private void DecoStoreAll()
        {
            StartCoroutine(DecoStoreAllCoroutine());
        }

        /// <summary>
        /// Sends the store-all request, and in its response callback stores every deco on the
        /// terrain except SRare or Landmark decos that still have a time-reduce facility linked.
        /// The ids of those skipped decos go to the edit manager after the request coroutine ends.
        /// </summary>
        private System.Collections.IEnumerator DecoStoreAllCoroutine()
        {
            var inScreenFacility = new System.Collections.Generic.List<Transform>();
            var helper = new Action.ActionHelper<Response.ResponseBase>(new GameAction.Facility.FacilityStoreAllAction(Farm.User.Instance.Context) { GameObject = this.gameObject });
            var LandFailIdList = new System.Collections.Generic.List<string>();
            var removeFacilities = new System.Collections.Generic.List<Farm.Facility>();
            yield return helper.StartCoroutine(
            delegate(Response.ResponseBase response)
            {
                bool isLandFail = false;
                var removeFacilityIdList = new System.Collections.Generic.List<string>();
                foreach (var pair in Farm.Farm.Instance.Terrain.Facilities)
                {
                    Farm.Facility facility = pair.Value;
                    if (facility.Data.Type != Types.FacilityType.Deco)
                    {
                        continue;
                    }

                    // A protected deco linked to a time-reduce facility stays in place. Its id is
                    // recorded and the alert is shown later.
                    if (facility.Data.Rank == Data.Deco_Rank.SRare || facility.Data.DecoType == Types.DecoType.Landmark)
                    {
                        if (!string.IsNullOrEmpty(facility.Model.TimeReduceFacilityObjectId))
                        {
                            isLandFail = true;
                            LandFailIdList.Add(facility.ObjectId);
                            continue;
                        }
                    }

                    Farm.Deco deco = facility.GetComponent<Farm.Deco>();
                    if (deco != null)
                    {
                        deco.ClearButterfly();
                    }

                    removeFacilityIdList.Add(facility.ObjectId);
                    Farm.Farm.Instance.RemoveFacilityObject(facility.Model, facility.Data);
                    facility.Model.IsStored = true;

                    // The deco shrinks to zero over 0.4 s, and the counters for installed decos
                    // and DP each drop by one deco.
                    HOTween.To(facility.transform, 0.4f, "localScale", Vector3.zero, false, EaseType.EaseInCirc, 0f);
                    Instance.bottom.UpdateInstalledDeco(-1, facility.Data.DecoType);
                    Instance.bottom.UpdateDP(-1, facility.GetDP());
                    InScreenCheck(facility.transform, ref inScreenFacility);
                    removeFacilities.Add(facility);
                }

                // Terrain removal happens after the scan, so the facility collection being
                // enumerated isn't changed mid-loop. The two lists grow together, so index i
                // refers to the same facility in each.
                for (int i = removeFacilityIdList.Count - 1; i >= 0; i--)
                {
                    Farm.Facility facility = removeFacilities[i];
                    if (facility == null)
                    {
                        continue;
                    }

                    Farm.Farm.Instance.Terrain.RemoveFacility(facility.ObjectId, facility.Col, facility.Row);
                    // The destroy is delayed 0.4 s to match the shrink tween.
                    Destroy(facility.gameObject, 0.4f);
                }

                DecoStoreEffect(inScreenFacility);

                if (isLandFail)
                {
                    small.AlertUI alert = UIManager.Instance.Open<small.AlertUI>();
                    if (alert != null)
                    {
                        alert.Show(L.Get("Msg.StoreAllUsingSRare"));
                    }
                }
                // The shared fence list is cleared once all decos have been processed.
                StaticObjects.Instance.FenceList.Clear();
                return true;
            });
            Farm.Farm.Instance.EditModeMgr.OnDecoStoreAll(LandFailIdList);
        }

        /// <summary>
        /// Plays a world effect at each stored on-screen deco. If the deco button exists, it also
        /// plays a UI effect from the deco toward that button.
        /// </summary>
        private void DecoStoreEffect(System.Collections.Generic.List<Transform> inScreenFacility)
        {
            if (inScreenFacility.Count <= 0)
            {
                return;
            }

            for (var i = 0; i < inScreenFacility.Count; i++)
            {
                if (inScreenFacility[i] == null)
                {
                    continue;
                }

                Effect.Effect.Create("ID16.prefab", inScreenFacility[i].position);
                if (BtnDecoOrigin != null)
                {
                    Effect.UIEffect.Create("DecoStore", inScreenFacility[i].gameObject, BtnDecoOrigin);
                }
            }
        }

        /// <summary>
        /// Collects decos whose position falls within the camera viewport (0 to 1 on both axes).
        /// Collection stops once the list holds more than 4, so at most 5 effects play.
        /// </summary>
        private void InScreenCheck(Transform target, ref System.Collections.Generic.List<Transform> inScreenFacility)
        {
            if (inScreenFacility.Count > 4)
            {
                return;
            }

            Vector3 screenPos = Camera.main.WorldToViewportPoint(target.position);
            if (screenPos.x >= 0 && screenPos.x <= 1 && screenPos.y >= 0 && screenPos.y <= 1)
            {
                inScreenFacility.Add(target);
            }
        }

        /// <summary>
        /// The status panel stays active while its inner parts are hidden, and the home, world,
        /// shop and deco buttons are toggled directly.
        /// </summary>
        public void ScreenShotMode(bool active)
        {
            var visible = !active;
            userState.gameObject.SetActive(true);
            this.userState.ScreenShotModeVisible(visible);
            homeContainer.gameObject.SetActive(visible);
            WorldBtn.SetActive(visible);
            bottom.btnShop.SetActive(visible);
            bottom.btnDeco.SetActive(visible);
        }

        public void OnToggleScreenShot()
        {
            if (!Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            UIManager.Instance.Open<ScreenshotUI>();
        }

        /// <summary>
        /// Null is treated as empty, and an unchanged message is ignored. Going from empty to text
        /// slides the banner in; going to empty plays the slide in reverse; changing between two
        /// texts only updates the label.
        /// </summary>
        public void SetNoticeMsg(string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                msg = string.Empty;
            }

            if (this.ContainerNoticeTweener == null || this.noticeMsg == msg)
            {
                return;
            }

            LabelNotice.text = msg;
            if (string.IsNullOrEmpty(this.noticeMsg) && !string.IsNullOrEmpty(msg))
            {
                // The tween is rebased on the current position with the same travel distance. For
                // example, with from 100, to 40 and a current y of 90, it runs from 90 to 30.
                float diffY = ContainerNoticeTweener.from.y - ContainerNoticeTweener.to.y;
                float toPosY = ContainerNoticeTweener.gameObject.transform.localPosition.y;
                ContainerNoticeTweener.from.y = toPosY;
                ContainerNoticeTweener.to.y = toPosY - diffY;
                ContainerNoticeTweener.ResetToBeginning();
                ContainerNoticeTweener.PlayForward();
            }
            else if (string.IsNullOrEmpty(msg))
            {
                ContainerNoticeTweener.PlayReverse();
            }

            this.noticeMsg = msg;
        }

        /// <summary>
        /// Ignored in edit mode or when the tutorial blocks input, so back navigation can't bring
        /// these buttons back during editing.
        /// </summary>
        public void SetBtnsOnBack(bool active)
        {
            if (Farm.Farm.Instance.EditModeMgr.IsOnEditMode() || !Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            if (BtnShopOrigin != null)
            {
                BtnShopOrigin.SetActive(active);
            }

            if (BtnDecoOrigin != null)
            {
                BtnDecoOrigin.SetActive(active);
            }

            if (menu != null && menu.gameObject != null)
            {
                menu.gameObject.SetActive(active);
            }

            if (WorldBtn != null)
            {
                WorldBtn.SetActive(active);
            }
        }

        /// <summary>
        /// Requests the login reward, and on both success and failure hides the indicator and the
        /// reward button. On success it opens the monthly reward screen and chains the
        /// new/returned-user reward to that screen's button.
        /// </summary>
        public void OpenLoginRewardUI()
        {
            UIManager.Instance.ShowIndicator();
            GameAction.Login.LoginRewardGetAction action = new GameAction.Login.LoginRewardGetAction(Farm.User.Instance.Context);

            Action.ActionHelper<Response.ResponseBase> helper = new Action.ActionHelper<Response.ResponseBase>(action);
            helper.StartCoroutine(response =>
            {
                UIManager.Instance.HideIndicator();
                Large.LoginMonthlyRewardUI loginMonthlyRewardUI = UIManager.Instance.Open<Large.LoginMonthlyRewardUI>();
                if (loginMonthlyRewardUI != null)
                {
                    loginMonthlyRewardUI.BtnClick = new EventDelegate(OpenNewReturnedLoginRewardUI);
                }

                LoginRewardUIBtn.SetActive(false);
                return true;
            }, response =>
            {
                UIManager.Instance.HideIndicator();
                LoginRewardUIBtn.SetActive(false);
                return false;
            });
        }

        /// <summary>
        /// Pushes the new or returned user reward screen only if no login reward is pending and the
        /// per-user weekly flag for the last refreshed day is still 0. Normal users get nothing.
        /// </summary>
        private void OpenNewReturnedLoginRewardUI()
        {
            if (!Farm.User.Instance.HasLoginReward && PlayerPrefs.GetInt(string.Format("{0}.LoginWeekly.{1}",
                        Farm.User.Instance.UserId, Farm.User.Instance.LastRefreshedDay), 0) == 0)
            {
                switch (Farm.User.Instance.LoginRewardType)
                {
                    case Types.LoginRewardType.Normal:
                        break;
                    case Types.LoginRewardType.NewUser:
                    case Types.LoginRewardType.ReturnedUser:
                        UIManager.Instance.Push<small.LoginRewardForNewReturnedUserUI>();
                        break;
                }
            }
        }

        public void OnMenuFeedback()
        {
            // The contact URL from SystemOption is used as a format string and filled with the
            // extra parameter before it opens in the web view.
            StaticObjects.Instance.ShowWebView(string.Format(SystemOption.OptionContactURL,
                SystemOption.AllaviaParam));
        }

        public void OnMenuFanPage()
        {
            Application.OpenURL(SystemOption.FanPageURL);
        }
    }
}
