/*
 * Warns about linking a platform account and lets the player connect through Google Play or
 * Facebook. Init picks between the normal and the quit button sets. After a connect succeeds,
 * normal mode just closes. Quit mode shows a notice whose button quits the app and sets
 * forcedQuit, so the back button quits as well.
 */
using UnityEngine;
using Melvator.UI.small;
using Melvator.UI.Screen;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.UI.Medium
{
	public class WarningPlatformLinkUI : UIBase
	{
		public UILabel LabelTitle;
		public UILabel LabelText;
		public GameObject ContainerNormal;
		public GameObject ContainerQuit;
		
		bool isQuit;
		bool forcedQuit;
		
		public void OnClose()
		{
			UIManager.Instance.Close(this);
		}
		
		public void Init(string title, string text, bool isQuit = false)
		{
			this.isQuit = isQuit;
			this.LabelTitle.text = title;
			this.LabelText.text = text;
			this.ContainerNormal.SetActive(!isQuit);
			this.ContainerQuit.SetActive(isQuit);
		}
		
		public void OnGooglePlayConnect()
		{
			Social.SocialPlugin.GetInstance(SocialType.GOOGLE).ConnectSocial(this, () => { 
				
				QuitOrClose();
			} );
		}
		
		public void OnFacebookConnect()
		{
			Social.SocialPlugin.GetInstance(SocialType.FACEBOOK).ConnectSocial(this, () => { 
				
				QuitOrClose();
			} );
		}
		
		void QuitOrClose()
		{
			if (this.isQuit == false)
			{
				OnClose();
				return;
			}
			
			forcedQuit = true;
			
			AlertUI ui = UIManager.Instance.Open<AlertUI>();
			
			if (ui != null)
			{
				ui.Show(L.Get("GuestWarning.Connected"), new EventDelegate( () => {
							
							CommonHelper.Quit();
	
						} ));
			}
			else
			{
				// Without an alert, the app quits right away.
				CommonHelper.Quit();
			}
		}
		
		public void OnQuit()
		{
			CommonHelper.Quit();
		}
		
		public override void OnBackBtn()
		{
			// Before a connect in quit mode, the back button only closes the panel.
			if (this.forcedQuit == true)
				CommonHelper.Quit();
			else
				OnClose();
		}
	}
}
