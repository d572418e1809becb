/*
 * Drives a login settings panel that chooses the game server URL and the user id, stores them in
 * ObscuredPrefs and applies the server to Define.GameServerURL. Start must run first: until isInit
 * is set, ChangeServer and ChangeUid do nothing. On start, the saved URL is matched against the
 * preset servers, and an unmatched URL is kept as a custom server. Toggle and button callbacks
 * then switch the server, issue a new guest uid, or wipe prefs and cache.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Farm;
using Melvator.Util;
using Melvator.Data;
using Melvator;
using System.Collections.Generic;
using Melvator.Social;
using System;
using Melvator.Helper.SDKHelper;
using Melvator.Tutorial;
using Melvator.Types;

namespace Melvator.UI.Large
{
    public class LoginSettingUI : MonoBehaviour
    {
        public Title TitleUI;
        public UILabel serverUrlLabel;
        public UILabel uidLabel;
        public UIToggle ServerQABtn;
        public UIToggle ServerDevBtn;
        public UIToggle ServerLocalBtn;
        public UIToggle ServerAutoBtn;
        public UIToggle UidNewBtn;
        public enum UidType
        {
            SDK,
            CUSTOM
        }
        private enum ServerType
        {
            Dev,
            QA,
            Local,
            Auto,
            Custom
        }
        public class ServerInfo
        {
            public UIToggle Target { get; set; }
            public string URL { get; set; }
        }
        public class UidInfo
        {
            public UIToggle Target { get; set; }
            public string Uid { get; set; }
        }
        public class LoginTypeInfo
        {
            public UIToggle Target { get; set; }
            public string Type { get; set; }
        }
        /// <summary>
        /// Holds presets for QA, Dev and Local only. Auto and Custom have no entry and are handled
        /// in ChangeServer without a lookup.
        /// </summary>
        Dictionary<ServerType, ServerInfo> ServerInfos;
        Dictionary<UidType, UidInfo> UidInfos;
        bool isInit = false;
        SocialType socialType;

        void Start()
        {
            // Set before the other steps because ChangeServer and ChangeUid ignore calls until it
            // is true.
            isInit = true;
            InitInfos();
            SetDefaultValue();
        }

        private void InitInfos()
        {
            ServerInfos = new Dictionary<ServerType, ServerInfo>();
            ServerInfos.Add(ServerType.QA, new ServerInfo { Target = ServerQABtn, URL = "http://dev.gameserver.example/global_qa" });
            ServerInfos.Add(ServerType.Dev, new ServerInfo { Target = ServerDevBtn, URL = Version.OSType == OSType.IOS ? "http://dev.gameserver.example/devios" : "http://dev.gameserver.example/dev" });
            ServerInfos.Add(ServerType.Local, new ServerInfo { Target = ServerLocalBtn, URL = "http://localhost:6601" });
            UidInfos = new Dictionary<UidType, UidInfo>();
        }

        private void SetDefaultValue()
        {
            string url = ObscuredPrefs.GetString("LoginServerUrl");
            string uid = SocialPlugin.CurrentSocialPlugin.GetSocialUid();
            socialType = SocialPlugin.GetSocialTypeFromPrefs();
            string type = ObscuredPrefs.GetString("LoginType");
            bool isCustom = true;
            foreach (var info in ServerInfos)
            {
                // The first preset whose URL matches the saved one gets its toggle switched on. If
                // none match, the saved URL is applied as a custom server.
                if (url.Equals(info.Value.URL))
                {
                    info.Value.Target.value = true;
                    ChangeServer(info.Key);
                    isCustom = false;
                    break;
                }
            }
            if (isCustom)
            {
                ChangeServer(ServerType.Custom, url);
            }
            // The uid reported by the current social plugin is always applied as a custom uid at
            // startup.
            ChangeUid(UidType.CUSTOM, uid);
        }

        /// <summary>
        /// Resolves the URL for the chosen type, shows it, saves it and makes it the live server
        /// URL. Auto takes the title screen's server URL, and if that is missing the url argument,
        /// null by default, is used. Custom keeps the url it was given.
        /// </summary>
        private void ChangeServer(ServerType serverType, string url = null)
        {
            if (isInit == false)
            {
                return;
            }
            if (serverType == ServerType.Auto)
            {
                if (TitleUI.serverInfo != null)
                {
                    url = TitleUI.serverInfo.Url;
                }
            }
            else if (serverType != ServerType.Custom)
            {
                url = ServerInfos[serverType].URL;
            }
            serverUrlLabel.text = url;

            ObscuredPrefs.SetString("LoginServerUrl", url);
            Define.GameServerURL = url;

            // 서버 수동 선택시 자동 런칭 비활성화
            if (serverType == ServerType.Auto)
            {
                ObscuredPrefs.SetInt("LoginInit", 0);
            }
            else
            {
                ObscuredPrefs.SetInt("LoginInit", 3);
            }
        }

        /// <summary>
        /// Saves the uid as the guest social uid and sets CustomLogin to 0 for SDK or 1 for a
        /// custom uid. It also removes the tutorial prefs key and refreshes the user id shown on
        /// the title screen.
        /// </summary>
        private void ChangeUid(UidType uidType, string uid = null)
        {
            if (isInit == false)
            {
                return;
            }
            var customLogin = uidType.Equals(UidType.SDK) ? 0 : 1;
            ObscuredPrefs.SetInt("CustomLogin", customLogin);

            if (uidLabel != null)
            {
                uidLabel.text = uid;
            }

            SocialPlugin.SaveSocialUidToPrefs(SocialType.GUEST, uid);

            ObscuredPrefs.DeleteKey(Tutorial.Tutorial.Instance.tutorialPrefsKey);
            TitleUI.ShowUserId(true);
        }

        /// <summary>
        /// NGUI toggle callbacks fire when a toggle is switched on or off, so the server changes
        /// only when this toggle becomes on.
        /// </summary>
        public void OnServerQA(GameObject obj)
        {
            bool value = obj.GetComponent<UIToggle>().value;
            if (value)
            {
                ChangeServer(ServerType.QA);
            }
        }

        public void OnServerDev(GameObject obj)
        {
            bool value = obj.GetComponent<UIToggle>().value;
            if (value)
            {
                ChangeServer(ServerType.Dev);
            }
        }

        public void OnServerLocal(GameObject obj)
        {
            bool value = obj.GetComponent<UIToggle>().value;
            if (value)
            {
                ChangeServer(ServerType.Local);
            }
        }

        public void OnServerAuto(GameObject obj)
        {
            bool value = obj.GetComponent<UIToggle>().value;
            if (value)
            {
                ChangeServer(ServerType.Auto);
            }
        }

        /// <summary>
        /// Applies "guest" right away, then replaces it with the uid returned by the SDK guest
        /// login. If the login fails, the error is logged and "guest" remains.
        /// </summary>
        public void OnNewUid()
        {
            ChangeUid(UidType.CUSTOM, "guest");
            var sdk = SDKFactory.GetSDK();
            sdk.Login(SocialType.GUEST, (uid) =>
            {
                ChangeUid(UidType.CUSTOM, uid);
            }, (code, msg) =>
            {
                Debug.LogErrorFormat("Fetching new access key failed: {0} {1}", code, msg);
            });
        }

        public void OnChangeUid()
        {
            // Whatever is typed into the uid label, with surrounding whitespace trimmed, becomes
            // the custom uid.
            ChangeUid(UidType.CUSTOM, uidLabel.text.Trim());
        }

        /// <summary>
        /// Clears both the plain and the obscured preference stores, including the server and uid
        /// chosen here.
        /// </summary>
        public void CleanPlayerPrefs()
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();

            ObscuredPrefs.DeleteAll();
            ObscuredPrefs.Save();

            Debug.Log("Prefs cleared");
        }

        public void CleanCache()
        {
            Caching.CleanCache();
            ResourceHelper.ClearData();
            Debug.Log("Cache cleared");
        }

        /// <summary>
        /// Saves pending ObscuredPrefs changes before hiding the given panel object.
        /// </summary>
        public void OnClose(GameObject obj)
        {
            ObscuredPrefs.Save();
            obj.SetActive(false);
        }
    }
}
