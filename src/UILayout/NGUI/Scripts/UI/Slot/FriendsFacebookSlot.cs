/*
 * Shows one social friend in the invite list and sends that friend a Facebook app request. Init
 * fills the profile and name and swaps the invite button for a done label when the friend's id is
 * already in User.Instance.InvitedKakaoUser. OnInvite runs the local limit checks and opens a
 * confirm dialog whose OK calls OnInviteCallback. A completed request then runs OnInviteCoroutine,
 * which reports the invite to the server and replaces the invited map with the server's copy.
 */
namespace Melvator.UI.Slot
{
	using System;
	using Facebook.Unity;
	using Melvator.Action;
	using Melvator.Farm;
	using Melvator.GameAction.Friend;
	using Melvator.Response;
	using Melvator.UI.Large;
	using Melvator.UI.small;
	using Melvator.UnityUtils;
	using Melvator.Util;
	using System.Collections;
	using Melvator.Analytics;
	using Melvator.Data;
	using System.Linq;
	using Melvator.Types;
	using Melvator.Social;
	using System.Collections.Generic;
	using UnityEngine;

	public class FriendsFacebookSlot : ScrollListItem
	{
		public GameObject Profile;
		public UILabel LabelName;
		public GameObject BtnInvite;
		public UILabel LabelBtnInvite;
		public UILabel LabelInviteDone;
		SocialFriends.Friend info;
		protected FriendsUI friendsUI;

		public void Init(FriendsUI friendsUI, SocialFriends.Friend friend)
		{
			this.friendsUI = friendsUI;
			this.info = friend;
			Melvator.Util.Profile.SetProfile(this, Profile, friend.profileImageUrl);
			// Emoji are stripped from the nickname before it is displayed.
			LabelName.text = StringHelper.RemoveEmoji(friend.nickname);
			bool isAlreadyInvite = User.Instance.InvitedKakaoUser.ContainsKey(info.userid);
			LabelInviteDone.gameObject.SetActive(isAlreadyInvite);
			BtnInvite.SetActive(!isAlreadyInvite);
		}

		/// <summary>
		/// Runs three local checks before confirming: this friend already invited, total invites at
		/// InviteMaxCount (default 40), and today's invites at InviteMaxCountInOneDay (default 30).
		/// </summary>
		public void OnInvite()
		{
			// check invite limit
			if (User.Instance.InvitedKakaoUser.ContainsKey(info.userid))
            {
                ShowAlert(L.Get("Invite.AlreadyInvited"));
                friendsUI.UpdateSocialInviteList();
                return;
            }

			if (User.Instance.InvitedKakaoUser.Count >= SettingData.GetSettingValueAsInteger("InviteMaxCount", 40))
            {
                ShowAlert(L.Get("Invite.LimitTotal"));
                return;
            }

			// 하루 초대 인원 제한 체크
			int nowDay = Timer.GetDayCount();
			// Counts entries whose stored value falls on today's day count, e.g. three made today
			// and two earlier give 3.
			int count = User.Instance.InvitedKakaoUser.Count(pair => nowDay == Timer.GetDayCount(pair.Value));
			if (count >= SettingData.GetSettingValueAsInteger("InviteMaxCountInOneDay", 30))
			{
				ShowAlert(L.Get("Invite.LimitOneDay"));
				return;
			}

            ConfirmUI confirm = UIManager.Instance.Open<ConfirmUI>();
            if (confirm != null)
            {
				confirm.okCallback = new EventDelegate(OnInviteCallback);
				confirm.Text = L.Format("Invite.FacebookFriend", info.nickname);
			}
		}

		/// <summary>
		/// Only Facebook friends get a request, addressed to this friend alone; the "to" value of a
		/// completed request is the id that goes to the server.
		/// </summary>
		public void OnInviteCallback()
		{
			if (info.socialType == SocialType.FACEBOOK)
			{
				try
				{
                    FB.FacebookImpl.AppRequest
                    (
                        message: L.Get("Invite.Message"),
                        actionType: null,
                        objectId: null,
                        to: new List<string>() { info.userid },
                        filters: null,
                        excludeIds: null,
                        maxRecipients: null,
                        data: string.Empty,
                        title: L.Get("Invite.Message.Title"),
                        callback: (IAppRequestResult result) =>
                        {
                            if (string.IsNullOrEmpty(result.RawResult) == false)
                            {
                                // 팝업 창에서 초대하기 버튼을 클릭한 경우만 NotificationID가 있음
                                if (result.ResultDictionary.ContainsKey("to") && result.ResultDictionary.ContainsKey("request"))
                                {
                                    object objFriendIdList = result.ResultDictionary["to"];
                                    if (User.Instance.InvitedKakaoUser.ContainsKey(objFriendIdList.ToString()))
                                    {
                                        ShowAlert(L.Get("Invite.AlreadyInvited"));
                                    }
                                    else
                                    {
                                        StartCoroutine(OnInviteCoroutine(objFriendIdList.ToString()));
                                    }
                                }
                            }
                            // 해당 유저에게 초대 문구를 보내면 RawResult가 비었고, cancel 버튼을 눌렀다면 내용이 있다.
                            else
                            {
                                friendsUI.UpdateSocialInviteList();
                            }
                        }
                    );
                }
				catch (Exception e)
				{
					// A failure thrown while starting the request is logged, the indicator is
					// hidden and an error alert is shown.
					Common.LogException(e.Message);
					UIManager.Instance.HideIndicator();
					ShowAlert(L.Get("Invite.Error"));
				}
			}
			else if (info.socialType == SocialType.GOOGLE)
			{
			}
		}

		/// <summary>
		/// Reports the invite with friendId passed as both id arguments. On success it adopts the
		/// server's invited map and refreshes the list. AlreadyCompleted, NotEnoughCapacity and
		/// ExceedCountLimit get the same alerts as the local checks and return true; any other
		/// result returns false.
		/// </summary>
		IEnumerator OnInviteCoroutine(string friendId)
		{
			ActionHelper<ResponseKakaoInvite> helper =
				new ActionHelper<ResponseKakaoInvite>(
					new FriendKakaoInviteAction(User.Instance.Context, GameSettings.Locale, friendId, friendId)
					{ GameObject = gameObject }, false, false);
			yield return helper.StartCoroutine(
				(ResponseKakaoInvite response) =>
				{
					UIManager.Instance.HideIndicator();
					User.Instance.InvitedKakaoUser = response.InvitedKakaoUser;

                    // $1 님을 초대했습니다.
                    ShowAlert(L.Format("Invite.FacebookFriend.Success", info.nickname));
					friendsUI.UpdateSocialInviteList();
					return true;
				},
				(ResponseKakaoInvite response) =>
				{
					UIManager.Instance.HideIndicator();
					if (response.Result == ResultType.AlreadyCompleted)
					{
						ShowAlert(L.Get("Invite.AlreadyInvited"));
						friendsUI.UpdateSocialInviteList();
						return true;
					}
					if (response.Result == ResultType.NotEnoughCapacity)
					{
						ShowAlert(L.Get("Invite.LimitOneDay"));
						return true;
					}
					if (response.Result == ResultType.ExceedCountLimit)
					{
						ShowAlert(L.Get("Invite.LimitTotal"));
						return true;
					}
					return false;
				}, false);
		}

		void ShowAlert(string message)
		{
			AlertUI alert = UIManager.Instance.Open<AlertUI>();
			alert.Show(message);
		}
	}
}
