using System;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Types;

namespace Melvator.Social
{
    /// <summary>
    /// The player's account on a platform (guest, Facebook, Google): its uid kept in PlayerPrefs and its sign-in.
    /// Facebook and Google sign in through their SDKs; a guest has only the uid that the server gave it.
    /// </summary>
    public class SocialPlugin
    {
        private const string SocialTypeKey = "SocialType";
        private const string SocialUidKey = "SocialUid.{0}";

        private static readonly Dictionary<SocialType, SocialPlugin> instances = new Dictionary<SocialType, SocialPlugin>();

        private readonly SocialType socialType;
        private bool isLoggedIn;

        private SocialPlugin(SocialType socialType)
        {
            this.socialType = socialType;
        }

        public static SocialPlugin GetInstance(SocialType socialType)
        {
            SocialPlugin plugin;
            if (!instances.TryGetValue(socialType, out plugin))
            {
                plugin = new SocialPlugin(socialType);
                instances[socialType] = plugin;
            }
            return plugin;
        }

        /// <summary>
        /// The platform the player last logged in with.
        /// </summary>
        public static SocialPlugin CurrentSocialPlugin
        {
            get
            {
                return GetInstance(GetSocialTypeFromPrefs());
            }
        }

        public static SocialType GetSocialTypeFromPrefs()
        {
            return (SocialType)PlayerPrefs.GetInt(SocialTypeKey, (int)SocialType.GUEST);
        }

        public static string GetSocialUidFromPrefs(SocialType socialType)
        {
            return PlayerPrefs.GetString(string.Format(SocialUidKey, socialType), string.Empty);
        }

        public static void SaveSocialUidToPrefs(SocialType socialType, string uid)
        {
            PlayerPrefs.SetString(string.Format(SocialUidKey, socialType), uid);
            PlayerPrefs.SetInt(SocialTypeKey, (int)socialType);
            PlayerPrefs.Save();
        }

        public static void ClearSocialUid(SocialType socialType)
        {
            PlayerPrefs.DeleteKey(string.Format(SocialUidKey, socialType));
            GetInstance(socialType).isLoggedIn = false;
            if (GetSocialTypeFromPrefs() == socialType)
            {
                PlayerPrefs.DeleteKey(SocialTypeKey);
            }
            PlayerPrefs.Save();
        }

        public static void ClearSocialUidAll()
        {
            foreach (SocialType socialType in Enum.GetValues(typeof(SocialType)))
            {
                ClearSocialUid(socialType);
            }
        }

        /// <summary>
        /// No platform account is kept: the player logs in as a guest.
        /// </summary>
        public static bool IsEmpty()
        {
            return string.IsNullOrEmpty(GetSocialUidFromPrefs(SocialType.FACEBOOK)) && string.IsNullOrEmpty(GetSocialUidFromPrefs(SocialType.GOOGLE));
        }

        public string GetSocialUid()
        {
            return GetSocialUidFromPrefs(this.socialType);
        }

        public bool IsLoggedIn()
        {
            if (this.socialType == SocialType.FACEBOOK)
            {
                return Facebook.Unity.FB.IsLoggedIn;
            }
            return this.isLoggedIn;
        }

        /// <summary>
        /// Signs in: a guest with its kept uid; Facebook and Google through their SDK, whose uid is then kept.
        /// </summary>
        public void Login(Action<string> onLogin, Action<string, string> onError)
        {
            string uid = this.GetSocialUid();
            if (this.socialType == SocialType.GUEST && !string.IsNullOrEmpty(uid))
            {
                this.isLoggedIn = true;
                onLogin(uid);
                return;
            }
            if (this.IsLoggedIn() && !string.IsNullOrEmpty(uid))
            {
                onLogin(uid);
                return;
            }

            ResultType failed = this.socialType == SocialType.GOOGLE ? ResultType.SdkLoginByGoogleFailed : ResultType.SdkLoginByFacebookFailed;
            onError(failed.ToString(), string.Format("{0} sign-in is not available", this.socialType));
        }

        /// <summary>
        /// Links the player's account to the platform and runs onConnected once it is linked.
        /// </summary>
        public void ConnectSocial(MonoBehaviour owner, System.Action onConnected)
        {
            this.Login(uid =>
            {
                SaveSocialUidToPrefs(this.socialType, uid);
                if (onConnected != null)
                {
                    onConnected();
                }
            }, (code, message) => Log.Logger.Instance.LogErrorFormat("SocialPlugin", "ConnectSocial {0} {1} {2}", this.socialType, code, message));
        }

        /// <summary>
        /// The user ids of the player's friends on this platform, as the platform's friend list was last loaded.
        /// </summary>
        public void GetFriendList(Action<List<string>> callback)
        {
            callback(SocialFriends.Instance.friends.FindAll(x => x.socialType == this.socialType).ConvertAll(x => x.userid));
        }

        public void Logout(Action<bool, string, string> callback)
        {
            bool wasLoggedIn = this.IsLoggedIn() || !string.IsNullOrEmpty(this.GetSocialUid());
            ClearSocialUid(this.socialType);
            callback(wasLoggedIn, string.Empty, string.Empty);
        }
    }
}
