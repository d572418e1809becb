/*
 * Reusable popup with optional OK and NO buttons, animated by tween components on the same object.
 * Init resets and replays the scale, alpha and position tweens, fills the labels, clears earlier
 * button handlers and wires the shown buttons to close. SetCallback then adds caller actions.
 * Closing only deactivates the object, so the same instance can be shown again.
 */
using System.Collections;
using UnityEngine;
using Melvator;
using Melvator.Action;
using Melvator.Farm;

namespace Melvator.UI.small
{
    public class MainPopupUI : MonoBehaviour
    {
        public UILabel LabelTitle;
        public UILabel LabelText;
        public UIGrid Grid;
        public UIButton BtnOK;
        public UIButton BtnNO;
        public UILabel LabelBtnOk;
        public UILabel LabelBtnNo;

        public void OnClose()
        {
            StartCoroutine(OnCloseCoroutine());
        }

        IEnumerator OnCloseCoroutine()
        {
            TweenScale tweenScale = GetComponent<TweenScale>();
            TweenAlpha tweenAlpha = GetComponent<TweenAlpha>();
            // Alpha fades out over 0.2 s to match the wait below. The duration is set back to 0.4
            // s before hiding, so the next opening fades in at that speed.
            tweenAlpha.duration = 0.2f;

            tweenScale.PlayForward();
            tweenAlpha.PlayReverse();

            yield return new WaitForSeconds(0.2f);
            tweenAlpha.duration = 0.4f;
            gameObject.SetActive(false);
        }

        public void Init(string title, string text, bool showOK, bool showNO, string ok, string no)
        {
            Init(title, text, showOK, showNO, ok, no, false);
        }

        public void Init(string title, string text, bool showOK, bool showNO, string ok, string no, bool notClosedForNoBtn)
        {
            gameObject.GetComponent<TweenScale>().ResetToBeginning();
            gameObject.GetComponent<TweenAlpha>().ResetToBeginning();
            gameObject.GetComponent<TweenPosition>().ResetToBeginning();

            gameObject.GetComponent<TweenScale>().PlayForward();
            gameObject.GetComponent<TweenAlpha>().PlayForward();
            gameObject.GetComponent<TweenPosition>().PlayForward();

            UIHelper.ChangeFont(gameObject);

            LabelTitle.text = title;
            LabelText.text = text;

            BtnOK.gameObject.SetActive(showOK);
            BtnNO.gameObject.SetActive(showNO);

            // Clearing first stops handlers from an earlier use of this popup from firing again.
            BtnOK.onClick.Clear();
            BtnNO.onClick.Clear();

            Grid.Reposition();

            if (showOK) {
                LabelBtnOk.text = string.IsNullOrEmpty(ok) ? L.Get("Btn.Ok") : ok;
                BtnOK.onClick.Add(new EventDelegate(OnClose));
            }
            if (showNO) {
                LabelBtnNo.text = string.IsNullOrEmpty(no) ? L.Get("Btn.Cancel") : no;

                // With notClosedForNoBtn set, the NO button gets no close handler, and closing is
                // left to whatever callback the caller adds.
                if (notClosedForNoBtn == false)
                {
                    BtnNO.onClick.Add(new EventDelegate(OnClose));
                }
            }
        }

        public void SetCallback(EventDelegate ok, EventDelegate no)
        {
            // Callbacks are added only to buttons that Init made active, so SetCallback has to
            // follow Init.
            if (ok != null && BtnOK.gameObject.activeSelf) {
                BtnOK.onClick.Add(ok);
            }
            if (no != null && BtnNO.gameObject.activeSelf) {
                BtnNO.onClick.Add(no);
            }
        }
    }
}
