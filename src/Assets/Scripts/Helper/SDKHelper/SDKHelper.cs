using System;
using System.Collections;
using System.Collections.Generic;
using LanneRo.Convert;
using UnityEngine;
using Melvator.GameAction.Login;
using Melvator.IAP;
using Melvator.Network;
using Melvator.Response;
using Melvator.Social;
using Melvator.Types;
using Melvator.UI.small;

namespace Melvator.Helper.SDKHelper
{
    /// <summary>
    /// The game's side of the publisher's SDK: login (a guest gets its access key from the game server),
    /// the platforms linked to the account, the terms the player agrees to, and purchases through the store.
    /// </summary>
    public class SDKHelper
    {
        private const string LinkedPlatformsKey = "SDK.LinkedPlatforms";

        private Dictionary<PlatformType, SnsInfo> linkedPlatforms = new Dictionary<PlatformType, SnsInfo>();

        /// <summary>
        /// Reads the platforms linked on this device.
        /// </summary>
        public void Initialize()
        {
            string json = PlayerPrefs.GetString(LinkedPlatformsKey, string.Empty);
            this.linkedPlatforms = string.IsNullOrEmpty(json) ? new Dictionary<PlatformType, SnsInfo>() : JsonConverter.ToObject<Dictionary<PlatformType, SnsInfo>>(json);
        }

        /// <summary>
        /// Logs in with the platform and answers the uid that the game logs in with.
        /// A guest without a uid asks the game server for a new access key.
        /// </summary>
        public void Login(SocialType socialType, Action<string> onLogin, Action<string, string> onError)
        {
            if (socialType == SocialType.GUEST && string.IsNullOrEmpty(SocialPlugin.GetSocialUidFromPrefs(SocialType.GUEST)))
            {
                NetworkBehaviour.Instance.StartCoroutine(this.RequestGuestAccessKey(onLogin, onError));
                return;
            }

            SocialPlugin.GetInstance(socialType).Login(uid =>
            {
                SocialPlugin.SaveSocialUidToPrefs(socialType, uid);
                onLogin(uid);
            }, onError);
        }

        private IEnumerator RequestGuestAccessKey(Action<string> onLogin, Action<string, string> onError)
        {
            var loader = new URLLoader<ResponseGuestAccessKey>(new RequestGuestAccessKeyAction(null, true));
            yield return loader.Load();
            NetworkBehaviour.Instance.Dequeue();

            var response = loader.response;
            if (response == null || response.IsError())
            {
                onError(response == null ? ResultType.NetworkException.ToString() : response.Result.ToString(), "RequestGuestAccessKey");
                yield break;
            }

            SocialPlugin.SaveSocialUidToPrefs(SocialType.GUEST, response.GuestAccessKey);
            onLogin(response.GuestAccessKey);
        }

        /// <summary>
        /// Links the account to the platform through the platform's sign-in.
        /// </summary>
        public void ConnectPlatform(PlatformType platformType, Action<object> onConnected, Action<Error> onError)
        {
            if (platformType != PlatformType.FACEBOOK)
            {
                onError(new Error { code = (int)ResultType.Invalid, message = string.Format("{0} sign-in is not available", platformType) });
                return;
            }

            SocialPlugin.GetInstance(SocialType.FACEBOOK).Login(uid =>
            {
                this.linkedPlatforms[platformType] = new SnsInfo { PlatformType = platformType, Uid = uid };
                this.SaveLinkedPlatforms();
                onConnected(this.linkedPlatforms[platformType]);
            }, (code, message) => onError(new Error { code = (int)ResultType.Invalid, message = string.Format("{0} {1}", code, message) }));
        }

        public void DisConnectPlatform(PlatformType platformType, Action<object> onDisconnected, Action<Error> onError)
        {
            if (!this.linkedPlatforms.Remove(platformType))
            {
                onError(new Error { code = (int)ResultType.NotExistsData, message = string.Format("{0} is not linked", platformType) });
                return;
            }
            this.SaveLinkedPlatforms();
            onDisconnected(platformType);
        }

        public void GetPlatformInfo(Action<Dictionary<PlatformType, SnsInfo>> onInfo, Action<Error> onError)
        {
            onInfo(new Dictionary<PlatformType, SnsInfo>(this.linkedPlatforms));
        }

        /// <summary>
        /// Shows the terms of the agreement.
        /// </summary>
        public void ShowAgreement(AgreementType agreementType)
        {
            string key = string.Format("Agreement.{0}", agreementType);
            CommonUI.Show(L.Get(key, true), L.Get(key + ".Text", true));
        }

        /// <summary>
        /// The player agrees to the terms.
        /// </summary>
        public void Agree(System.Action onAgreed, Action<Error> onError)
        {
            PlayerPrefs.SetInt("SDK.Agreed", 1);
            PlayerPrefs.Save();
            onAgreed();
        }

        /// <summary>
        /// Buys the product in the store; the store answers the paid product or an error.
        /// </summary>
        public void StartProductPurchase(string productId, Action<Product> onPurchased, Action<Error> onError)
        {
            IabPlugin.Instance.Purchase(productId, Guid.NewGuid().ToString(), onPurchased, onError);
        }

        private void SaveLinkedPlatforms()
        {
            PlayerPrefs.SetString(LinkedPlatformsKey, JsonConverter.ToJSON(this.linkedPlatforms));
            PlayerPrefs.Save();
        }
    }
}
