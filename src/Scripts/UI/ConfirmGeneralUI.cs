/*
 * Two-button confirmation whose title, text, button labels and callbacks are set through
 * write-only properties. The callback setters append to the buttons' click lists, and Start
 * appends OnClose to both. When callbacks are assigned before Start runs, a tap runs the caller's
 * delegate first and then closes. OnClose clears both lists and fades the panel out before
 * UIManager closes it.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using System.Collections;

namespace Melvator.UI.small
{
    public class ConfirmGeneralUI : UIBase
    {
        public UILabel LabelTitle;
        public UILabel LabelText;

        public UIButton BtnOk;
        public UIButton BtnCancel;

        public UILabel LabelOk;
        public UILabel LabelCancel;

        public string Title
        {
            set
            {
                LabelTitle.text = value;
            }
        }

        public string Text
        {
            set
            {
                LabelText.text = value;
            }
        }

        public string OkText
        {
            set
            {
                LabelOk.text = value;
            }
        }

        public string CancelText
        {
            set
            {
                LabelCancel.text = value;
            }
        }

        /// <summary>
        /// Each assignment adds another delegate rather than replacing the earlier one.
        /// </summary>
        public EventDelegate OkCallback
        {
            set
            {
                BtnOk.onClick.Add(value);
            }
        }

        public EventDelegate CancelCallback
        {
            set
            {
                BtnCancel.onClick.Add(value);
            }
        }
        
        /// <summary>
        /// Public, and set once closing begins so OnClose runs only once.
        /// </summary>
        public bool isClosed = false;
        public override void OnBackBtn()
        {
            OnClose();
        }
        
        public void OnClose()
        {
            if (isClosed) return;

            isClosed = true;
            // Clearing stops further taps from running callbacks during the 0.2 second fade.
            BtnCancel.onClick.Clear();
            BtnOk.onClick.Clear();
            StartCoroutine(OnCloseCoroutine());
        }

        IEnumerator OnCloseCoroutine()
        {
            GetComponent<TweenScale>().PlayForward();
            HOTween.To(gameObject.GetComponent<UIPanel>(), .2f, "alpha", 0f, false, EaseType.Linear, 0f);
            yield return new WaitForSeconds(0.2f);
            UIManager.Instance.Close(this);
        }
            
        // Use this for initialization
        void Start()
        {
            BtnCancel.onClick.Add(new EventDelegate(OnClose));
            BtnOk.onClick.Add(new EventDelegate(OnClose));
        }
    }
}
