/*
 * Shows one selectable profile picture with a badge for its platform and a mark when it equals the
 * user's current picture. Clicking a different picture sends a profile set action and calls the
 * owning UI's OnClose on success. networkFlag keeps a second request from starting while one is
 * pending.
 */
using UnityEngine;
using System.Collections;
using Melvator.UI.Large;
using Melvator.Farm;
using Melvator.Action;
using Melvator.GameAction;
using Melvator.GameAction.User;
using Melvator.Response;
using Melvator.Util;

namespace Melvator.UI.Slot
{
	public class ProfilePictureSlot : MonoBehaviour
	{
		public GameObject ProfileObject;
		public UISprite IconSelected;
		public UISprite IconSNS;
		
		private string profileUrl;
		private bool networkFlag;
		private ProfilePictureUI ui;
		
		public void Init(ProfilePictureUI ui, Melvator.Helper.SDKHelper.PlatformType type, string profileUrl)
		{
			this.ui = ui;
			this.profileUrl = profileUrl;
			
			Melvator.Util.Profile.SetProfile(this, ProfileObject, profileUrl);
			
			this.IconSNS.gameObject.SetActive(true);
			// The badge is shown first and hidden only for platforms without a case below.
			switch(type)
			{
			default:
				this.IconSNS.gameObject.SetActive(false);
				break;
			case Melvator.Helper.SDKHelper.PlatformType.SOLLEVIK:
				this.IconSNS.spriteName = "sollevik_icon";
				break;
			case Melvator.Helper.SDKHelper.PlatformType.FACEBOOK:
				this.IconSNS.spriteName = "facebook_icon";
				break;
			case Melvator.Helper.SDKHelper.PlatformType.TWITTER:
				this.IconSNS.spriteName = "twitter_icon";
				break;
			}
			
			var userProfileUrl = User.Instance.Info.ProfileUrl;
			this.IconSelected.gameObject.SetActive(string.IsNullOrEmpty(userProfileUrl) == false
				&& userProfileUrl.Equals(profileUrl));
		}
		
		public void OnClick()
		{
			// Clicking the picture already in use does nothing.
			if(string.IsNullOrEmpty(User.Instance.Info.ProfileUrl) == false
				&& User.Instance.Info.ProfileUrl.Equals(this.profileUrl))
				return;
			
			StartCoroutine(this.SetProfileAsync());
		}
		
		private IEnumerator SetProfileAsync()
		{
			// The flag is checked inside the coroutine, so a second click still starts a
			// coroutine, which exits at once.
			if(this.networkFlag == true)
				yield break;
			
			this.networkFlag = true;
			
			var action = new UserProfileSetAction(User.Instance.Context, this.profileUrl) {
				GameObject = this.gameObject
			};
			var helper = new ActionHelper<ResponseBase>(action, false, false);
			yield return helper.StartCoroutine((res) => {
				this.ui.OnClose();
				return true;
			});
			
			this.networkFlag = false;
		}
	}
}
