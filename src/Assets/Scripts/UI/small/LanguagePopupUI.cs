using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.UnityUtils;

namespace Melvator.UI.small
{
    /// <summary>
    /// First-start language choice on the title (global builds with no locale yet): each flag is named after its
    /// locale; choosing one sets GameSettings.Locale, reloads the texts and the font, then runs the title's callback.
    /// </summary>
    public class LanguagePopupUI : MonoBehaviour
    {
        public UIGrid Grid;
        public List<GameObject> Flags;

        private EventDelegate callback;
        private bool isSelected = false;

        public void Init(EventDelegate callback)
        {
            this.callback = callback;
            this.isSelected = false;

            // The locales this build offers, when the system options already name them.
            List<string> locales = new List<string>();
            if (!string.IsNullOrEmpty(SystemOption.LocaleList))
            {
                foreach (string locale in SystemOption.LocaleList.Split(','))
                {
                    if (!string.IsNullOrEmpty(locale.Trim()))
                    {
                        locales.Add(locale.Trim());
                    }
                }
            }

            for (int i = 0; i < Flags.Count; ++i)
            {
                if (null == Flags[i] || string.IsNullOrEmpty(Flags[i].name))
                {
                    continue;
                }

                Flags[i].SetActive(locales.Count == 0 || locales.Contains(Flags[i].name.Trim()));
            }

            Grid.Reposition();
        }

        public void OnSelect(GameObject obj)
        {
            if (isSelected || null == obj || string.IsNullOrEmpty(obj.name))
            {
                return;
            }
            isSelected = true;

            StartCoroutine(SelectCoroutine(obj.name.Trim()));
        }

        private IEnumerator SelectCoroutine(string locale)
        {
            GameSettings.Locale = locale;
            UIHelper.InitLocalScript();

            yield return StartCoroutine(UIHelper.LoadFont(locale, null));

            TweenScale tweenScale = GetComponent<TweenScale>();
            if (tweenScale != null)
            {
                tweenScale.PlayReverse();
            }
            yield return new WaitForSeconds(0.2f);

            if (callback != null)
            {
                callback.Execute();
            }
            Destroy(gameObject);
        }
    }
}
