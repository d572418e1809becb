/*
 * Shows a one-button alert with a message, an optional highlight sprite and an optional callback,
 * then closes with a short scale-and-fade. Every Show overload passes its arguments on to the
 * three-argument version, which sets the labels and stores the callback. OnClose is reached from
 * the button or the back key; it runs the callback once and then asks UIManager to close the panel
 * after the fade.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using System.Collections;
using Melvator.Data;
using Melvator.Farm;

namespace Melvator.UI.small
{
    public class AlertUI : UIBase
    {
        public UILabel LabelText;
        public UILabel LabelBtn;
        public UISprite Light;

        /// <summary>
        /// Guards OnClose so a second tap or back press during the fade does not run the callback
        /// again or start another close.
        /// </summary>
        private bool isClosed = false;

        public EventDelegate Callback
        {
            get;
            set;
        }

        public void Show(string text)
        {
            Show(text, null, false);
        }

        public void Show(string text, bool hasLight)
        {
            Show(text, null, hasLight);
        }

        public void Show(string text, EventDelegate callback)
        {
            Show(text, callback, false);
        }

        public void Show(string text, EventDelegate callback, bool hasLight)
        {
            LabelText.text = text;
            LabelBtn.text = L.Get("Btn.Ok");
            Callback = callback;

            // The light is only ever switched on here; when hasLight is false its active state is
            // left as it was.
            if (hasLight)
            {
                Light.gameObject.SetActive(true);
            }
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            if (isClosed) return;
            isClosed = true;
            if (Callback != null)
            {
                Callback.Execute();
            }
            StartCoroutine(OnCloseCoroutine());
        }

        private IEnumerator OnCloseCoroutine()
        {
            GetComponent<TweenScale>().PlayForward();
            // The 0.2 second fade matches the wait below, so the panel is closed only after it has
            // turned transparent.
            HOTween.To(gameObject.GetComponent<UIPanel>(), 0.2f, "alpha", 0f, false, EaseType.Linear, 0f);
            yield return new WaitForSeconds(0.2f);
            UIManager.Instance.Close(this);
        }
    }
}
