/*
 * Profile popup for a player, opened through the static Show with a UserPartInfo. Show caches a
 * copy of the info in User.Instance.UserInfo when the id is new. Init then fills the labels,
 * profile image, following marker and last-login time, and keeps the id for the visit and sticker
 * book actions.
 */
using System;
using UnityEngine;
using Melvator.Struct;
using Melvator.Farm;
using Melvator.UI.Screen;
using Melvator.UI.Large;
using Melvator.Util;
using Melvator.UnityUtils;

namespace Melvator.UI.small
{
    public class PlayerInfoUI : UIBase
    {
        public GameObject ProfileObject;
        public UILabel LabelLevel;
        public UILabel LabelName;
        public UILabel LabelText;
        public GameObject Following;
        public UILabel LabelLastLoginTime;
        public UILabel LabelFollow;
        public UILabel LabelFollower;
        public UILabel LabelMelvator;
        public UILabel LabelAchievement;
        public UILabel LabelDeco;
        public UILabel LabelStickerCount;
        public UILabel LabelTrophy;
        public GameObject Btn;

        private string friendUid = string.Empty;

        public static void Show(UserPartInfo userInfo)
        {
            // Only a first-seen id is cached; an existing entry is kept as it is rather than
            // replaced with the newer info.
            if(!User.Instance.UserInfo.ContainsKey(userInfo.UserId))
                User.Instance.UserInfo.Add(userInfo.UserId, userInfo.Copy());

            var ui = UIManager.Instance.Open<PlayerInfoUI>();
            if(ui != null)
            {
                ui.Init(userInfo);
            }
        }

        protected void Init(UserPartInfo userInfo)
        {
            this.friendUid = userInfo.UserId;
            LabelLevel.text = userInfo.Level.ToString();
            LabelName.text = userInfo.Name;
            LabelText.text = userInfo.Comment;

            Profile.SetProfile(this, ProfileObject, userInfo.ProfileUrl, userInfo.UserId, userInfo.IsProvideUserInfo);

            // Elapsed time since the last login is the current timestamp minus LastLoginTime,
            // formatted by Timer.ToString.
            long lastLoginTime = Timer.GetTimestamp() - userInfo.LastLoginTime;
            LabelLastLoginTime.text = Timer.ToString(lastLoginTime);

            LabelFollow.text = userInfo.FollowCount.ToString();
            LabelFollower.text = userInfo.FollowerCount.ToString();
            LabelMelvator.text = userInfo.MelvatorCount.ToString();
            LabelAchievement.text = userInfo.AchievementCount.ToString();
            LabelDeco.text = userInfo.DecoCount.ToString();

            // LabelStickerCount may be left unassigned, in which case the count is skipped.
            if(null != LabelStickerCount)
            {
                LabelStickerCount.text = userInfo.StickerCount.ToString();
            }
            
            Following.SetActive(User.Instance.Follows.Contains(this.friendUid));

            // The visit button is hidden for the player's own profile and for the user whose farm
            // is currently being visited.
            var isMine = User.Instance.UserId.Equals(this.friendUid) ||
                (User.Instance.IsVisiting && User.Instance.VisitingUser.UserId.Equals(this.friendUid));
            Btn.SetActive(!isMine);
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        public void OnVisit()
        {
            // The same cases are guarded here, since an empty id or the farm already being visited
            // leaves nothing to travel to.
            if (string.IsNullOrEmpty(this.friendUid))
                return;

            if (User.Instance.IsVisiting && User.Instance.VisitingUser.UserId.Equals(this.friendUid))
                return;

            FriendVisitHelper.Visit(this.friendUid);
        }

        public void OnStickerInfo()
        {
            var ui = UIManager.Instance.Open<StickerBookUI>();

            if(ui != null)
            {
                ui.Show(this.friendUid, false);
            }
        }
    }
}
