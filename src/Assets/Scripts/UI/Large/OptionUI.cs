/*
 * Builds an options screen that mirrors GameSettings flags into toggle slots, writes the player's
 * changes back to GameSettings, and offers links to coupons, policies, help pages and social
 * account connections. On Start it flips the tweens of each slot whose setting is on, shows or
 * hides optional entries from SystemOption flags, fills the account and version labels, and
 * selects the Basic tab unless SelectTab already asked to skip that. Each Toggle method flips both
 * the slot visual and its setting, so the two stay matched only if they started matched. Turning a
 * notification type off also cancels its already scheduled local pushes. The state field holds the
 * current tab name, which OnToggleTab and SelectTab share.
 */
using System.Collections;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Helper.SDKHelper;
using Melvator.Model;
using Melvator.Sound;
using Melvator.Social;
using Melvator.Struct;
using Melvator.UI.Slot;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;
using IgaworksUnityWrapper = IgaworksUnity.IgaworksUnityWrapper;

namespace Melvator.UI.Large {
    public class OptionUI : UIBase {

        #region public members
        public GameObject ContainerBasic;
        public GameObject Bgm;
        public GameObject SoundEffect;
        public GameObject GlobalPush;
        public UIGrid OptionGrid;
        public GameObject OptionCoupon;
        public GameObject OptionUsePolicy;
        public GameObject OptionPrivacyPolicy;
        public GameObject OptionCafe;
        public GameObject OptionFaq;
        public GameObject OptionContact;
        public GameObject OptionLanguage;

        public UILabel LabelKakaoId;
        public UILabel LabelVersion;

        public GameObject ContainerDetail;
        public GameObject CashDoubleClick;

        public GameObject ContainerAlert;
        public GameObject AllCheckIcon;
        public GameObject LocalPushField;
        public GameObject LocalPushLivestock;
        public GameObject LocalPushFactoryItem;
        public GameObject LocalPushFacility;
        public GameObject LocalPushAdv;
        public GameObject LocalPushEvent;
        public GameObject LocalPushEtc;
        public GameObject LocalPushMidnight;

        public UIToggle BasicToggle;
        public UIToggle DetailToggle;
        public UIToggle AlertToggle;

        public UIButton BtnFacebookConnected;
        public UIButton BtnFacebookUnconnected;
        public UIButton BtnGoogleConnected;
        public UIButton BtnGoogleUnconnected;

        public UILabel LabelNeedFacebook;
        public UILabel LabelNeedGoogle;
        #endregion

        #region private members
        /// <summary>
        /// Whether all eight local-push settings are on; it is only written through AllCheck, which
        /// keeps the old value when AllCheckIcon is unassigned.
        /// </summary>
        private bool allCheck = false;
        /// <summary>
        /// Copied from SelectTab's argument; if it is true before Start runs, Start keeps the tab
        /// that the earlier call chose instead of resetting to "Basic".
        /// </summary>
        private bool ignoreStartSelectTab = false;
        private readonly string btnSound = "se040_button_regular.ogg";
        /// <summary>
        /// Current tab, matched against the tab GameObject names "Basic", "Detail" and "Alert".
        /// </summary>
        private string state = "Basic";
        #endregion

        #region public methods
        /// <summary>
        /// The setter stores the value only when AllCheckIcon exists. Without the icon AllCheck
        /// stays false, so AllAlertCheck can then only switch settings on.
        /// </summary>
        public bool AllCheck {
            get {
                return allCheck;
            }
            set {
                if (AllCheckIcon != null) {
                    AllCheckIcon.SetActive(value);
                    allCheck = value;
                }
            }
        }

        public override void OnBackBtn ()
        {
            this.OnClose();
        }

        public void OnClose ()
        {
            Melvator.Sound.SoundManager.Instance.PlaySound(btnSound, SoundType.E_EFFECT_TYPE);
            UIManager.Instance.Close(this, string.Empty);
        }

