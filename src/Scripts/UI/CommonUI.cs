/*
 * General message box with a title, text and up to two buttons, opened through static Show helpers
 * that get an instance from UIManager and configure it. Init decides which buttons appear and
 * fills their click lists, placing any caller delegate before Close. Close clears both lists,
 * plays a scale-and-fade, resets the network error-popup flag and closes the panel. SetText can
 * relabel the buttons after opening.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using System.Collections;
using Melvator.Network;
using Melvator.Farm;
using Melvator.Sound;

namespace Melvator.UI.small
{
    public class CommonUI : UIBase
    {
        public UILabel labelTitle;
        public UILabel labelText;
        public UIGrid grid;
        public UIButton btnOK;
        public UIButton btnNO;
        public UILabel labelBtnOk;
        public UILabel labelBtnNo;
        public GameObject TitleBg;
        public GameObject NoTitleBg;
        
        /// <summary>
        /// Makes Close run only once, even if both buttons or the back key fire during the fade.
        /// </summary>
        private bool isClosed = false;

        public static CommonUI Show(string title, string text)
        {
            return Show(title, text, null, null);
        }
        
        public static CommonUI ShowOnlyNegative(string title, string text)
        {
            return Show(title, text, null, null, true);
        }

        public static CommonUI Show(string title, string text, EventDelegate ok)
        {
            return Show(title, text, ok, null);
        }

        public static CommonUI ShowOnlyPositive(string title, string text, EventDelegate ok)
        {
            // When Open returns null, setup is skipped and null goes back to the caller.
            CommonUI ui = UIManager.Instance.Open<CommonUI>();
            if (ui != null)
            {
                ui.InitOnlyPositive(title, text, ok);
            }
            return ui;
        }

        public static CommonUI Show(string title, string text, EventDelegate ok, EventDelegate no, bool onlyNegative = false)
        {
            CommonUI ui = UIManager.Instance.Open<CommonUI>();
            if (ui != null)
            {
                ui.Init(title, text, ok, no, onlyNegative);
            }
            return ui;
        }

        protected void Init(string title, string text, EventDelegate ok, EventDelegate no, bool onlyNegative)
        {
            labelTitle.text = title;
            labelText.text = text;

            labelBtnOk.text = L.Get("Btn.Ok");
            labelBtnNo.text = L.Get("Btn.Cancel");

            // title UI 제목이 없는 경우 없애버림.
            bool noTitle = string.IsNullOrEmpty(title);
            if (TitleBg != null)
            {
                TitleBg.SetActive(!noTitle);
            }

            if (NoTitleBg != null)
            {
                NoTitleBg.SetActive(noTitle);
            }

            // Without an ok delegate only one button shows: OK by default, Cancel when
            // onlyNegative is true. With an ok delegate both show, even when no is null.
            if (ok == null)
            {
                btnOK.gameObject.SetActive(!onlyNegative);
                btnNO.gameObject.SetActive(onlyNegative);
            }
            else
            {
                btnOK.gameObject.SetActive(true);
                btnNO.gameObject.SetActive(true);
            }

            if (btnOK.gameObject.activeSelf)
            {
                // Cleared first so delegates from an earlier setup do not pile up; the caller's
                // delegate is added before Close so it runs first.
                btnOK.onClick.Clear();
                if (ok != null)
                {
                    btnOK.onClick.Add(ok);
                }
                btnOK.onClick.Add(new EventDelegate(Close));
            }

            if (btnNO.gameObject.activeSelf)
            {
                btnNO.onClick.Clear();
                if (no != null)
                {
                    btnNO.onClick.Add(no);
                }
                btnNO.onClick.Add(new EventDelegate(Close));
            }

            // Lays the grid out again after buttons were switched on or off.
            grid.Reposition();
        }
        
        /// <summary>
        /// Like Init but shows OK alone; it leaves the button labels as they are and does not
        /// reposition the grid.
        /// </summary>
        protected void InitOnlyPositive(string title, string text, EventDelegate ok)
        {
            labelTitle.text = title;
            labelText.text = text;

            btnOK.gameObject.SetActive(true);
            btnNO.gameObject.SetActive(false);

            // title UI 제목이 없는 경우 없애버림.
            bool noTitle = string.IsNullOrEmpty(title);
            if (TitleBg != null)
            {
                TitleBg.SetActive(!noTitle);
            }

            if (NoTitleBg != null)
            {
                NoTitleBg.SetActive(noTitle);
            }

            btnOK.onClick.Clear();
            if (ok != null)
            {
                btnOK.onClick.Add(ok);
            }
            btnOK.onClick.Add(new EventDelegate(Close));
        }

        public void SetText(string ok, string no)
        {
            // A null or empty argument keeps the current label.
            if (!string.IsNullOrEmpty(ok))
            {
                labelBtnOk.text = ok;
            }
            if (!string.IsNullOrEmpty(no))
            {
                labelBtnNo.text = no;
            }
        }
        
        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            if (isClosed) return;

            isClosed = true;

            // Clearing the click lists stops a further tap from running the caller's delegates
            // during the fade.
            btnOK.onClick.Clear();
            btnNO.onClick.Clear();

            StartCoroutine(OnCloseCoroutine());
        }

        IEnumerator OnCloseCoroutine()
        {
            GetComponent<TweenScale>().PlayForward();
            HOTween.To(gameObject.GetComponent<UIPanel>(), .2f, "alpha", 0f, false, EaseType.Linear, 0f);
            yield return new WaitForSeconds(0.2f);
            // Resets NetworkBehaviour's error-popup flag after the fade, just before the panel
            // closes.
            NetworkBehaviour.Instance.IsShowErrorPopup = false;
            UIManager.Instance.Close(this);
        }
   }
}
