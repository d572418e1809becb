/*
 * Drives the panel shown while visiting another farm: profile and level, follow state, the
 * happy-seconds bar and touch count, a warning dialog and the help-request buttons. Init must run
 * for each visit. It hides the panel when not visiting, fills the labels and computes hasProgress,
 * then refreshes the follow state, which in turn runs the happy-seconds refresh, and starts the
 * blink coroutine. The HappySecondsAdded event is subscribed in Start and removed in OnDestroy,
 * and it re-runs that same refresh. The hasProgress flag is shared state: CheckHasProgress sets
 * it, and both the tutorial branch of the refresh and the warning dialog read it.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Melvator.Farm;
using Melvator.GameEvent;
using Melvator.Types;
using Melvator.UnityUtils;
using Melvator.Util;
using Melvator.Struct;
using Melvator.Model;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Schema;
using Melvator.Tutorial;
using Melvator.UI.Large;
using System;
using Melvator.UI.small;
using Melvator.Network.Data;

namespace Melvator.UI.Screen
{
    public class FriendFarmUI : MonoBehaviour
    {
        public GameObject ProfileObject;
        public UILabel labelLevel;
        public UILabel labelName;
        public UILabel labelFollowInfo;
        public UILabel labelTouchCount;
        public GameObject happySecondsBar;
        public UILabel labelHappySecondsInfo;
        public UILabel labelHappySecondsWarning;
        public UILabel labelHappySecondsCountUnit;
        public UILabel labelSeconds;
        public GameObject FriendMenuBg;
        public UnityEngine.GameObject IconHappySecondsOn;
        public UnityEngine.GameObject IconHappySecondsOff;
        public UnityEngine.GameObject BtnFollow;
        public UnityEngine.GameObject BtnUnfollow;
        public UnityEngine.GameObject BtnFollowUnfollow;
        public UILabel LabelFollowUnfollow;
        public UnityEngine.GameObject BtnGift;
        public UnityEngine.GameObject LabelFake;
        public GameObject EventNewYearModule;
        public GameObject homeBtnEffect;
        public GameObject barEffect;
        public GameObject BtnHelpAirship;
        public GameObject BtnHelpTree;
        public GameObject BtnHelpNpcQuest;

        /// <summary>
        /// Set by CheckHasProgress when any facility in User.Instance.Facility has a build or
        /// production in progress.
        /// </summary>
        bool hasProgress = false;
        /// <summary>
        /// Becomes true once any happy seconds exist; the blink coroutine checks it before each
        /// label change and exits when it is set.
        /// </summary>
        bool stopBlink = false;

        public void Init()
        {

            if (!User.Instance.IsVisiting)
            {
                gameObject.SetActive(false);
                return;
            }
            else
            {
                gameObject.SetActive(true);
            }

            if (BtnGift != null)
            {
                // When SystemOption.IsForAppleReview is set, the gift button is hidden and
                // LabelFake is shown in its place; otherwise the reverse.
                BtnGift.SetActive(!SystemOption.IsForAppleReview);
            }

            if (LabelFake != null)
            {
                LabelFake.SetActive(SystemOption.IsForAppleReview);
            }

            UserSchema user = User.Instance.VisitingUser;

            Profile.SetProfile(this, ProfileObject, (string)user.Info.ProfileUrl, user.UserId);
            
            labelName.text = L.Format("FarmName", user.Info.Name);
            labelLevel.text = user.Info.Level.ToString();

            if (homeBtnEffect != null)
            {
                // Both effects start hidden on each visit; OnHappySecondsAdded turns them on only
                // when the total happy seconds are positive.
                homeBtnEffect.SetActive(false);
            }

            if (barEffect != null)
            {
                barEffect.SetActive(false);
            }

            // Must run before OnToggleFriend, because that method calls OnHappySecondsAdded, whose
            // tutorial branch reads hasProgress.
            CheckHasProgress();

            OnToggleFriend();

            // StartCoroutine runs the body up to its first yield at once. If the refresh above
            // already set stopBlink, the coroutine ends immediately; stopBlink is cleared only
            // after that.
            StartCoroutine(BlinkTouchDeco());
            stopBlink = false;

            if (EventNewYearModule != null)
            {
                EventNewYearModule.SetActive(Melvator.Farm.User.Instance.EventState.IsOpenEvent(Melvator.Types.EventType.NewYear));
            }

            if (null != labelHappySecondsCountUnit)
            {
                // Formats the unit text with an empty argument, so the label shows only the unit
                // wording.
                labelHappySecondsCountUnit.text = L.Format("Unit.Times", string.Empty);
            }

            if (FriendMenuBg != null)
            {
                FriendMenuBg.SetActive(!User.Instance.IsVisitingNpc);
            }

            // Forcing the flag to false before toggling means each visit starts with the
            // indicators shown and the "off" icon active; the toggle then leaves the flag true.
            isHappySecondsProfileShowOn = false;
            ToggleHappySecondsProfile();

            CheckBtnHelpAdvAvailable();
            CheckBtnHelpTreeAvailable();
            CheckBtnHelpNpcQuestAvailable();
        }

        void Start()
        {
            GameEvent.GameEvent.HappySecondsAdded += OnHappySecondsAdded;
        }

        void OnDestroy()
        {
            GameEvent.GameEvent.HappySecondsAdded -= OnHappySecondsAdded;
        }

        public void OnToggleFriend()
        {
            // The visited farm counts as a friend when its user id is in the player's Follows
            // list.
            bool isFriend = User.Instance.Follows.Contains(User.Instance.VisitingUserId);

            BtnFollow.SetActive(!isFriend);
            // On NPC farms the unfollow button never shows, even when the NPC is followed.
            BtnUnfollow.SetActive(isFriend && !User.Instance.IsVisitingNpc);
            labelFollowInfo.gameObject.SetActive(isFriend);

            if (User.Instance.Follows.Contains(User.Instance.VisitingUserId))
            {
                LabelFollowUnfollow.text = L.Get("Btn.Unfollow");
                labelFollowInfo.text = L.Format("FriendFarm.Follow", User.Instance.VisitingUser.Info.Name);

                // Refreshes the touch count for the visited user, then runs the happy-seconds
                // refresh directly; that handler ignores its null sender and args.
                HappySecondsObject.Instance.UpdateTouchCount(User.Instance.VisitingUserId);
                this.OnHappySecondsAdded(null, null);
            }
            else
            {
                LabelFollowUnfollow.text = L.Get("Btn.Follow");

                // When the visited user is not followed, the happy-seconds bar and touch count are
                // hidden. The happy-seconds refresh is not run on this path.
                happySecondsBar.SetActive(false);
                labelTouchCount.gameObject.SetActive(false);
            }

            // On NPC farms the follow/unfollow button is disabled and tinted to half brightness;
            // otherwise it is enabled and drawn in white.
            BtnFollowUnfollow.GetComponent<UIButton>().enabled = !User.Instance.IsVisitingNpc;
            BtnFollowUnfollow.GetComponent<UISprite>().color = (!User.Instance.IsVisitingNpc
                ? new Color(1f, 1f, 1f)
                : new Color(0.5f, 0.5f, 0.5f));
        }

        /// <summary>
        /// Refreshes the touch count, seconds label, bar visibility, effects and info/warning
        /// labels from HappySecondsObject and the local user's HappySeconds. For example, when the
        /// level is at or above UnlockLevel but TouchRemains is 0 and total seconds is 0, the bar
        /// is hidden and the touch count stays visible.
        /// </summary>
        public void OnHappySecondsAdded(System.Object sender, CommonEventArgs args)
        {
            var instance = HappySecondsObject.Instance;

            labelTouchCount.text = instance.TouchRemains.ToString();

            int totalSeconds = HappySecondsHelper.GetTotalSeconds(Farm.User.Instance.HappySeconds);

            // Any positive total stops the blink so the coroutine no longer overwrites
            // labelSeconds.
            if (totalSeconds > 0)
            {
                stopBlink = true;
            }

            labelSeconds.text = string.Format("{0}{1}", totalSeconds, L.Get("Time.Sec"));

            // Unlock is judged by the local player's level, not the visited user's.
            bool hasUnlockHappy = (int)(Farm.User.Instance.Info.Level) >= HappySecondsHelper.UnlockLevel;
            happySecondsBar.SetActive(hasUnlockHappy);
            labelTouchCount.gameObject.SetActive(hasUnlockHappy);

            if (instance.TouchRemains == 0 && totalSeconds == 0)
            {
                happySecondsBar.SetActive(false);
            }

            if (totalSeconds > 0)
            {
                if (homeBtnEffect != null)
                {
                    homeBtnEffect.SetActive(true);
                }

                if (barEffect != null)
                {
                    barEffect.SetActive(true);
                }

                // This method only ever sets the flag to true; it is never reset here.
                VisitClouds.HasHappySeconds = true;
            }

            // During the tutorial, hasProgress chooses between the info label and the warning
            // label. Outside the tutorial, the info label is always shown and the warning label
            // hidden.
            if (Tutorial.Tutorial.Instance.IsEnable())
            {
                if (null != labelHappySecondsInfo)
                {
                    labelHappySecondsInfo.gameObject.SetActive(hasProgress);
                }

                if (null != labelHappySecondsWarning)
                {
                    labelHappySecondsWarning.gameObject.SetActive(!hasProgress);
                }
            }
            else
            {
                if (null != labelHappySecondsInfo)
                {
                    labelHappySecondsInfo.gameObject.SetActive(true);
                }

                if (null != labelHappySecondsWarning)
                {
                    labelHappySecondsWarning.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Alternates labelSeconds between the touch-deco prompt and a zero-seconds text every 2
        /// seconds. stopBlink is checked before each write, so a stop set during a wait takes
        /// effect before the next change.
        /// </summary>
        IEnumerator BlinkTouchDeco()
        {
            while (true)
            {
                if (stopBlink == true)
                {
                    break;
                }

                labelSeconds.text = L.Get("Label.TouchDeco");

                yield return new WaitForSeconds(2f);

                if (stopBlink == true)
                {
                    break;
                }

                labelSeconds.text = string.Format("0{0}", L.Get("Time.Sec"));

                yield return new WaitForSeconds(2f);
            }
        }

        public void OnNextFriend()
        {
            FriendVisitHelper.Visit(FriendVisitHelper.NextUid);
        }

        /// <summary>
        /// The first loop checks build state for every facility. The second loop looks up each
        /// facility's constant data and checks the production state matching its type; facilities
        /// with no data, and types outside those listed, are skipped. Both loops stop at the first
        /// in-progress match.
        /// </summary>
        public void CheckHasProgress()
        {
            hasProgress = false;

            foreach (KeyValuePair<string, FacilityModel> pair in Melvator.Farm.User.Instance.Facility)
            {
                if (pair.Value.GetBuildState() == FacilityState.InProgress)
                {
                    hasProgress = true;
                    break;
                }
            }

            FacilityData facilityData;

            foreach (KeyValuePair<string, FacilityModel> pair2 in User.Instance.Facility)
            {
                if (!ConstData.Instance.Facility.TryGetValue(pair2.Value.DataId, out facilityData)) 
                {
                    continue;
                }

                if (facilityData.Type == FacilityType.Field)
                {
                    if (pair2.Value.GetFieldState() == FacilityState.InProgress)
                    {
                        hasProgress = true;
                        break;
                    }
 
                }
                else if (facilityData.Type == FacilityType.Factory)
                {
                    if (pair2.Value.GetFactoryState(User.Instance) == FacilityState.InProgress)
                    {
                        hasProgress = true;
                        break;
                    }
                }
                else if (facilityData.Type == FacilityType.Livestock)
                {
                    if (pair2.Value.GetLivestockState() == FacilityState.InProgress)
                    {
                        hasProgress = true;
                        break;
                    }
                }
                else if (facilityData.Type == FacilityType.FruitTree || facilityData.Type == FacilityType.FruitBush)
                {
                    if (pair2.Value.GetFruitTreeState() == FacilityState.InProgress)
                    {
                        hasProgress = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the storage warehouse exists and holds fewer items than its
        /// level's capacity plus any expansion. For example, with capacity 100 and expansion 20, a
        /// count of 119 gives true and 120 gives false.
        /// </summary>
        public bool CheckHasStorage()
        {
            if ( User.Instance.Warehouse.ContainsKey( Define.StorageId ) )
            {
                WarehouseModel model = User.Instance.Warehouse[ Define.StorageId ];

                WarehouseSettingData settingData = ConstData.Instance.WarehouseSetting.Find(
                    p => p.FacilityId == Define.StorageId && p.Level == model.Level );

                int expand = 0;

                if ( null != User.Instance.WarehouseExpand )
                {
                    // TryGetValue leaves expand at 0 when no expansion is recorded for the
                    // storage, so the base capacity alone applies.
                    User.Instance.WarehouseExpand.TryGetValue( Define.StorageId, out expand );
                }

                return ( model.GetTotalCount() < ( settingData.Capacity + expand ) );
            }
            return false;
        }

        /// <summary>
        /// Builds the dialog body from the no-progress and no-storage messages, placing a blank
        /// line between them when both apply. The dialog is shown even when neither applies and the
        /// body is empty.
        /// </summary>
        public void OnHappySecondsWarning()
        {
            StringBuilder sb = new StringBuilder();

            bool hasStorage = CheckHasStorage();

            if (!hasProgress)
            {
                sb.AppendLine( L.Get( "Msg.HappySecondsNoEffect" ) );
            }

            if (!hasProgress && !hasStorage)
            {
                sb.AppendLine( string.Empty );
            }

            if (!hasStorage)
            {
                sb.AppendLine( L.Get( "Msg.HappySecondsNoStorage" ) );
            }

            CommonUI.Show( L.Get( "Title.Warning" ), sb.ToString() );
        }
	
		public void OnShowPlayerInfo()
		{
			var user = Farm.User.Instance;
			// Only real visited users have player info; the method returns early for NPC farms and
			// when not visiting.
			if ( !user.IsVisiting || user.IsVisitingNpc ) return;
			
			UserPartInfo userPartInfo = null;
			if ( user.VisitingUserInfo.ContainsKey( user.VisitingUserId ) )
			{
				userPartInfo = user.VisitingUserInfo[ user.VisitingUserId ];
			}
			else
			{
				// When no cached info exists for the visited id, the info is built from
				// CurrentFarmUser instead.
				userPartInfo = new UserPartInfo( user.CurrentFarmUser, true );
			}
			
            PlayerInfoUI.Show(userPartInfo);
		}

        /// <summary>
        /// Holds the opposite of the state last applied. When it is false, the next toggle shows
        /// the indicators and the "off" icon; when it is true, the next toggle hides the indicators
        /// and shows the "on" icon.
        /// </summary>
        bool isHappySecondsProfileShowOn = false;
        public void ToggleHappySecondsProfile()
        {
            // Uses the shared list without a null check; HappySecondsIndicator.Clear creates the
            // list when it is missing.
            var list = StaticObjects.Instance.HappySecondsIndicatorList;
            for (int i = 0; i < list.Count; i++)
            {
                list[i].gameObject.SetActive(!isHappySecondsProfileShowOn);
            }

            if (IconHappySecondsOn != null)
            {
                IconHappySecondsOn.SetActive(isHappySecondsProfileShowOn);
            }

            if (IconHappySecondsOff != null)
            {
                IconHappySecondsOff.SetActive(!isHappySecondsProfileShowOn);
            }

            isHappySecondsProfileShowOn = !isHappySecondsProfileShowOn;
        }

        public void OnClickBtnHelpAirship()
        {
            if (!User.Instance.IsVisiting)
            {
                return;
            }
            
            // Acts only on an adventure help request that has no UserId set; the adventure UI
            // opens only when the visited user has an AdvQuest.
            var help = User.Instance.VisitingUserReceivedHelpRequest.Find(x => x.HelpRequestType == HelpRequestType.Adventure && x.UserId == null);
            
            if (help == null)
            {
                return;
            }
            
            if (User.Instance.VisitingUser.AdvQuest != null)
            {
                UIManager.Instance.Open<Large.AdvMainUI>();
            }
        }

        public void OnClickBtnHelpTree()
        {
            if (!User.Instance.IsVisiting)
            {
                return;
            }

            var help = User.Instance.VisitingUserReceivedHelpRequest.Find(x => x.HelpRequestType == HelpRequestType.Tree && x.UserId == null);

            if (help == null)
            {
                return;
            }

            // Moves the camera to the first terrain facility whose ObjectId matches the request's
            // HelpParamValue. Nothing happens when no facility matches.
            foreach (KeyValuePair<string, Facility> facilityPair in Farm.Farm.Instance.Terrain.Facilities)
            {
                if (facilityPair.Value.ObjectId != help.HelpParamValue)
                {
                    continue;
                }

                MainCamera.Instance.MoveTo(facilityPair.Value.transform.position, 1f);
                return;
            }
        }

        public void OnClickBtnHelpNpcQuest()
        {
            if (!User.Instance.IsVisiting)
            {
                return;
            }

            var help = User.Instance.VisitingUserReceivedHelpRequest.Find(x => x.HelpRequestType == HelpRequestType.NpcQuest && x.UserId == null);

            if (help == null)
            {
                return;
            }

            if (User.Instance.VisitingUser.NpcQuest != null)
            {
                // The NPC quest UI opens only when a matching open request exists and the visited
                // user has an NpcQuest.
                UIManager.Instance.Open<Large.NpcQuestUI>();
            }
        }

        public void CheckBtnHelpAdvAvailable()
        {
            // The airship button is visible only when a request list exists and holds an adventure
            // request with no UserId.
            bool visible = User.Instance.VisitingUserReceivedHelpRequest != null && User.Instance.VisitingUserReceivedHelpRequest.Find(x => x.HelpRequestType == HelpRequestType.Adventure && x.UserId == null) != null;
            BtnHelpAirship.SetActive(visible);
        }

        public void CheckBtnHelpTreeAvailable()
        {
            // The tree button starts hidden. It is shown for the first tree request whose facility
            // is disabled, at or above its max fruit-tree level and has received no help yet.
            BtnHelpTree.SetActive(false);

            var list = User.Instance.VisitingUserReceivedHelpRequest != null ? User.Instance.VisitingUserReceivedHelpRequest.FindAll(x => x.HelpRequestType == HelpRequestType.Tree && x.UserId == null) : null;
            if (list == null)
            {
                return;
            }

            foreach (var help in list)
            {
                // Requests that point to a facility the visited user does not own are skipped.
                if (!User.Instance.VisitingUser.Facility.ContainsKey(help.HelpParamValue))
                {
                    continue;
                }

                FacilityModel model = User.Instance.VisitingUser.Facility[help.HelpParamValue];
                
                if (model.GetFruitTreeState() == FacilityState.Disabled && model.Level >= model.GetFruitTreeMaxLevel() && model.HelpReceived <= 0)
                {
                    BtnHelpTree.SetActive(true);
                    break;
                }
            }
        }

        public void CheckBtnHelpNpcQuestAvailable()
        {
            bool visible = User.Instance.VisitingUserReceivedHelpRequest != null && User.Instance.VisitingUserReceivedHelpRequest.Find(x => x.HelpRequestType == HelpRequestType.NpcQuest && x.UserId == null) != null;
            BtnHelpNpcQuest.SetActive(visible);
        }
    }
}