        /// <summary>
        /// Slot visuals must begin in their off pose, because SetToggle flips tweens only for
        /// settings that are true.
        /// </summary>
        void Start ()
        {
            this.SetToggle(GameSettings.Bgm, Bgm);
            this.SetToggle(GameSettings.SoundEffect, SoundEffect);
            this.SetToggle(GameSettings.IsNoticeGlobal, GlobalPush);
            this.SetToggle(GameSettings.IsDoubleClickToUseCash, CashDoubleClick);
            this.SetToggle(GameSettings.IsNoticeField, LocalPushField);
            this.SetToggle(GameSettings.IsNoticeLivestock, LocalPushLivestock);
            this.SetToggle(GameSettings.IsNoticeFactoryItem, LocalPushFactoryItem);
            this.SetToggle(GameSettings.IsNoticeFacility, LocalPushFacility);
            this.SetToggle(GameSettings.IsNoticeAdv, LocalPushAdv);
            this.SetToggle(GameSettings.IsNoticeEvent, LocalPushEvent);
            this.SetToggle(GameSettings.IsNoticeEtc, LocalPushEtc);
            this.SetToggle(GameSettings.IsNoticeMidnight, LocalPushMidnight);

            // In Apple review builds the coupon and cafe entries stay hidden whatever their own
            // SystemOption flags say.
            OptionCoupon.SetActive(!SystemOption.IsForAppleReview && SystemOption.OpenOptionCoupon);
            OptionCafe.SetActive(!SystemOption.IsForAppleReview && SystemOption.OpenOptionCafe);
            OptionFaq.SetActive(SystemOption.OpenOptionFaq);
            OptionContact.SetActive(SystemOption.OpenOptionContact);
            OptionUsePolicy.SetActive(SystemOption.OpenOptionPolicy);
            OptionPrivacyPolicy.SetActive(SystemOption.OpenOptionPolicy);
            // The language entry is optional; every other entry here must be assigned.
            if (OptionLanguage != null) {
                OptionLanguage.SetActive(SystemOption.OpenOptionLanguage);
            }

            // The grid relayout waits a frame in OptionGridReposition, so it runs after the
            // SetActive calls above.
            StartCoroutine(OptionGridReposition());
            this.InitButtons();
            // Sets AllCheck and its icon from the eight settings as they stand now.
            this.CheckAllCheck();
            if (!ignoreStartSelectTab) {
                this.SelectTab("Basic", false);
            }
        }

