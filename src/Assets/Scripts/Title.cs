/*
 * Runs the title scene from launch until the farm takes over. Start resets state, initializes the
 * SDK and session, and starts fetching app options and server info in the background. It then
 * waits for fonts and moves through the logo, the language choice and the policy agreement to a
 * platform login. DoLogin and ContinueDoLoginCoroutine then log in to the game server, run the
 * first sync, and load fonts, master data, cached banners and assets before waiting for the farm
 * and tearing the title down. Shared flags (isSystemOptionUpdateDone, isTitleBgShown,
 * isDoingLogin, isLoginBlocked) make the policy check wait for options and keep login from
 * starting more than once. Errors go through ShowMessage, whose popups quit, reload the scene,
 * retry or continue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Result;
using Melvator.Response;
using Melvator.GameAction;
using Melvator.GameAction.Login;
using Melvator.Analytics;
using IgaworksUnity.IgaworksUnityWrapper;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UI.Large;
using Melvator.UnityUtils;
using Melvator.Social;
using Melvator.Helper.SDKHelper;
using Melvator.Helper;
using Melvator.Types;
using Melvator.Struct;
using Melvator.Log;
using Melvator.Action;
using Melvator.Util.StaticRoutes;
using Melvator.Util;
using Melvator.Data;
using Melvator.Sound;
using Melvator.Network;
using CodeStage.AntiCheat.ObscuredTypes;
using Logger = Melvator.Log.Logger;

namespace Melvator.UI
{
    public class Title : MonoBehaviour
    {
        private string progressStr = string.Empty;
        /// <summary>
        /// Assigning this also pushes the text into labelProgress when that label is set, so every
        /// loading step updates the screen just by assigning the property.
        /// </summary>
        public string ProgressStr
        {
            get
            {
                return this.progressStr;
            }
            set
            {
                this.progressStr = value;
                if (this.labelProgress != null)
                {
                    this.labelProgress.text = value;
                }
            }
        }

        public GameObject OptionUI;
        public GameObject title;
        public GameObject BtnGuestLoginByApple;
        public UILabel versionLabel;
        public GameObject settingBtn;
        public GameObject PrefabPopup;
        public GameObject PolicyPopup;
        public GameObject PolicyBg;
        public UIProgressBar progress;
        public UILabel labelProgress;
        public UILabel labelTip;
        public UILabel UidLabel;
        public GameObject MovieBG;
        public MediaPlayerCtrl MovieObject;
        public GameObject LanguagePopup;

        /// <summary>
        /// Filled by DoLoginReady. DoLogin and ContinueDoLoginCoroutine later read its asset
        /// config, cache file list and deco ids, and a null or error value ends the login there.
        /// </summary>
        private ResponseFirstSync firstSyncResponse;

        /// <summary>
        /// Set by ShowMessageAsync for a mandatory update, and for maintenance when IsWhiteList is
        /// false. Once it is set, LoginCoroutine returns without starting a login.
        /// </summary>
        private bool isLoginBlocked;
        /// <summary>
        /// Set in ShowPolicyCallback. LoginCoroutine, the Escape quit popup and OnLoginSetting
        /// require it, and ShowMessageAsync holds every popup until it becomes true.
        /// </summary>
        private bool isTitleBgShown;
        /// <summary>
        /// Set by LoginCoroutine so that a second call returns early. While it is set, Update
        /// ignores Escape.
        /// </summary>
        private bool isDoingLogin;

        /// <summary>
        /// Becomes true in DoLoginReady. OnApplicationPause passes it to Common.StartSession on
        /// resume, while Initialize starts the first session with false.
        /// </summary>
        private bool IsUidInit;
        private bool isFontLoaded;

        private long installedAt;
        /// <summary>
        /// True only when GetInstalledAt had to record a new install timestamp on this run.
        /// </summary>
        private bool isNewlyInstalled;
        /// <summary>
        /// Cleared at the start of every SDKLogin and set by LoginErrorCallback on a non-fallback
        /// error. DoLogin stops at once when it is set.
        /// </summary>
        private bool isSDKLoginError;
        /// <summary>
        /// Taken from a blocked-user login response so that the BlockedUser popup can show how long
        /// the block lasts.
        /// </summary>
        private long remainBlockedTime;

        public ServerInfo serverInfo;
        /// <summary>
        /// CheckPolicy waits on this. SystemOptionUpdateCoroutine sets it on every exit path,
        /// including network failure, so the flow continues to the policy step even when a popup
        /// reports the failure.
        /// </summary>
        private bool isSystemOptionUpdateDone;
        /// <summary>
        /// Counts silent logins that finished. NeedToLoginPlatformCount is raised before each
        /// silent SDK call, and WaitConnectionToPlatform polls until this count catches up. A
        /// failed silent login goes to LoginErrorCallback instead and does not add to this count.
        /// </summary>
        private int LoggedInPlatformCount;
        private int NeedToLoginPlatformCount;

        /// <summary>
        /// While true, ChangeProgressbar stops its looping animation so that
        /// ShowAssetDownloadProgress can drive the bar with real download progress.
        /// </summary>
        private bool isProgressbarPaused;

        /// <summary>
        /// Reference time for every timing log. Each log entry prints the milliseconds elapsed
        /// since Start began.
        /// </summary>
        private DateTime start;
        /// <summary>
        /// Runs as Unity's coroutine Start. It resets user data, sets 60 fps and initializes
        /// networking before anything else, because Initialize and the later login depend on them.
        /// </summary>
        IEnumerator Start()
        {
            this.start = DateTime.Now;
            User.Instance.ClearData();
            Application.targetFrameRate = 60;
            NetworkBehaviour.Instance.Init();
            Common.Init();
            Logger.Instance.Log(string.Empty, string.Format("Init SDK : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            // Keeps the screen awake through long downloads on the title screen.
            UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
            this.OptionUI.SetActive(false);
            this.title.SetActive(false);
            this.BtnGuestLoginByApple.SetActive(false);
            this.title.SetActive(true);

            this.isLoginBlocked = false;
            this.isDoingLogin = false;
            UIManager.IsLoaded = false;
            this.isSystemOptionUpdateDone = false;

            // Initialize only starts the option fetch and does not wait for it. CheckPolicy later
            // waits on isSystemOptionUpdateDone separately.
            yield return StartCoroutine(this.Initialize());
            Logger.Instance.Log(string.Empty, string.Format("Initialize : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            this.isFontLoaded = false;
            // The font callback only flips a flag, so the loop polls once per frame until it
            // fires, and only then is the font applied to this object.
            UIHelper.InitFontAndBasicText(() => { this.isFontLoaded = true; });
            while (!this.isFontLoaded)
            {
                yield return null;
            }
            UIHelper.ChangeFont(this.gameObject);
            Logger.Instance.Log(string.Empty, string.Format("Font : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            if (this.UidLabel != null)
            {
                this.UidLabel.text = string.Empty;
            }

            if (this.versionLabel != null)
            {
                this.versionLabel.text = string.Format("V {0}", Version.StringVersion());
            }

            // Goes straight to the logo step. OnLogo destroys the movie object, so the opening
            // movie path is not reached from here.
            OnLogo();
        }

        /// <summary>
        /// Yields a frame before initializing the SDK. It records the install time and starts an
        /// analytics session with false because no user id is known yet. It then launches
        /// SystemOptionUpdate without waiting for it.
        /// </summary>
        public IEnumerator Initialize()
        {
            yield return null;

            SDKFactory.GetSDK().Initialize();

            this.installedAt = this.GetInstalledAt();

            Common.StartSession(false);

            this.LoginFirstTimeExperienceTimeline("TitleLoading");

            yield return null;

            this.SystemOptionUpdate();
        }
        /// <summary>
        /// Ignored once the opening has been watched or while another popup is open. Otherwise it
        /// pauses the movie and asks for confirmation: Skip goes to OnEndVideo and Cancel resumes
        /// playback.
        /// </summary>
        public void OnSkip()
        {
            if (GameSettings.IsWatchingOpening || this.PrefabPopup.activeSelf)
            {
                return;
            }

            this.MovieObject.Pause();

            this.PrefabPopup.SetActive(true);
            MainPopupUI PopupLogic = this.PrefabPopup.GetComponent<MainPopupUI>();
            PopupLogic.Init(L.Get("Title.Movie.Skip", true), L.Get("Text.Movie.Skip", true), true, true, L.Get("Btn.Skip", true), L.Get("Btn.Cancel", true));
            PopupLogic.SetCallback(new EventDelegate(OnEndVideo), new EventDelegate(OnResumeVideo));
        }

        public void OnResumeVideo()
        {
            this.MovieObject.Play();
        }

        /// <summary>
        /// Marks the opening as watched so that later OnSkip calls return early. It unloads the
        /// movie before OnLogo destroys its object.
        /// </summary>
        public void OnEndVideo()
        {
            GameSettings.IsWatchingOpening = true;

            this.MovieObject.UnLoad();
            this.MovieBG.SetActive(false);

            OnLogo();
        }

        /// <summary>
        /// Sends the timeline event, removes the movie object and background, starts the title BGM,
        /// and hands over to the language check.
        /// </summary>
        public void OnLogo()
        {
            this.LoginFirstTimeExperienceTimeline("OpeningMovie");

            this.MovieBG.SetActive(false);
            UnityEngine.GameObject.Destroy(this.MovieObject.gameObject);
            SoundManager.Instance.PlaySound("bgm_a002_titlepic.ogg", SoundType.E_BGM_TYPE, null, 1f, true, false, true);

            this.CheckLanguage();
        }

        /// <summary>
        /// Only a GLOBAL SDK build with no stored locale shows the language popup. Its callback
        /// reapplies the font for the chosen language, shows the global logo and then starts
        /// CheckPolicy. Every other case goes to CheckPolicy at once.
        /// </summary>
        private void CheckLanguage()
        {
            if (SDKTypeUtil.GetSdkType() == SDKType.GLOBAL && string.IsNullOrEmpty(GameSettings.Locale))
            {
                this.LanguagePopup.SetActive(true);
                LanguagePopupUI PopupLogic = this.LanguagePopup.GetComponent<LanguagePopupUI>();
                PopupLogic.Init(new EventDelegate(delegate ()
                {
                    UIHelper.ChangeFont(this.gameObject);
                    TitleLogo.ShowGlobalTitleLogo();
                    this.StartCoroutine(this.CheckPolicy());
                }));

                // The tween is reset before being played so that the popup always animates in from
                // its starting scale.
                this.LanguagePopup.GetComponent<TweenScale>().ResetToBeginning();
                this.LanguagePopup.GetComponent<TweenScale>().PlayForward();
            }
            else
            {
                this.StartCoroutine(this.CheckPolicy());
            }
        }

        /// <summary>
        /// Waits one frame, then waits until the fetched options are applied, because
        /// IsPolicyPopupEnabled and EnableCheatView come from that fetch.
        /// </summary>
        private IEnumerator CheckPolicy()
        {
            yield return null;

            while (!this.isSystemOptionUpdateDone)
            {
                yield return null;
            }

            // The popup appears only when it exists, is enabled by options and has not been agreed
            // to yet. Its callback is the same ShowPolicyCallback that the else branch calls
            // directly.
            if (this.PolicyPopup != null && SystemOption.IsPolicyPopupEnabled && !GameSettings.IsPolicyAgreed)
            {
                this.PolicyPopup.SetActive(true);
                PolicyPopupUI popup = this.PolicyPopup.GetComponent<PolicyPopupUI>();
                popup.Init();
                popup.SetCallback(new EventDelegate(this.ShowPolicyCallback));

                this.PolicyPopup.GetComponent<TweenScale>().ResetToBeginning();
                this.PolicyPopup.GetComponent<TweenScale>().PlayForward();

                this.settingBtn.SetActive(SystemOption.EnableCheatView);
            }
            else
            {
                this.ShowPolicyCallback();
            }
        }

        /// <summary>
        /// Removes the policy background and marks the title as shown, which also releases any
        /// ShowMessageAsync popups waiting on that flag. It then picks the login route.
        /// </summary>
        public void ShowPolicyCallback()
        {
            UnityEngine.GameObject.Destroy(this.PolicyBg);
            this.isTitleBgShown = true;

            this.BtnGuestLoginByApple.SetActive(SystemOption.OpenGuestLogin);
            this.settingBtn.SetActive(SystemOption.EnableCheatView);

            // With no social plugin the guest login runs directly. Otherwise a silent re-login
            // runs for each platform that has a stored uid, and the real login waits for them.
            if (SocialPlugin.IsEmpty())
            {
                this.LoginByGuest();
            }
            else
            {
                // Counters are reset before the silent logins. For example, with stored Facebook
                // and Google uids and Facebook not logged in, Need becomes 2 and the login starts
                // once both callbacks have raised Logged to 2. With neither uid stored, Need stays
                // 0 and the wait ends at once.
                this.LoggedInPlatformCount = 0;
                this.NeedToLoginPlatformCount = 0;

                if (!string.IsNullOrEmpty(SocialPlugin.GetSocialUidFromPrefs(SocialType.FACEBOOK)) && !SocialPlugin.GetInstance(SocialType.FACEBOOK).IsLoggedIn())
                {
                    LoginByFacebookSilently();
                }

                if (!string.IsNullOrEmpty(SocialPlugin.GetSocialUidFromPrefs(SocialType.GOOGLE)))
                {
                    LoginByGoogleSilently();
                }

                StartCoroutine(this.WaitConnectionToPlatform());
            }
        }

        /// <summary>
        /// Polls every 0.1 s until every counted silent login has reported, then tries
        /// LoginCoroutine, which has its own guards.
        /// </summary>
        private IEnumerator WaitConnectionToPlatform()
        {
            while (this.LoggedInPlatformCount < this.NeedToLoginPlatformCount)
            {
                yield return new WaitForSeconds(0.1f);
            }

            LoginCoroutine();
        }
        /// <summary>
        /// Asks the Android package manager for each package id in list order. A missing package
        /// throws from getApplicationInfo, which is caught and logged before the next id is tried,
        /// and the first id found ends the loop.
        /// </summary>
        bool IsFacebookAppInstalled()
        {
            using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                if (up == null)
                    return false;
                
                AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject> ("currentActivity");
                try
                {
                    if (currentActivity == null)
                        return false;

                    var packageManager = currentActivity.Call<AndroidJavaObject> ("getPackageManager");
                    if (packageManager == null)
                        return false;

                    AndroidJavaObject appInfo = null;
                    var bundleIds = new List<string> { "com.facebook.katana", "com.example.facebook", "com.facebook.android" };
                    for (int i = 0; i < bundleIds.Count; i++)
                    {
                        try
                        {
                            appInfo = packageManager.Call<AndroidJavaObject>("getApplicationInfo", bundleIds[i], 128);
                            if (appInfo != null)
                                break;
                        }
                        catch (Exception ex)
                        {
                            Logger.Instance.LogException("IsFacebookAppInstalled", ex, string.Format("BundleId {0}", bundleIds[i]));
                        }
                    }
                    return appInfo != null;
                }
                finally
                {
                    // The activity reference is disposed in finally so it is released on every
                    // return path. The UnityPlayer class object is released by the using block.
                    if (currentActivity != null)
                        currentActivity.Dispose ();
                }
            }
        }

        /// <summary>
        /// Shows the uid stored for the last used social type.
        /// </summary>
        public void ShowUserId (bool isCustomSetting)
        {
            SocialType lastSocialType = SocialPlugin.GetSocialTypeFromPrefs();
            string lastUid = SocialPlugin.GetSocialUidFromPrefs(lastSocialType);

            this.UidLabel.text = string.Format("UserId : {0}", lastUid);
        }

        private void SystemOptionUpdate()
        {
            this.StartCoroutine(this.SystemOptionUpdateCoroutine());
        }

        /// <summary>
        /// Fetches app options first. Without them it shows the NetworkDisabled popup, whose OK
        /// button reruns SystemOptionUpdate, and finishes so that the flow does not stall.
        /// </summary>
        private IEnumerator SystemOptionUpdateCoroutine()
        {
            Dictionary<string, object> appInfos = null;
            yield return StartCoroutine(this.PullAppInfo((result) => appInfos = result));
            if (appInfos != null)
            {
                SystemOption.Update(appInfos, SystemOption.UpdateFromServer.From.AWS);
                this.settingBtn.SetActive(SystemOption.EnableCheatView);
            }
            else
            {
                this.ShowMessage(ResultType.NetworkDisabled);
                this.isSystemOptionUpdateDone = true;
                yield break;
            }

            var success = false;
            // The server file is chosen by SystemOption.ServerId, which the preceding
            // SystemOption.Update has just filled. That is why this fetch must come second.
            yield return StartCoroutine(this.PullServerInfo(SystemOption.ServerId, (result, isSuccess) =>
            {
                this.serverInfo = result;
                success = isSuccess;
            }));

            if (success && this.serverInfo != null)
            {
                // The fetched URL is stored unless the LoginInit pref holds ProductionToOffline,
                // in which case the URL already in prefs is kept.
                if (ObscuredPrefs.GetInt("LoginInit") != (int)ServerChangeType.ProductionToOffline)
                {
                    ObscuredPrefs.SetString("LoginServerUrl", this.serverInfo.Url);
                    ObscuredPrefs.Save();
                }

                // The mandatory check wins over the recommended one. For example, with minimum
                // 100, recommended 120 and app version 110, only UpdateRecommend is shown, while
                // 90 shows UpdateMandatory.
                var appVersion = Version.ToAppVersion();
                if (appVersion.Version < this.serverInfo.MinimumVersion)
                {
                    ShowMessage(ResultType.UpdateMandatory);
                }
                else if (appVersion.Version < this.serverInfo.UpdateRecommendVersion)
                {
                    ShowMessage(ResultType.UpdateRecommend);
                }

                // Read back from prefs rather than from serverInfo, so a URL kept by the LoginInit
                // rule above is the one the game server uses.
                Define.GameServerURL = ObscuredPrefs.GetString("LoginServerUrl");
            }
            else if (success && this.serverInfo == null)
            {
                // Builds the same URL PullServerInfo used so that the error log shows which file
                // came back empty.
                string url = this.S3Url(ServerInfo.GetFileName(SystemOption.ServerId));
                Logger.Instance.LogErrorFormat("Title", "SystemOptionUpdateCoroutine serverInfo == null {0}", url);
                ShowMessage(ResultType.Invalid);
            }
            else if (!success)
            {
                ShowMessage(ResultType.NetworkException);
            }
            
            this.isSystemOptionUpdateDone = true;
        }

        /// <summary>
        /// A stored StaticServerUrl overrides the bucket. Otherwise the two global publishing
        /// targets use the global bucket and every other target uses the default one, with the key
        /// appended as the object path.
        /// </summary>
        private string S3Url(string key)
        {
            // a static server set on this device (as LoginSettingUI sets LoginServerUrl) stands for the buckets
            var staticServerUrl = ObscuredPrefs.GetString("StaticServerUrl");
            if (!string.IsNullOrEmpty(staticServerUrl))
            {
                return string.Format("{0}/{1}", staticServerUrl, key);
            }

            var bucket = "farm-static-kr";
            if (Version.DeployTarget == DeployTarget.PRODUCTION_GLOBAL_PUB ||
                Version.DeployTarget == DeployTarget.QA_GLOBAL_PUB)
            {
                bucket = "farm-static-global";
            }

            return string.Format("https://{0}.s3.amazonaws.com/{1}", bucket, key);
        }

        /// <summary>
        /// A build with deploy target NONE reads the DEV file. On success, the entries are filtered
        /// by this app's OS type and version, normalized and flattened into one dictionary. On
        /// failure the callback gets null, which the caller treats as network disabled.
        /// </summary>
        private IEnumerator PullAppInfo(System.Action<Dictionary<string, object>> callback)
        {
            var target = (Version.DeployTarget == DeployTarget.NONE) ? DeployTarget.DEV : Version.DeployTarget;
            string url = this.S3Url(AppInfo.GetFileName(target));

            CoroutineURLLoader loader = new CoroutineURLLoader(url);
            yield return StartCoroutine(loader.Load());
            if (loader.Success())
            {
                var appInfos = loader.Get<List<AppInfo>>();
                var appVersion = Version.ToAppVersion();
                var flags = appInfos.Filter(appVersion.OSType, appVersion.Version).Normailze().Flatten();
                callback(flags);
            }
            else
            {
                callback(null);
            }
        }

        /// <summary>
        /// A successful load with a null body is logged and reported as failure, so a true flag
        /// here always comes with a non-null ServerInfo.
        /// </summary>
        private IEnumerator PullServerInfo(string serverId, System.Action<ServerInfo, bool> result)
        {
            string url = this.S3Url(ServerInfo.GetFileName(serverId));

            CoroutineURLLoader loader = new CoroutineURLLoader(url);
            yield return StartCoroutine(loader.Load());
            if (loader.Success())
            {
                var serverRoute = loader.Get<ServerInfo>();
                if (serverRoute == null)
                {
                    Logger.Instance.LogErrorFormat("PullServerInfo", "url:{0} response_data:NULL", url);
                    result(null, false);
                }
                else
                {
                    result(serverRoute, true);
                }
            }
			else
			{
				Logger.Instance.LogErrorFormat("PullServerInfo", "url:{0} response:{1}", url, loader.Get());
				result(null, false);
			}
        }

        /// <summary>
        /// GetKey stays true every frame while Escape is held. The PrefabPopup.activeSelf check
        /// keeps the quit popup from being reinitialized each frame, and an open web view is closed
        /// first, before the quit popup is considered.
        /// </summary>
        void Update()
        {
            if(this.isDoingLogin && Input.GetKey(KeyCode.Escape))
            {
                return;
            }

            if (Input.GetKey(KeyCode.Escape))
            {
                if(StaticObjects.Instance.WebviewObject != null)
                {
                    StaticObjects.Instance.DestroyWebView();
                    return;
                }

                if (this.isTitleBgShown && !this.PrefabPopup.activeSelf)
                {
                    this.PrefabPopup.SetActive(true);
                    MainPopupUI PopupLogic = this.PrefabPopup.GetComponent<MainPopupUI>();

                    PopupLogic.Init(L.Get("Title.Quit", true), L.Get("QuitGame", true), true, true, L.Get("Btn.Quit", true), string.Empty);

                    PopupLogic.SetCallback(new EventDelegate(this.OnQuit), null);
                }
            }
        }

        void OnQuit()
        {
            Application.Quit();
        }

        /// <summary>
        /// Once the farm is initiated, the session is no longer handled here. Before that point,
        /// pausing stops the analytics session and resuming restarts it with whether a user id is
        /// known.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (Farm.Farm.Instance != null && Farm.Farm.Instance.IsFarmInitiated)
            {
                return;
            }

            if (pause)
            {
                Common.StopSession();
            }
            else
            {
                Common.StartSession(this.IsUidInit);
            }
        }

        /// <summary>
        /// Destroys the title UI and then this object. Unity stops this component's coroutines when
        /// it is destroyed, and the destruction takes effect at the end of the frame.
        /// </summary>
        public void End()
        {
            GameObject.Destroy(this.settingBtn);
            GameObject.Destroy(this.progress);
            GameObject.Destroy(this.PrefabPopup);
            GameObject.Destroy(this.PolicyPopup);
            GameObject.Destroy(this.gameObject);
        }

        public void OnLoginSetting()
        {
            if(this.isTitleBgShown)
            {
                this.OptionUI.SetActive(true);
            }
        }

        /// <summary>
        /// Clears the error flag, then logs in through the SDK. An empty guid goes to the error
        /// path. With forcedStop the success only counts toward the silent-login wait. Otherwise it
        /// goes straight to LoginCoroutine.
        /// </summary>
        public void SDKLogin(SocialType loginSocialType, bool forcedStop = false)
        {
            this.isSDKLoginError = false;

            SDKHelper sdk = SDKFactory.GetSDK();
            sdk.Login(loginSocialType, (login_guid) =>
            {
                if (string.IsNullOrEmpty(login_guid))
                {
                    LoginErrorCallback("LoginInfoEmpty", "LoginInfo");
                    return;
                }

                if (forcedStop)
                {
                    this.LoggedInPlatformCount++;
                    return;
                }

                LoginCoroutine();
            }, (errCode, errMsg) => LoginErrorCallback(errCode, errMsg));
        }

        /// <summary>
        /// A Google or Facebook login failure falls back to guest login. Any other error, including
        /// an empty code, sets isSDKLoginError and shows a popup whose only button reloads the
        /// scene.
        /// </summary>
        private void LoginErrorCallback(string errCode, string errMsg)
        {
            if (!string.IsNullOrEmpty(errCode))
            {
                if (errCode == ResultType.SdkLoginByGoogleFailed.ToString()
                    || errCode == ResultType.SdkLoginByFacebookFailed.ToString())
                {
                    this.LoginByGuest();
                    return;
                }
            }

            this.isSDKLoginError = true;
            this.PrefabPopup.SetActive(true);
            MainPopupUI PopupLogic = this.PrefabPopup.GetComponent<MainPopupUI>();
            PopupLogic.Init(L.Format("Title.LoginFailed", errCode), errMsg, true, false, L.Get("Btn.Restart", true), string.Empty);
            PopupLogic.SetCallback(new EventDelegate(this.LoadingSceneReload), null);
        }

        public void LoginByGuest()
        {
            this.SDKLogin(SocialType.GUEST);
        }

        public void LoginByFacebook()
        {
            this.SDKLogin(SocialType.FACEBOOK);
        }

        public void LoginByGoogle()
        {
            this.SDKLogin(SocialType.GOOGLE);
        }

        /// <summary>
        /// The counter is raised before the SDK call so that WaitConnectionToPlatform already
        /// expects this login even if its callback comes quickly.
        /// </summary>
        private void LoginByGoogleSilently()
        {
            this.NeedToLoginPlatformCount++;
            this.SDKLogin(SocialType.GOOGLE, true);
        }

        private void LoginByFacebookSilently()
        {
            this.NeedToLoginPlatformCount++;
            this.SDKLogin(SocialType.FACEBOOK, true);
        }

        /// <summary>
        /// Starts a login only after the title is shown, while not blocked, and once only. It swaps
        /// the buttons for the progress bar and tips and starts DoLogin.
        /// </summary>
        void LoginCoroutine()
        {
            if (this.isTitleBgShown == false || this.isLoginBlocked || this.isDoingLogin)
            {
                return;
            }

            this.isDoingLogin = true;
            this.LoginFirstTimeExperienceTimeline("LoginStart");

            if (this.BtnGuestLoginByApple != null)
            {
                this.BtnGuestLoginByApple.SetActive(false);
            }

            if (this.progress != null && this.progress.gameObject != null)
            {
                this.progress.gameObject.SetActive(true);
            }
            StartCoroutine(this.TipTextChange());
            StartCoroutine(this.DoLogin());

            if (this.settingBtn != null)
            {
                this.settingBtn.SetActive(false);
            }
        }

        /// <summary>
        /// The progress animation starts before any checks, so the bar moves even when an early
        /// exit follows. The early exits for missing server info, a version below the minimum, or
        /// an SDK error add no popup of their own, since SystemOptionUpdateCoroutine or
        /// LoginErrorCallback raises those.
        /// </summary>
        IEnumerator DoLogin()
        {
            StartCoroutine(this.ChangeProgressbar());

            this.ProgressStr = L.Get("Loading.Data.System", true);
            if (this.serverInfo == null || Version.NumericVersion < this.serverInfo.MinimumVersion || this.isSDKLoginError)
            {
                yield break;
            }

            // Uses the locale-specific maintenance text when one exists for the current locale.
            // IsWhiteList returns true, so login goes on after the popup.
            if (this.serverInfo != null && this.serverInfo.Maintenance)
            {
                String maintenanceMessage = this.serverInfo.MaintenanceMessage;
                if (this.serverInfo.MaintenanceMessageLocalization != null)
                {
                    if (this.serverInfo.MaintenanceMessageLocalization.TryGetValue(GameSettings.Locale, out var localizationMessage))
                    {
                        maintenanceMessage = localizationMessage;
                    }
                }
                ShowMessage(ResultType.UnderMaintenance, maintenanceMessage);

                if (!IsWhiteList())
                {
                    yield break;
                }
            }

            if (SystemOption.Disabled)
            {
                ShowMessage(ResultType.ClientTypeDisabled);
                yield break;
            }

            if (this.OptionUI != null)
            {
                UnityEngine.GameObject.Destroy(this.OptionUI);
            }

            StartCoroutine(this.UnloadUnused());
            CashHelper.Init(new CashHelperClient());

            Logger.Instance.Log(string.Empty, string.Format("Start Login() : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            // Logs in with the social type and uid stored in prefs, which the SDK login has just
            // written.
            SocialType socialType = SocialPlugin.GetSocialTypeFromPrefs();
            string loginUid = SocialPlugin.GetSocialUidFromPrefs(socialType);
            yield return StartCoroutine(this.DoLoginReady(socialType, loginUid));
            if (this.firstSyncResponse == null || this.firstSyncResponse.IsError())
            {
                yield break;
            }

            this.LoginFirstTimeExperienceTimeline("LoginResponse");

            StaticObjects.Instance.FarmObj.SetActive(true);

            User.Instance.OnLogin(this.firstSyncResponse);

            Logger.Instance.Log(string.Empty, string.Format("OnLogin : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            // An empty asset config is only logged. Assets.Init still runs with it.
            if (string.IsNullOrEmpty(this.firstSyncResponse.Assets))
            {
                Common.LogException(string.Format("Empty AssetConfig : loginInfo {0} {1}", socialType, loginUid));
            }

            Assets.Init(this.GetAssetServerUrl(this.firstSyncResponse), this.firstSyncResponse.Assets, this);
            this.ProgressStr = L.Get("Loading.Data.Font", true);

            this.LoginFirstTimeExperienceTimeline("FontDownloadStart");
            yield return StartCoroutine(Assets.DownloadFont(GameSettings.Locale));
            // The font for the current locale must be downloaded before it can be loaded and
            // applied to this object.
            yield return UIHelper.LoadFont(GameSettings.Locale);
            UIHelper.ChangeFont(this.gameObject);

            StaticObjects.Instance.CacheHelperRetryCount = 0;
            Logger.Instance.Log(string.Empty, string.Format("DownloadFont : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            this.ProgressStr = L.Get("Loading.Data.Check", true);
            yield return StartCoroutine(LoginHelper.LoadMasterData(this));

            Logger.Instance.Log(string.Empty, string.Format("LoadMasterData : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            yield return StartCoroutine(Assets.CheckAndLoadCache(this.firstSyncResponse.CacheFiles));

            Logger.Instance.Log(string.Empty, string.Format("CheckAndLoadCache : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            // Sizes here are in KB, since dividing by 1024 gives MB. Off LAN with 512 KB or more
            // to download, for example 2048 KB, the user sees "2.00MB" and the OK button calls
            // ContinueDoLogin. Smaller downloads, or any download on LAN, continue without asking.
            if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork && Assets.TotalSizeNeedDownload >= 512f)
            {
                string msg = string.Format("{0}\n{1} : {2:F2}MB", L.Get("ResultType.DownloadData.Text", true), L.Get("Asset.Size", true), Assets.TotalSizeNeedDownload / 1024f);
                this.ShowMessage(ResultType.DownloadData, msg);
                Analytics.Logger.UI.Open("Title_DownloadData");
                yield break;
            }

            this.ContinueDoLogin();
        }

        public void ContinueDoLogin()
        {
            this.StartCoroutine(this.ContinueDoLoginCoroutine());
        }

        /// <summary>
        /// Runs the second half of login, either directly or from the DownloadData popup. The
        /// looping bar is paused while real download progress is shown.
        /// </summary>
        IEnumerator ContinueDoLoginCoroutine()
        {
            this.ProgressStr = L.Get("Loading.Asset.Init", true);
            this.isProgressbarPaused = true;
            yield return StartCoroutine(LoginHelper.DownloadMasterData(this));

            Logger.Instance.Log(string.Empty, string.Format("DownloadMasterData : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            // Constants and local scripts are reloaded only after DownloadMasterData, because they
            // read that data.
            ConstData.ReloadInstance(true);
            EventConstData.ReloadInstance(true);
            UIHelper.InitLocalScript();

            Logger.Instance.Log(string.Empty, string.Format("ConstData.ReloadInstance : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            this.LoginFirstTimeExperienceTimeline("BannerDownloadStart");
            yield return StartCoroutine(this.DownloadCacheFiles(this.firstSyncResponse.CacheFiles));

            Logger.Instance.Log(string.Empty, string.Format("DownloadCacheFiles : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            this.LoginFirstTimeExperienceTimeline("AssetDownloadStart");
            // A progress callback is attached only for downloads of 512 KB or more. A download
            // failure shows the NetworkException popup, which reloads the scene.
            EventDelegate downloadProgressDelegate = Assets.TotalSizeNeedDownload >= 512f ? new EventDelegate(this.ShowAssetDownloadProgress) : null;
            yield return StartCoroutine(Assets.DownloadNonLazy(downloadProgressDelegate, new EventDelegate(this.ShowRestartMessage)));

            Logger.Instance.Log(string.Empty, string.Format("Assets.DownloadNonLazy : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            this.ProgressStr = L.Get("Loading.Asset.Ready", true);
            this.isProgressbarPaused = false;

            // The scene is reloaded for at most two restarts in a row. For example, the first and
            // second requests raise RestartCount to 1 and 2, a third is ignored because 2 is not
            // below 2, and a normal pass resets the count to 0.
            if (Assets.NeedRestart && Assets.RestartCount < 2)
            {
                Assets.NeedRestart = false;
                Assets.RestartCount++;

                AssetLoader.Instance.UnloadAllSync(true);
                UnityEngine.SceneManagement.SceneManager.LoadScene(0);
                yield break;
            }

            Assets.RestartCount = 0;
            UIHelper.Init();

            ColorObject.LoadShaders();
            this.CreateDecoAtlas(this.firstSyncResponse.DecoIds);

            Logger.Instance.Log(string.Empty, string.Format("CreateDecoAtlas : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            // The first polling response is folded into the user before Preload and the farm load,
            // which read User.Instance.Context.
            var action = new FirstPollingAction(User.Instance.Context);
            ActionHelper<ResponseFirstPolling> helper = new ActionHelper<ResponseFirstPolling>(action, false, false);
            yield return helper.StartCoroutine((response) =>
            {
                var u = User.Instance;
                u.UpdateServerResponse(response);

                Logger.Instance.Log(string.Empty, string.Format("FirstPolling - UpdateServerResponse : {0}", (DateTime.Now - this.start).TotalMilliseconds));
                return true;
            });

            this.ProgressStr = L.Get("Loading.Objects", true);
            yield return StartCoroutine(Preload.Load(User.Instance.Context));

            Logger.Instance.Log(string.Empty, string.Format("Preload.Load : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            this.LoadFarmObjects();

            this.LoginFirstTimeExperienceTimeline("AssetDownloadStartFinished");
            yield return StartCoroutine(this.WaitingForFarmLoaded());

            // The bar is frozen at full while the leave animation plays.
            this.isProgressbarPaused = true;
            this.progress.value = 1.0f;
            yield return StartCoroutine(this.PlayLeaveTitleAnimation());

            Logger.Instance.Log(string.Empty, string.Format("PlayLeaveTitleAnimation Done : {0}", (DateTime.Now - this.start).TotalMilliseconds));

            SoundManager.Instance.InitSoundPoolList();
            // Code after End still runs in this call, because Destroy only takes effect at the end
            // of the frame.
            this.End();
            this.LoginFirstTimeExperienceTimeline("GameStart");

            if (Farm.Farm.Instance != null)
            {
                Farm.Farm.Instance.Load();
            }

            if (FarmUI.Instance.userState != null)
            {
                FarmUI.Instance.userState.SettingUserStateUIPos();
            }

            this.LoginFirstTimeExperienceTimeline("FarmLoadingFinished");
        }

        /// <summary>
        /// Logs in, then runs the first sync, and dequeues the network queue after each request.
        /// Either failure shows a popup and leaves firstSyncResponse null or in error for DoLogin
        /// to check.
        /// </summary>
        IEnumerator DoLoginReady(SocialType socialType, string uid)
        {
            this.ProgressStr = L.Get("Loading.Login", true);
            this.IsUidInit = true;

            SocialInfo social = new SocialInfo { SocialType = socialType, Uid = uid };

            int loginType = int.Parse(ObscuredPrefs.GetString("LoginType", "0"));
            var loader = this.GetLoginActionLoader(social, loginType);

            yield return StartCoroutine(loader.Load());
            NetworkBehaviour.Instance.Dequeue();

            var res = loader.response;
            if (res == null || res.IsError())
            {
                this.ProgressStr = L.Get("Loading.Login.Failed", true);
                ResultType result = ResultType.Invalid;
                if (res != null)
                {
                    result = res.Result;
                    // A blocked user's stored social uid is cleared, and the popup shows the
                    // remaining block time.
                    if (result == ResultType.BlockedUser)
                    {
                        this.remainBlockedTime = res.RemainBlockedTime;
                        SocialPlugin.ClearSocialUid(SocialPlugin.GetSocialTypeFromPrefs());
                        ShowMessage(ResultType.BlockedUser);
                        yield break;
                    }
                }

                ShowMessage(result);
                yield break;
            }
            // Server time and session id are set before the first sync request, which runs on this
            // session.
            Timer.Init(res.ServerTime);

            NetworkBehaviour.Instance.SessionId = res.SessionId;
            User.Instance.UserId = res.UserId;
            if (res.UserId != null)
            {
                Common.Login(res.UserId);
            }

            var syncLoader = this.GetFirstSyncLoader(social);
            yield return StartCoroutine(syncLoader.Load());
            NetworkBehaviour.Instance.Dequeue();

            this.firstSyncResponse = syncLoader.response;
            if (this.firstSyncResponse == null || this.firstSyncResponse.IsError())
            {
                this.ProgressStr = L.Get("Loading.Login.Failed", true);
                ResultType result = ResultType.Invalid;
                if (this.firstSyncResponse != null)
                {
                    result = this.firstSyncResponse.Result;
                }
                ShowMessage(result);
                yield break;
            }
        }

        private URLLoader<ResponseLogin> GetLoginActionLoader(SocialInfo social, int loginType)
        {
            var action = new LoginAction(null, social, Version.ToAppVersion());
            var loader = new URLLoader<ResponseLogin>(action);
            return loader;
        }
        
        private URLLoader<ResponseFirstSync> GetFirstSyncLoader(SocialInfo social)
        {
            // A Facebook login sends a profile picture URL built from the uid. Other social types
            // send an empty string.
            var facebookPictureUrl = social.SocialType == SocialType.FACEBOOK ? string.Format("http://graph.facebook.com/{0}/picture?type=large", social.Uid) : string.Empty;
            var action = new FirstSyncAction(null, facebookPictureUrl, RemotePushNotification.Instance.GetToken());
            var loader = new URLLoader<ResponseFirstSync>(action);
            return loader;
        }

        /// <summary>
        /// Does nothing for a null or empty list. Each file adds to the count and size once as it
        /// starts and again through the success callback with the downloaded size. The method then
        /// waits until the count reaches NonCachedByUrlCount.
        /// </summary>
        IEnumerator DownloadCacheFiles(List<FileCacheInfo> cacheFiles)
        {
            if (cacheFiles == null || cacheFiles.Count <= 0)
            {
                yield break;
            }

            StaticObjects.Instance.CacheHelperRetryCount = 0;
            foreach (var file in cacheFiles)
            {
                Assets.DownloadedCount++;
                Assets.DownloadedSizeUrl += file.Size;
                this.ShowAssetDownloadProgress();

                // A per-iteration copy so that the error callback logs the file it was created
                // for.
                FileCacheInfo fileForLambdaCapture = file;
                yield return StartCoroutine(CacheHelper.LoadTextureAtStart(this, file, (fileSize) =>
                {
                    Assets.DownloadedCount++;
                    Assets.DownloadedSizeUrl += fileSize;
                    this.ShowAssetDownloadProgress();
                }, (value) =>
                {
                    Logger.Instance.LogErrorFormat("Title", "DownloadCacheFiles {0} {1} {2}", value, fileForLambdaCapture.Name, fileForLambdaCapture.Url);
                    this.ShowRestartMessage();
                }));
            }

            while (Assets.DownloadedCount < Assets.NonCachedByUrlCount)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Polls each frame until the farm reports it is loaded, then shows the island.
        /// </summary>
        IEnumerator WaitingForFarmLoaded()
        {
            while(!Farm.Farm.Instance.IsFarmLoaded)
            {
                yield return null;
            }

            Farm.Farm.Instance.Island.SetActive(true);
        }

        /// <summary>
        /// Plays the leave sound and cloud transition and gives them half a second before the title
        /// is torn down.
        /// </summary>
        IEnumerator PlayLeaveTitleAnimation()
        {
            SoundManager.Instance.PlaySound("se001_btlin.ogg", SoundType.E_BGM_TYPE, null, 1f, false, false, true);

            VisitClouds.Create(false);
            VisitClouds.Close(true);
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Uses the asset server URL from the first sync when it is present. Otherwise it falls
        /// back to an Assets path under the game server URL.
        /// </summary>
        private string GetAssetServerUrl(ResponseFirstSync responseLogin)
        {
            if (this.firstSyncResponse.AssetsServerURL != null)
            {
                return this.firstSyncResponse.AssetsServerURL;
            }
            else
            {
                return string.Format("{0}/Assets", Define.GameServerURL);
            }
        }

        /// <summary>
        /// The first run stores the current timestamp and marks a new install. A stored value that
        /// does not parse falls back to now for this run only, because the fallback is not saved.
        /// </summary>
        long GetInstalledAt()
        {
            string installedAtString = UnityEngine.PlayerPrefs.GetString("InstalledAt", string.Empty);
            if (string.IsNullOrEmpty(installedAtString))
            {
                installedAtString = Timer.GetTimestamp().ToString();
                UnityEngine.PlayerPrefs.SetString("InstalledAt", installedAtString);
                UnityEngine.PlayerPrefs.Save();

                this.isNewlyInstalled = true;
            }

            if (long.TryParse(installedAtString, out this.installedAt) == false)
            {
                this.installedAt = Timer.GetTimestamp();
            }

            return this.installedAt;
        }

        /// <summary>
        /// Changes the tip every 3 s until the label is gone. With no tip list it repeats the basic
        /// tip.
        /// </summary>
        IEnumerator TipTextChange()
        {
            while (true)
            {
                if (this.labelTip == null)
                {
                    yield break;
                }

                if (L._TipScriptList == null || L._TipScriptList.Count <= 0)
                {
                    this.labelTip.text = L.Get("Tip.Basic", true);
                }
                else
                {
                    int index = UnityEngine.Random.Range(0, L._TipScriptList.Count);
                    this.labelTip.text = L._TipScriptList[index];
                }

                yield return new WaitForSeconds(3.0f);
            }
        }

        /// <summary>
        /// Full once the downloaded count reaches the needed count. Otherwise it sums the three
        /// downloaded sizes, clamps the sum to the total and shows KB converted to MB. For example,
        /// 1536 of 2048 KB shows "(1.5/2.0 MB)" and a bar value of 0.75.
        /// </summary>
        public void ShowAssetDownloadProgress()
        {
            if (Assets.DownloadedCount >= Assets.NeedDownloadCount)
            {
                this.progress.value = 1f;
            }
            else
            {
                float downloadSize = Assets.DownloadedSizeQlt + Assets.DownloadedSizeUrl + Assets.DownloadedSizeAsset;
                if (downloadSize >= Assets.TotalSizeNeedDownload)
                {
                    downloadSize = Assets.TotalSizeNeedDownload;
                }

                this.ProgressStr = string.Format("{0} ({1:F1}/{2:F1} MB)", L.Get("Loading.Asset.Downloading", true), downloadSize / 1024f, Assets.TotalSizeNeedDownload / 1024f);
                var p = downloadSize / Assets.TotalSizeNeedDownload;
                this.progress.value = p;
            }
        }

        /// <summary>
        /// Hands this title to the farm for its initialization. WaitingForFarmLoaded then waits on
        /// IsFarmLoaded.
        /// </summary>
        private void LoadFarmObjects()
        {
            this.ProgressStr = L.Get("Loading.Farm.1", true);
            Farm.Farm.Instance.Initialize(this);
        }

        IEnumerator UnloadUnused()
        {
            Assets.UnloadUnusedResources();
            yield return null;
        }

        /// <summary>
        /// Unloads all assets and reloads scene 0. The session id is cleared so that the next login
        /// gets a new one.
        /// </summary>
        private void LoadingSceneReload()
        {
            AssetLoader.Instance.UnloadAllSync(true);
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);

            NetworkBehaviour.Instance.SessionId = null;
        }

        private void ShowRestartMessage()
        {
            ShowMessage(ResultType.NetworkException);
        }

        /// <summary>
        /// Deco icons that fail to load are skipped. The atlas is registered with UIHelper and its
        /// object hidden.
        /// </summary>
        private void CreateDecoAtlas(List<string> decoIds)
        {
            var texList = new List<Texture>();
            foreach (var decoId in decoIds)
            {
                var path = string.Format("deco_icon/Facility.{0}.png", decoId);
                var tex = Assets.Load<Texture>(path) as Texture2D;
                if (tex != null)
                    texList.Add(tex);
            }

            var atlas = DynamicAtlasMaker.CreateDecoAtlas(texList);
            UIHelper.InitDeco(atlas);

            atlas.gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens the store or update URL from the server info, then quits.
        /// </summary>
        public void DoUpdate()
        {
            Application.OpenURL(this.serverInfo.UpdateUrl);
            Application.Quit();
        }

        /// <summary>
        /// For GLOBAL builds the help URL is a format string filled with the locale.
        /// </summary>
        public void ShowUpdateDescription()
        {
            var url = SystemOption.UpdateHelpPageUrl;
            if (SDKTypeUtil.GetSdkType() == SDKType.GLOBAL)
            {
                url = string.Format(url, GameSettings.GetZendeskLocale());
            }
            Application.OpenURL(url);
        }

        /// <summary>
        /// Runs as a coroutine so that callers can raise a popup before the title is shown, and the
        /// popup waits until then.
        /// </summary>
        public void ShowMessage(ResultType type, string overridenString = null)
        {
            this.StartCoroutine(this.ShowMessageAsync(type, overridenString));
        }
        
        /// <summary>
        /// Waits until the title is shown and then 0.3 s more. The title key is
        /// ResultType.&lt;type&gt; and the text key is ResultType.&lt;type&gt;.Text, unless
        /// overridenString is given, in which case it is first looked up as a localization key.
        /// </summary>
        IEnumerator ShowMessageAsync(ResultType type, string overridenString = null)
        {
            while (!this.isTitleBgShown)
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.3f);

            string title = L.Get(string.Format("ResultType.{0}", type.ToString()), true);
            string text = null;

            if (overridenString == null)
            {
                string key = string.Format("ResultType.{0}.Text", type.ToString());
                if (type == ResultType.UpdateMandatory)
                {
                    text = L.Format(key, this.serverInfo.StringVersion());
                }
                else
                {
                    text = L.Get(key, true);
                }
            }
            else
            {
                if (!L.TryGet(overridenString, out string result, true))
                {
                    text = overridenString; // L에 해당 안되면 overridenString text임
                }
                else
                {
                    text = result;
                }
            }

            this.PrefabPopup.SetActive(true);
            MainPopupUI popup = this.PrefabPopup.GetComponent<MainPopupUI>();
            // All popups share PrefabPopup, so a later message reinitializes whatever is open. The
            // chosen case decides the buttons and whether login becomes blocked.
            switch (type)
            {
                case ResultType.UpdateMandatory:
                    this.isLoginBlocked = true;
                    popup.Init(title, text, true, true, L.Get("Btn.App.Update", true), L.Get("Btn.App.Update.Desc", true), true);
                    popup.SetCallback(new EventDelegate(this.DoUpdate), new EventDelegate(this.ShowUpdateDescription));
                    break;

                case ResultType.UpdateRecommend:
                    popup.Init(title, text, true, true, L.Get("Btn.App.Update", true), L.Get("Btn.App.Update.Desc", true), true);
                    popup.SetCallback(new EventDelegate(this.DoUpdate), new EventDelegate(this.ShowUpdateDescription));
                    break;

                case ResultType.UnderMaintenance:
                    if (this.IsWhiteList())
                    {
                        popup.Init(title, L.Get("UnderMaintenance.WhiteList.Text", true), true, false, L.Get("Btn.Ok", true), string.Empty);
                    }
                    else
                    {
                        this.isLoginBlocked = true;
                        popup.Init(title, text, true, false, L.Get("Btn.Quit", true), string.Empty);
                        popup.SetCallback(new EventDelegate(this.OnQuit), null);
                    }
                    break;

                case ResultType.NetworkDisabled:
                    popup.Init(title, text, true, false, L.Get("Btn.Ok", true), string.Empty);
                    // OK reruns the option fetch instead of restarting the scene.
                    popup.SetCallback(new EventDelegate(this.SystemOptionUpdate), null);
                    break;

                case ResultType.BlockedUser:
                    if (this.remainBlockedTime != 0)
                    {
                        text = L.Format("ResultType.BlockedUser.Text", Timer.ToString(this.remainBlockedTime));
                    }
                    else
                    {
                        text = string.Empty;
                    }
                    popup.Init(title, text, true, false, L.Get("Btn.Quit", true), string.Empty);
                    popup.SetCallback(new EventDelegate(this.OnQuit), null);
                    break;

                case ResultType.DownloadData:
                    popup.Init(title, text, true, false, L.Get("Btn.Ok", true), string.Empty);
                    // OK resumes the paused login through ContinueDoLogin.
                    popup.SetCallback(new EventDelegate(this.ContinueDoLogin), null);
                    break;

                case ResultType.DiskFull:
                    popup.Init(title, text, true, false, L.Get("Btn.Quit", true), string.Empty);
		        	popup.SetCallback(new EventDelegate(this.OnQuit), null);
                    break;

                default:
                    // Any other type shows its negated enum value. For example, a type with value
                    // -5 shows "(Error : 5)", and the button reloads the scene.
                    text = string.Format("{0}\n(Error : {1})", text, -(int)type);
                    popup.Init(title, text, true, false, L.Get("Btn.Restart", true), string.Empty);
                    popup.SetCallback(new EventDelegate(this.LoadingSceneReload), null);
                    break;
            }
        }

        bool IsWhiteList()
        {
            return true;
        }

        /// <summary>
        /// The first call sends only the tag. Later calls also send lastProcessTime minus the
        /// current timestamp, and every call then stores the current timestamp.
        /// </summary>
        private void LoginFirstTimeExperienceTimeline(string nameTag)
        {
            var timestamp = Timer.GetTimestamp();
            if(this.lastProcessTime == 0L)
            {
                Adbrix.firstTimeExperience(nameTag);
            }
            else
            {
                var diff = this.lastProcessTime - timestamp;
                Adbrix.firstTimeExperience(nameTag, diff.ToString());
            }

            this.lastProcessTime = timestamp;
        }

        /// <summary>
        /// Zero until the first timeline event, which is what selects the tag-only call.
        /// </summary>
        private long lastProcessTime;
        /// <summary>
        /// Adds 0.05 every 0.05 s and wraps to 0 at full, about one sweep per second. It skips
        /// steps while paused and ends when progress becomes null.
        /// </summary>
        IEnumerator ChangeProgressbar()
        {
            this.progress.value = 0;
            while (this.progress != null)
            {
                if (!this.isProgressbarPaused)
                {
                    if (this.progress.value >= 1f)
                    {
                        this.progress.value = 0f;
                    }
                    this.progress.value += 0.05f;
                }
                yield return new WaitForSeconds(0.05f);
            }
        }
    }
}
