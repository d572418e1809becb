/*
 * Shows one row per account link target, each with BtnLink and BtnUnlink children of which only
 * one is active. On start every row is reset to unlinked, and the SDK's platform info then marks
 * the FACEBOOK and TWITTER rows that are already connected. Those two platforms go through a
 * ConfirmUI2 dialog whose OK callback calls the SDK to connect or disconnect, flipping the row
 * only on success; the other rows just toggle their buttons. Closing can reopen OptionUI when
 * SetBackToOption was called.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvator.Farm;
using Melvator.Helper.SDKHelper;
using Melvator.UI.small;
namespace Melvator
{
	namespace UI
	{
		namespace Large
		{
			public class OptionLinkSetUI : UIBase
			{
				public GameObject sollevik;
				public GameObject facebook;
				public GameObject twitter;
				public GameObject line;
				public GameObject gameCenter;
				/// <summary>
				/// Set by SetBackToOption; when true, closing reopens OptionUI.
				/// </summary>
				private bool backToOption = false;
				public void SetBackToOption()
				{
					backToOption = true;
				}
				public override void OnBackBtn()
				{
					OnClose();
				}
				public void OnClose()
				{
					if (true == backToOption)
						UIManager.Instance.Open<OptionUI>();
					UIManager.Instance.Close(this);
				}
				public void OnLink(GameObject go)
				{
				}
				public void OnUnlink(GameObject go)
				{
				}
				/// <summary>
				/// Changes only the button state; no SDK call is made for this row, nor for the
				/// line and gameCenter rows.
				/// </summary>
				public void OnLinkSollevik()
				{
					SetLinked(sollevik, true);
				}
				public void OnUnlinkSollevik()
				{
					SetLinked(sollevik, false);
				}
				public void OnLinkFacebook()
				{
					// Nothing happens until the player confirms: the dialog's OK callback runs
					// OnLinkFacebookConfirmed, and the title and message are formatted with the
					// localized platform name.
					ConfirmUI2 dlg = UIManager.Instance.Open<ConfirmUI2>();
					if (null != dlg)
					{
						dlg.okCallback = new EventDelegate(OnLinkFacebookConfirmed);
						string title = L.Format("SNS.Link.Title", new object[] { L.Get("SNS.Facebook") });
						string message = L.Format("SNS.Link.Question", new object[] { L.Get("SNS.Facebook") });
						dlg.SetText(title, message);
					}
				}
				public void OnLinkFacebookConfirmed()
				{
					// The row is captured in a local before the asynchronous call, and
					// IsPreventReconnect is set on the farm before the SDK call starts.
					GameObject linkBtn = facebook;
					SDKHelper sdk = SDKFactory.GetSDK();
                    UIManager.Instance.ShowIndicator();
					Farm.Farm.Instance.IsPreventReconnect = true;
					// The indicator is hidden in both callbacks, but only success flips the row to
					// linked, so a failure leaves the buttons unchanged.
					sdk.ConnectPlatform(PlatformType.FACEBOOK, delegate (object obj)
					{
						SetLinked(linkBtn, true);
                        UIManager.Instance.HideIndicator();
					}, delegate (Error error)
					{
                        UIManager.Instance.HideIndicator();
					});
				}
				public void OnUnlinkFacebook()
				{
					ConfirmUI2 dlg = UIManager.Instance.Open<ConfirmUI2>();
					if (null != dlg)
					{
						dlg.okCallback = new EventDelegate(OnUnlinkFacebookConfirmed);
						string title = L.Format("SNS.Link.Title", new object[] { L.Get("SNS.Facebook") });
						string message = L.Format("SNS.Unlink.Question", new object[] { L.Get("SNS.Facebook") });
						dlg.SetText(title, message);
					}
				}
				public void OnUnlinkFacebookConfirmed()
				{
					GameObject linkBtn = facebook;
					SDKHelper sdk = SDKFactory.GetSDK();
					Farm.Farm.Instance.IsPreventReconnect = true;
                    UIManager.Instance.ShowIndicator();

					// Mirrors the link flow: only a successful disconnect switches the row back to
					// unlinked.
					sdk.DisConnectPlatform(PlatformType.FACEBOOK, delegate (object obj)
					{
                        SetLinked(linkBtn, false);
                        UIManager.Instance.HideIndicator();
					}, delegate (Error error)
					{
						UIManager.Instance.HideIndicator();
					});
				}
				public void OnLinkTwitter()
				{
					// Same confirm-then-call pattern as the other SDK rows, with the platform name
					// taken from "SNS.Twitter".
					ConfirmUI2 dlg = UIManager.Instance.Open<ConfirmUI2>();
					if (null != dlg)
					{
						dlg.okCallback = new EventDelegate(OnLinkTwitterConfirmed);
						string title = L.Format("SNS.Link.Title", new object[] { L.Get("SNS.Twitter") });
						string message = L.Format("SNS.Link.Question", new object[] { L.Get("SNS.Twitter") });
						dlg.SetText(title, message);
					}
				}
				public void OnLinkTwitterConfirmed()
				{
					GameObject linkBtn = twitter;
					SDKHelper sdk = SDKFactory.GetSDK();
					Farm.Farm.Instance.IsPreventReconnect = true;
                    
                    UIManager.Instance.ShowIndicator();

					sdk.ConnectPlatform(PlatformType.TWITTER, delegate (object obj)
					{
						SetLinked(linkBtn, true);
                        UIManager.Instance.HideIndicator();
					}, delegate (Error error)
					{
                        UIManager.Instance.HideIndicator();
					});
				}
				public void OnUnlinkTwitter()
				{
					ConfirmUI2 dlg = UIManager.Instance.Open<ConfirmUI2>();
					if (null != dlg)
					{
						dlg.okCallback = new EventDelegate(OnUnlinkTwitterConfirmed);
						string title = L.Format("SNS.Link.Title", new object[] { L.Get("SNS.Twitter") });
						string message = L.Format("SNS.Unlink.Question", new object[] { L.Get("SNS.Twitter") });
						dlg.SetText(title, message);
					}
				}
				public void OnUnlinkTwitterConfirmed()
				{
					GameObject linkBtn = twitter;
					SDKHelper sdk = SDKFactory.GetSDK();
					Farm.Farm.Instance.IsPreventReconnect = true;
					UIManager.Instance.ShowIndicator();

					sdk.DisConnectPlatform(PlatformType.TWITTER, delegate (object obj)
					{
                        SetLinked(linkBtn, false);
                        UIManager.Instance.HideIndicator();
					}, delegate (Error error)
					{
                        UIManager.Instance.HideIndicator();
					});
				}
				public void OnLinkLine()
				{
					SetLinked(line, true);
				}
				public void OnUnlinkLine()
				{
					SetLinked(line, false);
				}
				public void OnLinkGameCenter()
				{
					SetLinked(gameCenter, true);
				}
				public void OnUnlinkGameCenter()
				{
					SetLinked(gameCenter, false);
				}
				/// <summary>
				/// Every row is reset first, so rows the platform info does not mention end up
				/// unlinked; the indicator stays up until the SDK answers.
				/// </summary>
				private void Start()
				{
					SetLinked(sollevik, false);
					SetLinked(facebook, false);
					SetLinked(twitter, false);
					SetLinked(line, false);
					SetLinked(gameCenter, false);
					SDKHelper sdk = SDKFactory.GetSDK();
					UIManager.Instance.ShowIndicator();
					sdk.GetPlatformInfo(delegate (Dictionary<PlatformType, SnsInfo> snsInfoList)
					{
						foreach (KeyValuePair<PlatformType, SnsInfo> pair
						in snsInfoList)
						{
							SnsInfo snsInfo = pair.Value;
							// Only FACEBOOK and TWITTER entries change a row; other platform types
							// in the reply are ignored.
							switch (snsInfo.PlatformType)
							{
								case PlatformType.FACEBOOK:
									SetLinked(facebook, true);
									break;
								case PlatformType.TWITTER:
									SetLinked(twitter, true);
									break;
							}
						}
                        UIManager.Instance.HideIndicator();
					}, delegate (Error error)
					{
                        UIManager.Instance.HideIndicator();
					});
				}
				private void SetLinked(GameObject go, bool linked)
				{
					// Looks up the two button children by name; if either is missing, the row is
					// left as it is.
					Transform linkBtn = go.transform.FindChild("BtnLink");
					Transform unlinkBtn = go.transform.FindChild("BtnUnlink");
					if (null == linkBtn || null == unlinkBtn)
						return;
					linkBtn.gameObject.SetActive(!linked);
					unlinkBtn.gameObject.SetActive(linked);
				}
			}
		}
	}
}
