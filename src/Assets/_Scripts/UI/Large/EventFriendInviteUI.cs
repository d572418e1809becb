/*
 * Shows the friend invite event screen with the count stored in
 * User.Instance.FriendCountByInvitedMe, and opens the event's apply page. A negative count marks
 * the value as not yet loaded, so Start fetches it through GetCountCoroutine and stores it on
 * User. Later openings show the stored value without a request.
 */
using UnityEngine;
using System.Collections;

using Melvator.Farm;
using Melvator.Response;
using Melvator.GameAction.Event;
using Melvator.Action;
using Melvator.Util;
using Melvator.UI.Screen;

namespace Melvator.UI.Large
{
    public class EventFriendInviteUI : UIBase
    {
        public UILabel LabelCount;
        public GameObject Banner;
        public UILabel LabelLoadingText;

        #region UI Control

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        #endregion

        #region Unity Method

        void Start()
        {
            Profile.SetImageByMapping(this, Banner, "EventFriendInvite");

            // no data -> load data
            if (User.Instance.FriendCountByInvitedMe < 0)
            {
                LabelCount.gameObject.SetActive(false);
                StartCoroutine(GetCountCoroutine());
            }
            else
            {
                LabelCount.text = L.Format("Invite.InviteCount", User.Instance.FriendCountByInvitedMe);
                LabelLoadingText.gameObject.SetActive(false);
            }
        }

        #endregion

        #region Load Data

        IEnumerator GetCountCoroutine()
        {
            FriendInviteGetCountAction action = new FriendInviteGetCountAction(User.Instance.Context) { GameObject = gameObject };
            ActionHelper<ResponseEventFriendInviteCount> helper = new ActionHelper<ResponseEventFriendInviteCount>(action, false);
            yield return helper.StartCoroutine((response) =>
            {
                // Stores the fetched count on User.Instance, so the next time this screen opens it
                // skips the request.
                User.Instance.FriendCountByInvitedMe = response.FriendCountByInvitedMe;
                LabelLoadingText.gameObject.SetActive(false);
                LabelCount.gameObject.SetActive(true);
                LabelCount.text = L.Format("Invite.InviteCount", User.Instance.FriendCountByInvitedMe);
                return true;
            }, (response) =>
            {
                // On failure, the loading label shows an error text and the count label stays
                // hidden.
                LabelLoadingText.text = L.Get("ErrorKakaoFriend", true);
                return false;
            }
            , false);
        }

        #endregion

        #region Event Method

        public void OnApply()
        {
            string url = SystemOption.FriendInviteApplyURL;
            string installedAt = PlayerPrefs.GetString("InstalledAt", string.Empty);
            // Joins the OS type, deploy target, version string and saved install time with
            // underscores. If no "InstalledAt" value is saved, the string ends in a trailing
            // underscore.
            string userInfo = string.Format("{0}_{1}_{2}_{3}", Version.OSType, Version.DeployTarget, Version.StringVersion(), installedAt);

            string param = string.Format("{0}?user_id={1}&user_info={2}", url, User.Instance.UserId, userInfo);
            Application.OpenURL(param);
        }

        #endregion
    }
}
