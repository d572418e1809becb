/*
 * Confirms a switch to a cloud farm by making the player type a localized confirmation phrase
 * before logging in through the social plugin. Show must run first, because it stores the plugin
 * and the phrase that OnLoginCloudFarm reads later. A mismatch shows an alert that repeats the
 * phrase. A match starts the login, which logs the current user out on success and shows "[code]
 * message" in an alert on failure.
 */
using UnityEngine;
using Melvator.Util;
using Melvator.Farm;
using Melvator.UI.small;
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Social;
using Melvator.Types;

namespace Melvator.UI.Large
{
	public class SelectFarmConfirmUI : UIBase
	{
		string confirmPhrase;
		public UILabel LabelTitle;
		public UILabel LabelWarning;
		public UIInput ConfirmInput;
		
		SelectFarmUI ui;
		SocialPlugin socialPlugin;
		SocialInfo socialInfo;
		
		public void OnClose()
		{
			UIManager.Instance.Close(this);
		}
		
		public void Show(SelectFarmUI ui, SocialPlugin socialPlugin, string cloudFarmName)
		{
			this.ui = ui;
			this.socialPlugin = socialPlugin;
			
			this.confirmPhrase = L.Get("SelectFarm.ConfirmPhrase");
			
			LabelTitle.text = L.Format("SelectFarm.ConfirmTitle", cloudFarmName, this.confirmPhrase);
			LabelWarning.text = L.Format("SelectFarm.ConfirmWarning", cloudFarmName, this.confirmPhrase);
		}
		
		public void OnLoginCloudFarm()
		{
			UIManager.Instance.ShowIndicator();
			
			// The comparison ignores case, so "Confirm" matches "confirm". A missing input field
			// counts as a mismatch.
			if (ConfirmInput == null || ConfirmInput.value.ToLower() != this.confirmPhrase.ToLower())
			{
				AlertUI alert = UIManager.Instance.Open<AlertUI>();
				
				if (alert != null)
				{
					alert.Show(L.Format ("SelectFarm.ConfirmError", this.confirmPhrase));
				}
				
				UIManager.Instance.HideIndicator();
				
				return;
			}
			
			if (ui == null)
			{
				UIManager.Instance.HideIndicator();
				return;
			}
			
			socialPlugin.Login((uid)=>{ User.Instance.Logout(); }, (errorCode, errorMsg)=>{
				UIManager.Instance.HideIndicator();
				UIManager.Instance.Open<AlertUI>().Show(string.Format("[{0}] {1}",errorCode, errorMsg));
			});
		}
	}
}
