using System.Collections;
using UnityEngine;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.UI.Large
{
    /// <summary>
    /// Loading screen shown after a language is chosen in the options: sets GameSettings.Locale, downloads and loads
    /// the locale's font, reloads the texts (UIHelper.InitLocalScript), applies the font to the UI and closes.
    /// </summary>
    public class LanguageLoadUI : UIBase
    {
        public UILabel LabelText;
        public UIProgressBar Progress;

        private bool isLoading = false;

        public override void OnBackBtn()
        {
            // Not closable while the language loads.
        }

        public void Init(string locale)
        {
            if (isLoading || string.IsNullOrEmpty(locale))
            {
                return;
            }
            isLoading = true;

            StartCoroutine(LoadCoroutine(locale));
        }

        private IEnumerator LoadCoroutine(string locale)
        {
            LabelText.text = L.Get("Loading.Data.Font", true);
            Progress.value = 0f;

            GameSettings.Locale = locale;

            yield return StartCoroutine(Assets.DownloadFont(locale, (float progress) => Progress.value = progress));
            yield return StartCoroutine(UIHelper.LoadFont(locale, null));

            UIHelper.InitLocalScript();
            LabelText.text = L.Get("Loading.Data.Font", true);
            Progress.value = 1f;

            UIRoot root = StaticObjects.UIRoot;
            if (root != null)
            {
                UIHelper.ChangeFont(root.gameObject);
            }

            yield return null;

            isLoading = false;
            UIManager.Instance.Close(this);
        }
    }
}