        /// <summary>
        /// A network counts as connected only when its plugin reports a login and the user is not a
        /// guest. Each connected/unconnected pair shows exactly one button, and unassigned buttons
        /// or labels are skipped. Connect and disconnect callbacks call this again to refresh the
        /// buttons.
        /// </summary>
        private void InitButtons()
        {
            this.LabelKakaoId.text = L.Format("Label.Uid", User.Instance.UserId);
            this.LabelVersion.text = L.Format("Option.Version", Version.StringVersion());

            bool isFacebookConnected = SocialPlugin.GetInstance(Melvator.Types.SocialType.FACEBOOK).IsLoggedIn() && User.Instance.SocialInfo.SocialType != Melvator.Types.SocialType.GUEST;
            bool isGoogleConnected = SocialPlugin.GetInstance(Melvator.Types.SocialType.GOOGLE).IsLoggedIn() && User.Instance.SocialInfo.SocialType != Melvator.Types.SocialType.GUEST;

            if (BtnFacebookConnected != null)
            {
                BtnFacebookConnected.gameObject.SetActive(isFacebookConnected);
            }

            if (BtnFacebookUnconnected != null)
            {
                BtnFacebookUnconnected.gameObject.SetActive(!isFacebookConnected);
            }

            if (BtnGoogleConnected != null)
            {
                BtnGoogleConnected.gameObject.SetActive(isGoogleConnected);
            }

            if (BtnGoogleUnconnected != null)
            {
                BtnGoogleUnconnected.gameObject.SetActive(!isGoogleConnected);
            }

            // Both "need" labels are shown in every case, whatever the connection state.
            if (LabelNeedFacebook != null)
            {
                LabelNeedFacebook.gameObject.SetActive(true);
            }

            if (LabelNeedGoogle != null)
            {
                LabelNeedGoogle.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// A false setting leaves the slot's tweens as they are, so a slot is never flipped back
        /// here.
        /// </summary>
        private void SetToggle (bool isToggleEnabled, GameObject obj)
        {
            if (isToggleEnabled) {
                this.ToggleTweens(obj);
            }
        }

        /// <summary>
        /// Waits one frame, repositions the grid, then yields once more before finishing.
        /// </summary>
        private IEnumerator OptionGridReposition ()
        {
            yield return null;
            OptionGrid.Reposition();
            yield return null;
        }

        /// <summary>
        /// Returns early for the event fired when a tab turns off, and for a click on the current
        /// tab, so the tab sound plays only on a real change. The tab GameObject's name becomes the
        /// new state.
        /// </summary>
        public void OnToggleTab (GameObject tab)
        {
            if (!tab.GetComponent<UIToggle>().value || state.Equals(tab.name)) return;

            Melvator.Sound.SoundManager.Instance.PlaySound("tab_change.ogg", SoundType.E_EFFECT_TYPE);
            SelectTab(tab.name, false);
        }

        /// <summary>
        /// ContainerBasic and ContainerDetail are required, while the Alert container and all three
        /// toggles are optional. A name other than the three tabs hides every container. The
        /// parameter shadows the field and is copied into it last; pass true to stop Start from
        /// forcing "Basic".
        /// </summary>
        public void SelectTab (string tabName, bool ignoreStartSelectTab = false) {
            state = tabName;

            ContainerBasic.gameObject.SetActive(state.Equals("Basic"));
            if (BasicToggle != null)
            {
                BasicToggle.value = state.Equals("Basic");
            }
            ContainerDetail.gameObject.SetActive(state.Equals("Detail"));
            if (DetailToggle != null)
            {
                DetailToggle.value = state.Equals("Detail");
            }
            if (ContainerAlert != null)
            {
                ContainerAlert.SetActive(state.Equals("Alert"));
            }
            if (AlertToggle != null)
            {
                AlertToggle.value = state.Equals("Alert");
            }

            this.ignoreStartSelectTab = ignoreStartSelectTab;
        }

        /// <summary>
        /// Toggles each setting that currently equals AllCheck, which drives all eight to
        /// !AllCheck. Example: all on gives AllCheck true, so every setting matches, is switched
        /// off, and CheckAllCheck then gives false. Example: AllCheck false with only Field on
        /// skips Field and turns the other seven on, so all end on. Going through the Toggle
        /// methods keeps visuals and push cancelling in step.
        /// </summary>
        public void AllAlertCheck ()
        {
            Melvator.Sound.SoundManager.Instance.PlaySound(btnSound, SoundType.E_EFFECT_TYPE);

            if (GameSettings.IsNoticeField == AllCheck) {
                ToggleLocalPushField();
            }
            if (GameSettings.IsNoticeLivestock == AllCheck) {
                ToggleLocalPushLivestock();
            }
            if (GameSettings.IsNoticeFactoryItem == AllCheck) {
                ToggleLocalPushFactoryItem();
            }
            if (GameSettings.IsNoticeFacility == AllCheck) {
                ToggleLocalPushFacility();
            }
            if (GameSettings.IsNoticeAdv == AllCheck) {
                ToggleLocalPushAdv();
            }
            if (GameSettings.IsNoticeEvent == AllCheck) {
                ToggleLocalPushEvent();
            }
            if (GameSettings.IsNoticeEtc == AllCheck) {
                ToggleLocalPushEtc();
            }
            if (GameSettings.IsNoticeMidnight == AllCheck) {
                ToggleLocalPushMidnight();
            }

            this.CheckAllCheck();
        }

        /// <summary>
        /// The slot visual flips first, then the setting, and the sound manager is then given the
        /// new value.
        /// </summary>
        public void ToggleBgm()
        {
            Melvator.Sound.SoundManager.Instance.PlaySound(btnSound, SoundType.E_EFFECT_TYPE);

            Bgm.GetComponent<OptionToggleSlot>().Toggle();
            GameSettings.Bgm = !GameSettings.Bgm;

            Melvator.Sound.SoundManager.Instance.OnOffSoundByType(SoundType.E_BGM_TYPE, GameSettings.Bgm);
        }

        public void ToggleSoundEffect()
        {
            Melvator.Sound.SoundManager.Instance.PlaySound(btnSound, SoundType.E_EFFECT_TYPE);

            SoundEffect.GetComponent<OptionToggleSlot>().Toggle();
            GameSettings.SoundEffect = !GameSettings.SoundEffect;

            Melvator.Sound.SoundManager.Instance.OnOffSoundByType(SoundType.E_EFFECT_TYPE, GameSettings.SoundEffect);
        }

        public void ToggleGlobalPush()
        {
            Melvator.Sound.SoundManager.Instance.PlaySound(btnSound, SoundType.E_EFFECT_TYPE);

            GlobalPush.GetComponent<OptionToggleSlot>().Toggle();
            GameSettings.IsNoticeGlobal = !GameSettings.IsNoticeGlobal;

            // The new global push value is passed to the IGAWorks LiveOps service, besides being
            // stored.
            IgaworksUnityWrapper.LiveOps.enableService(GameSettings.IsNoticeGlobal);
        }

        public void ToggleCashDoubleClick()
        {
            Melvator.Sound.SoundManager.Instance.PlaySound(btnSound, SoundType.E_EFFECT_TYPE);

            CashDoubleClick.GetComponent<OptionToggleSlot>().Toggle();
            GameSettings.IsDoubleClickToUseCash = !GameSettings.IsDoubleClickToUseCash;
        }

        /// <summary>
        /// Unlike the sound and global toggles, the local-push toggles play no button sound of
        /// their own; AllAlertCheck plays one sound for its whole batch.
        /// </summary>
        public void ToggleLocalPushField()
        {
            LocalPushField.GetComponent<OptionToggleSlot>().Toggle();
            GameSettings.IsNoticeField = !GameSettings.IsNoticeField;
        }

        public void ToggleLocalPushLivestock()
        {
            LocalPushLivestock.GetComponent<OptionToggleSlot>().Toggle();
            GameSettings.IsNoticeLivestock = !GameSettings.IsNoticeLivestock;
        }

        public void ToggleLocalPushFactoryItem()
        {
            LocalPushFactoryItem.GetComponent<OptionToggleSlot>().Toggle();
            GameSettings.IsNoticeFactoryItem = !GameSettings.IsNoticeFactoryItem;
        }

        public void ToggleLocalPushFacility()
        {
            LocalPushFacility.GetComponent<OptionToggleSlot>().Toggle();
            GameSettings.IsNoticeFacility = !GameSettings.IsNoticeFacility;

            // Switching off cancels the pending pushes of two facilities, keyed
            // "{PushFacilityId}_{facility id}". Switching on schedules nothing here.
            if (!GameSettings.IsNoticeFacility) {
                LocalPushNotification.Cancel(string.Format("{0}_{1}", Define.PushFacilityId, Define.SugarFactoryId));
                LocalPushNotification.Cancel(string.Format("{0}_{1}", Define.PushFacilityId, Define.GrillId));
            }
        }

        public void ToggleLocalPushAdv()
        {
            LocalPushAdv.GetComponent<OptionToggleSlot>().Toggle();
            GameSettings.IsNoticeAdv = !GameSettings.IsNoticeAdv;

            // Both the start and the end pushes are cancelled.
            if (!GameSettings.IsNoticeAdv) {
                LocalPushNotification.Cancel(Define.PushAdvStartId);
                LocalPushNotification.Cancel(Define.PushAdvEndId);
            }
        }

        public void ToggleLocalPushEvent()
        {
            LocalPushEvent.GetComponent<OptionToggleSlot>().Toggle();
            GameSettings.IsNoticeEvent = !GameSettings.IsNoticeEvent;

            if (!GameSettings.IsNoticeEvent) {
                LocalPushNotification.Cancel(Define.PushEventStartId);
                LocalPushNotification.Cancel(Define.PushEventEndId);
            }
        }

        public void ToggleLocalPushEtc()
        {
            LocalPushEtc.GetComponent<OptionToggleSlot>().Toggle();
            GameSettings.IsNoticeEtc = !GameSettings.IsNoticeEtc;

            if (!GameSettings.IsNoticeEtc) {
                LocalPushNotification.Cancel(Define.PushEtcEmotionId);
                LocalPushNotification.Cancel(Define.PushEtcTreasureBoxId);
            }
        }

        public void ToggleLocalPushMidnight()
        {
            LocalPushMidnight.GetComponent<OptionToggleSlot>().Toggle();
            GameSettings.IsNoticeMidnight = !GameSettings.IsNoticeMidnight;

            if (!GameSettings.IsNoticeMidnight) {
                LocalPushNotification.Cancel(Define.PushMidnightId);
            }
        }

        /// <summary>
        /// AllCheck is true only if all eight local-push settings are on; one off setting makes it
        /// false.
        /// </summary>
        public void CheckAllCheck ()
        {
            AllCheck = GameSettings.IsNoticeAdv &&
                GameSettings.IsNoticeEvent &&
                GameSettings.IsNoticeFacility &&
                GameSettings.IsNoticeFactoryItem &&
                GameSettings.IsNoticeField &&
                GameSettings.IsNoticeMidnight &&
                GameSettings.IsNoticeLivestock &&
                GameSettings.IsNoticeEtc;
        }

        public void PlayButtonSound ()
        {
            Melvator.Sound.SoundManager.Instance.PlaySound(btnSound, SoundType.E_EFFECT_TYPE);
        }
        #endregion

        #region private methods
        /// <summary>
        /// The true argument includes inactive children, so tweens under hidden parts of the slot
        /// flip too.
        /// </summary>
        private void ToggleTweens (GameObject go)
        {
            UITweener[] tweens = go.GetComponentsInChildren<UITweener>(true);
            for (int i = 0, count = tweens.Length; i < count; ++i) {
                tweens[i].Toggle();
            }
        }

        public void OnCoupon ()
        {
            UIManager.Instance.Open<OptionCouponUI>();
        }

        public void OnUsePolicy ()
        {
            SDKFactory.GetSDK().ShowAgreement(AgreementType.UsePolicy);
        }

        public void OnPrivacyPolicy ()
        {
            SDKFactory.GetSDK().ShowAgreement(AgreementType.PrivacyPolicy);
        }

        public void OnCafe ()
        {
            // The cafe link always opens externally, without GetURL or OpenURL.
            Application.OpenURL(SystemOption.OptionCafeURL);
        }

        public void OnFAQ ()
        {
            string url = this.GetURL(SystemOption.OptionFaqURL);
            this.OpenURL(url);
        }

        public void OnContact ()
        {
            string url = this.GetURL(SystemOption.OptionContactURL);
            this.OpenURL(url);
        }

        /// <summary>
        /// For global publisher deploys (production or QA), baseURL is a format string whose {0}
        /// gets GogogameParam, and no user data is added. Otherwise, on the GLOBAL SDK, {0} gets
        /// the Zendesk locale, then user_id and user_info are added as a query. user_info is
        /// OS_deploy_version_installDate. Example: OS A, deploy B, version 1.0.0 and no stored
        /// "InstalledAt" give "A_B_1.0.0_".
        /// </summary>
        private string GetURL (string baseURL)
        {
            if (Version.DeployTarget == Melvator.Types.DeployTarget.PRODUCTION_GLOBAL_PUB || Version.DeployTarget == Melvator.Types.DeployTarget.QA_GLOBAL_PUB) {
                return string.Format(baseURL, SystemOption.GogogameParam);
            } else {
                if (SDKTypeUtil.GetSdkType () == SDKType.GLOBAL) {
                    baseURL = string.Format (baseURL, GameSettings.GetZendeskLocale ());
                }

                var installDate = PlayerPrefs.GetString("InstalledAt", string.Empty);
                var info = string.Format("{0}_{1}_{2}_{3}", Version.OSType, Version.DeployTarget, Version.StringVersion(), installDate);
                return string.Format("{0}?user_id={1}&user_info={2}", baseURL, User.Instance.UserId, info);
            }
        }

        /// <summary>
        /// Uses the same deploy check as GetURL: global publisher builds show an in-app web view,
        /// and all others hand the URL to the system browser.
        /// </summary>
        private void OpenURL (string url)
        {
            if (Version.DeployTarget == Melvator.Types.DeployTarget.PRODUCTION_GLOBAL_PUB || Version.DeployTarget == Melvator.Types.DeployTarget.QA_GLOBAL_PUB) {
                StaticObjects.Instance.ShowWebView(url);
            } else {
                Application.OpenURL(url);
            }
        }

        public void OnLanguage ()
        {
            UIManager.Instance.Open<OptionLanguageUI>();
        }

        /// <summary>
        /// The plugin gets this UI and a callback that refreshes the buttons once the plugin
        /// invokes it.
        /// </summary>
        public void OnFacebookConnect()
        {
            SocialPlugin.GetInstance(Melvator.Types.SocialType.FACEBOOK).ConnectSocial(this, () => {
                InitButtons();
            });
        }

        /// <summary>
        /// The indicator is shown before logout and hidden in the callback whether or not it
        /// succeeded. The buttons refresh only on success.
        /// </summary>
        public void OnFacebookDisconnect()
        {
            UIManager.Instance.ShowIndicator();
            SocialPlugin.GetInstance(Melvator.Types.SocialType.FACEBOOK).Logout(delegate(bool success, string errorCode, string errorMsg)
            {
				if (success)
                {
                    InitButtons();
                }
                UIManager.Instance.HideIndicator();
            });
        }

        public void OnGooglePlayConnect()
        {
            SocialPlugin.GetInstance(Melvator.Types.SocialType.GOOGLE).ConnectSocial(this, () => {
                InitButtons();
            });
        }

		public void OnGooglePlayDisconnect()
		{
            UIManager.Instance.ShowIndicator();
            SocialPlugin.GetInstance(Melvator.Types.SocialType.GOOGLE).Logout(delegate(bool success, string errorCode, string errorMsg)
			{
				if (success)
				{
					InitButtons();
				}
                UIManager.Instance.HideIndicator();
			});
		}
        #endregion
    }
}
