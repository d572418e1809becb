/*
 * Lets a player choose between the farm on this device and a farm linked to a social account. Show
 * must be called first: it stores the social plugin, account info, cloud farm and success
 * callback, then fills labels comparing the two farms. Choosing the cloud farm hands off to
 * SelectFarmConfirmUI with this window and the plugin. Keeping the current farm asks for
 * confirmation, logs in through the plugin, and then sends a connect request with the stored
 * social info. On success, the callback runs and the window closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Action.Comm;
using Melvator.Action.Event;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.Login;
using Melvator.Log;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Social;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.UI.Large
{
	public class SelectFarmUI : UIBase
	{
		public UILabel CurrentFarmName ;
		public UILabel CurrentFarmLevel ;
		
		public UILabel CloudFarmName ;
		public UILabel CloudFarmLevel ;
		public UILabel CloudFarmLastLoginTime ;
		
		SocialPlugin socialPlugin { get; set; }
		SocialInfo socialInfo { get; set; }
		UserPartInfo cloudFarm { get; set; }
		
		private System.Action successCallback;
		
		public void OnClose()
		{
			UIManager.Instance.Close(this, string.Empty);
		}


		public void Show(SocialPlugin socialPlugin, SocialInfo socialInfo, UserPartInfo cloudFarm, System.Action successCallback)
		{
			this.socialPlugin = socialPlugin;
			this.socialInfo = socialInfo;
			this.cloudFarm = cloudFarm;
			this.successCallback = successCallback;
			
			CurrentFarmName.text = Melvator.Farm.User.Instance.Info.Name;
			CurrentFarmLevel.text = Melvator.Farm.User.Instance.Info.Level.ToString();
			
			CloudFarmName.text = cloudFarm.Name;
			CloudFarmLevel.text = cloudFarm.Level.ToString();
			
			// Elapsed time since the cloud farm's last login, computed as the current timestamp
			// minus its last login time.
			string lastLogin = Timer.ToString(Timer.GetTimestamp() - cloudFarm.LastLoginTime);
			CloudFarmLastLoginTime.text = L.Format("SelectFarm.LastPlay", lastLogin);
		}
		
		public void OnShowGuide()
		{
			string url = SystemOption.ConnectFarmFaqUrl;

			// For the global SDK the FAQ URL is a format string filled with the locale; other SDKs
			// open it unchanged.
			if (SDKTypeUtil.GetSdkType() == SDKType.GLOBAL)
			{
				url = string.Format(url, GameSettings.GetZendeskLocale());
			}
			
			Application.OpenURL(url);
		}
		
		public void OnSelectCloudFarm()
		{
			SelectFarmConfirmUI ui = UIManager.Instance.Open<SelectFarmConfirmUI>();
			
			if(ui != null)
			{
				// The name falls back to an empty string when no cloud farm was stored.
				string name = cloudFarm != null ? cloudFarm.Name : string.Empty;
				ui.Show(this, socialPlugin, name);
			}
		}

		public void OnConnectCurrentFarm ()
		{
			ConfirmUI ui = UIManager.Instance.Open<ConfirmUI>();
			
			if(ui != null)
			{
				ui.okCallback = new EventDelegate(StartConnectCurrentFarm);
				ui.Text = L.Get("SelectFarm.ConnectCurrentFarm", true);
			}
		}
		
		void StartConnectCurrentFarm ()
		{
			socialPlugin.Login((string uid)=>
			{
				StartCoroutine(ConnectCurrentFarmCoroutine());
				
			}, (string errorCode, string errorMsg)=>
			{
				// A login failure hides the indicator and shows the error code and message in
				// brackets, for example "[E1] message".
				UIManager.Instance.HideIndicator();
				UIManager.Instance.Open<AlertUI>().Show(string.Format("[{0}] {1}", errorCode, errorMsg));
			});
		}
		
		IEnumerator ConnectCurrentFarmCoroutine()
		{
			UIManager.Instance.ShowIndicator();
			
			// The connect action carries the socialInfo stored by Show; the helper sends it and
			// calls one of the two handlers below.
			var helper = new ActionHelper<ResponseUserPartInfo>(new ConnectSocialAction(Farm.User.Instance.Context, socialInfo, true), false, false);

			yield return helper.StartCoroutine((response) =>{

				// The success callback, if any, runs before this window closes and the indicator
				// is hidden.
				if(null != successCallback)
				{
					successCallback();
				}
				
				OnClose();
			
				UIManager.Instance.HideIndicator();
				return true;
			}, (errorResponse)=>{	
	
				UIManager.Instance.HideIndicator();
				return false;
			}, false);
		}
	}
}
