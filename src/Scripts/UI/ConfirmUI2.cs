/*
 * Two-button confirmation like the others, with the title and body set together by SetText and
 * both button labels by SetBtnText. The callback properties append to the click lists and Start
 * appends OnClose to both buttons. OnClose runs once, clears both lists so no callback fires
 * twice, fades the panel for 0.2 seconds and then asks UIManager to close it.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using System.Collections;

namespace Melvator.UI.small
{
    public class ConfirmUI2 : UIBase
    {
        public string CancelText
        {
            set
            {
                labelCancel.text = value;
            }
        }

        public string OkText
        {
            set 
            {
                labelOk.text = value;
            }
        }

        public EventDelegate cancelCallback
        {
            set 
            {
                // Appends rather than replaces, so assigning twice runs both delegates on one tap.
                btnCancel.onClick.Add(value);
            }
        }

        public EventDelegate okCallback
        {
            set 
            {
                btnOk.onClick.Add(value);
            }
        }

        public UILabel labelText;

        public UILabel labelCancel;
        public UIButton btnCancel;

        public UILabel labelOk;
        public UIButton btnOk;
        public UILabel labelTitle;
        public UILabel labelWarning;
        public UILabel labelDesc;

        private bool isClosed = false;
        public override void OnBackBtn()
        {
            OnClose();
        }
        
        public void OnClose()
        {
            // Repeat taps or back presses during the fade are ignored.
            if (isClosed) return;

            isClosed = true;
            btnCancel.onClick.Clear();
            btnOk.onClick.Clear();
            StartCoroutine(OnCloseCoroutine());
        }

        IEnumerator OnCloseCoroutine()
        {
            GetComponent<TweenScale>().PlayForward();
            HOTween.To(gameObject.GetComponent<UIPanel>(), .2f, "alpha", 0f, false, EaseType.Linear, 0f);
            yield return new WaitForSeconds(0.2f);
            UIManager.Instance.Close(this);
        }

        #region UI

        // Use this for initialization
        void Start()
        {
            btnCancel.onClick.Add(new EventDelegate(OnClose));
            // Added in Start, after callbacks assigned before it runs, so those delegates run
            // first.
            btnOk.onClick.Add(new EventDelegate(OnClose));
        }

        /// <summary>
        /// Sets the title and body in one call; there is no property for these two.
        /// </summary>
        public void SetText(string title, string content)
        {
            this.labelTitle.text = title;
            this.labelText.text = content;
        }

        /// <summary>
        /// Goes through the OkText and CancelText setters.
        /// </summary>
        public void SetBtnText(string okText, string cancelText)
        {
            this.OkText = okText;
            this.CancelText = cancelText;
        }
        #endregion
    }
}
