/*
 * Drives one entry in the friends list. Init fills the labels, profile image and background tint
 * from a UserPartInfo, then UpdateFollow rebuilds the action button for the panel's current mode.
 * In unfollow mode the button toggles follow state through FriendsUI coroutines; otherwise it
 * starts a visit to the friend's farm and closes the panel. The pressed flag blocks repeat clicks:
 * Callback clears it after a follow change, while after a visit it stays set until the next Init.
 * State read from User.Instance (Follows, Followers, VisitingUserId, help requests, HappySeconds
 * visits) decides which icons show.
 */
namespace Melvator.UI.Slot
{
    using Melvator.Data;
    using Melvator.Farm;
    using Melvator.GameEvent;
    using Melvator.Helper;
    using Melvator.Struct;
    using Melvator.UI;
    using Melvator.UI.Large;
    using Melvator.UI.small;
    using Melvator.UnityUtils;
    using Melvator.Util;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class FriendsSlot : MonoBehaviour
    {
        public UISprite profile;
        public UISprite profileBg;
        public UISprite bg;
        public GameObject NewIcon;
        public GameObject following;
        public GameObject help;
        public GameObject bothFollowing;
        public UILabel labelLevel;
        public UILabel labelName;
        public UILabel labelText;
        public UILabel labelTime;
        public UILabel labelBtn;
        public UIButton btn;
        private FriendsUI friendsUI;
        private string friendUid;
        /// <summary>
        /// Set when a follow or visit request starts; while it is true, ToggleFollow and Visit do
        /// nothing.
        /// </summary>
        private bool pressed;
        /// <summary>
        /// Copied from User.Instance.FriendNeedHelpRequest in Init and shown by the help icon only
        /// outside unfollow mode.
        /// </summary>
        private bool isNeedHelp;
        /// <summary>
        /// Tint for the background and profile frame of friends that HappySecondsHelper reports as
        /// already visited.
        /// </summary>
        private static readonly Color Gray = new Color(0.933f, 0.913f, 0.86f);

        /// <summary>
        /// Rebinds the slot to a friend and must run before any button is used, since ToggleFollow,
        /// Visit and UpdateFollow dereference friendsUI. Resetting pressed and isNeedHelp keeps a
        /// reused slot from carrying state over from its previous friend.
        /// </summary>
        public virtual void Init(FriendsUI friendsUI, UserPartInfo info, FriendsUITab currenttab)
        {
            this.friendsUI = friendsUI;
            this.friendUid = info.UserId;
            this.pressed = false;
            this.isNeedHelp = false;
            // Ids found in ConstData's FarmNpc table hide the time label; every other id shows it.
            if (ConstData.Instance.FarmNpc.ContainsKey(info.UserId))
            {
                this.labelTime.gameObject.SetActive(false);
            }
            else
            {
                this.labelTime.gameObject.SetActive(true);
            }
            if (null != this.NewIcon)
            {
                this.NewIcon.SetActive(false);
                // The NEW badge shows only on the Follower tab, and only for entries that the
                // static NewUserFollowerList contains.
                if ((currenttab == FriendsUITab.Follower) && ((FriendsUI.NewUserFollowerList != null) && FriendsUI.NewUserFollowerList.Contains(info)))
                {
                    this.NewIcon.SetActive(true);
                }
            }
            // A null or empty id takes the else branch: the labels read the localized Unknown text
            // and level 0, while the profile image and background tint keep whatever they held
            // before.
            if (!string.IsNullOrEmpty(info.UserId))
            {
                Profile.SetProfile(this, this.profile.gameObject, info.ProfileUrl, info.UserId, info.IsProvideUserInfo);
                this.labelName.text = info.Name;
                this.labelText.text = info.Comment;
                // Elapsed time since last login is the current timestamp minus LastLoginTime, cast
                // to int; for example, 1000 minus 400 passes 600 to Timer.ToString.
                this.labelTime.text = Timer.ToString((int) (Timer.GetTimestamp() - info.LastLoginTime));
                this.labelLevel.text = info.Level.ToString();
                Dictionary<string, bool> friendNeedHelpRequest = User.Instance.FriendNeedHelpRequest;
                // A missing dictionary or missing key leaves isNeedHelp false; a present key
                // copies its value, which may itself be false.
                if ((friendNeedHelpRequest != null) && friendNeedHelpRequest.ContainsKey(info.UserId))
                {
                    this.isNeedHelp = friendNeedHelpRequest[info.UserId];
                }
                // Unvisited friends are set back to white so that a reused slot drops an earlier
                // Gray tint.
                if (HappySecondsHelper.HasVisited(User.Instance.HappySeconds, this.friendUid))
                {
                    this.bg.color = Gray;
                    this.profileBg.color = Gray;
                }
                else
                {
                    this.bg.color = Color.white;
                    this.profileBg.color = Color.white;
                }
            }
            else
            {
                this.labelName.text = L.Get("Unknown", true);
                this.labelText.text = L.Get("Unknown", true);
                this.labelTime.text = L.Get("Unknown", true);
                this.labelLevel.text = "0";
            }
            // Runs in both branches, so the button and icons match the current mode even for
            // unknown users.
            this.UpdateFollow();
        }

        /// <summary>
        /// Unfollows when the id is non-empty and already in User.Instance.Follows, and follows
        /// otherwise. The FriendsUI coroutine runs on this component with Callback as its
        /// completion hook.
        /// </summary>
        public void ToggleFollow()
        {
            if (!this.pressed)
            {
                this.pressed = true;
                bool isToggle = User.Instance.Follows.Contains(this.friendUid) && !string.IsNullOrEmpty(this.friendUid);
                if (isToggle)
                {
                    base.StartCoroutine(this.friendsUI.Unfollow(this.friendUid, new EventDelegate(new EventDelegate.Callback(this.Callback))));
                }
                else
                {
                    base.StartCoroutine(this.friendsUI.Follow(this.friendUid, new EventDelegate(new EventDelegate.Callback(this.Callback))));
                }
            }
        }

        /// <summary>
        /// Does nothing when this friend's farm is already being visited or a request is pending.
        /// Otherwise it starts the visit through FriendVisitHelper and closes the friends panel.
        /// </summary>
        public void Visit()
        {
            if (User.Instance.VisitingUserId != this.friendUid)
            {
                if (!this.pressed)
                {
                    this.pressed = true;
                    FriendVisitHelper.Visit(this.friendUid);
                    UIManager.Instance.Close(this.friendsUI, string.Empty);
                }
            }
        }

        /// <summary>
        /// Completion hook for Follow and Unfollow: unlocks the slot and redraws the follow state
        /// from the updated Follows set.
        /// </summary>
        public void Callback()
        {
            this.pressed = false;
            this.UpdateFollow();
        }

        /// <summary>
        /// Resets the following, bothFollowing and help icons and the button's click handlers, then
        /// rebuilds them for the current mode. Clearing onClick first keeps handlers from piling
        /// up, because every Init and Callback adds one more delegate. Each widget is null-checked
        /// so a prefab may leave any of them out, but friendsUI must be set.
        /// </summary>
        private void UpdateFollow()
        {
            bool isfollow = (User.Instance.Follows != null) && User.Instance.Follows.Contains(this.friendUid);
            if (this.following != null)
            {
                this.following.SetActive(isfollow);
            }
            if (this.bothFollowing != null)
            {
                this.bothFollowing.SetActive(false);
            }
            if (this.help != null)
            {
                this.help.SetActive(false);
            }
            if (this.btn != null)
            {
                this.btn.onClick.Clear();
            }
            // In unfollow mode a mutual follow shows bothFollowing, and the button label names the
            // action a click will take, for example Unfollow when the friend is already followed.
            if (this.friendsUI.UnfollowMode)
            {
                bool isfollower = (User.Instance.Followers != null) && User.Instance.Followers.Contains(this.friendUid);
                if (this.bothFollowing != null)
                {
                    this.bothFollowing.SetActive(isfollow && isfollower);
                }
                // NPC entries lose both the button and its label in this mode.
                bool flag3 = ConstData.Instance.FarmNpc.ContainsKey(this.friendUid);
                if (this.btn != null)
                {
                    this.btn.gameObject.SetActive(!flag3);
                    this.btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.ToggleFollow)));
                }
                if (this.labelBtn != null)
                {
                    this.labelBtn.gameObject.SetActive(!flag3);
                    this.labelBtn.text = isfollow ? L.Get("Btn.Unfollow", true) : L.Get("Btn.Follow", true);
                }
            }
            else
            {
                // In visit mode the help icon reflects isNeedHelp, and the button is disabled with
                // the dimmed outline when this friend is the one already being visited.
                if (this.help != null)
                {
                    this.help.SetActive(this.isNeedHelp);
                }
                bool flag4 = User.Instance.VisitingUserId == this.friendUid;
                if (this.btn != null)
                {
                    this.btn.isEnabled = !flag4;
                    this.btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.Visit)));
                    // NPC entries turn the button back on here, since unfollow mode hides it for
                    // them on a reused slot.
                    if (ConstData.Instance.FarmNpc.ContainsKey(this.friendUid))
                    {
                        this.btn.gameObject.SetActive(true);
                    }
                }
                if (this.labelBtn != null)
                {
                    this.labelBtn.effectColor = flag4 ? ConstButtonColor.labelOutlineDisabledYellow : ConstButtonColor.labelOutlineEnabledYellow;
                    this.labelBtn.text = L.Get("Btn.Visit", true);
                }
            }
        }
    }
}
