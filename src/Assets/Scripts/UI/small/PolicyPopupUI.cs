/*
 * Policy agreement popup. Init fills the title, then each label in LabelText from keys
 * Text.Policy.0, Text.Policy.1 and onward, then the button label. Agreeing goes through the SDK.
 * On success or error the popup closes, runs the callback and destroys itself, but only success
 * sets GameSettings.IsPolicyAgreed.
 */
using System.Collections;
using Melvator.Helper.SDKHelper;
using System;
using UnityEngine;
using Melvator.UnityUtils;

namespace Melvator.UI.small
{

    public class PolicyPopupUI : MonoBehaviour
    {
        public UILabel LabelTitle;
        public System.Collections.Generic.List<UILabel> LabelText;
        public UILabel LabelBtnOk;
        EventDelegate callback;

        public void OnClose()
        {
            StartCoroutine(OnCloseCoroutine());
        }

        IEnumerator OnCloseCoroutine()
        {
            TweenScale tweenScale = GetComponent<TweenScale>();
            TweenAlpha tweenAlpha = GetComponent<TweenAlpha>();
            tweenAlpha.duration = 0.2f;

            tweenScale.PlayForward();
            tweenAlpha.PlayReverse();

            yield return new WaitForSeconds(0.2f);
            
            // The callback runs after the 0.2 s close animation and before the object is
            // destroyed, so SetCallback has to be called before the popup closes.
            callback.Execute();
            Destroy(gameObject);
        }

        public void Init()
        {
            LabelTitle.text = L.Get("Title.Policy");
            for (int i = 0, size = LabelText.Count; i < size; ++i)
                LabelText[i].text = L.Get(String.Format("Text.Policy.{0}", i));
            LabelBtnOk.text = L.Get("Btn.Agree");
        }

        public void SetCallback(EventDelegate callback) {
            this.callback = callback;
        }

        public void OnClickUsePolicy()
        {
            SDKFactory.GetSDK().ShowAgreement(AgreementType.UsePolicy);
        }

        public void OnClickPrivacyPolicy()
        {
            SDKFactory.GetSDK().ShowAgreement(AgreementType.PrivacyPolicy);
        }

        public void OnAgree()
        {
            SDKHelper sdk = SDKFactory.GetSDK();

            sdk.Agree(() => {
                GameSettings.IsPolicyAgreed = true;
                OnClose();
            }, (error) => {
                Debug.LogError("SDK ERROR" + error.message);
                OnClose();
            });
        }
    }
}
