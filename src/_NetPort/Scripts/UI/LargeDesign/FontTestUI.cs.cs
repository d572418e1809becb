/*
 * Runs a test panel that downloads a font asset bundle and then lets buttons swap the locale, the
 * font and the sample text on a set of labels. FontDownload starts a coroutine that fetches the
 * bundle, stores it in the static fontAsset and sets _loaded, while a second coroutine reports
 * progress on TextLabel. PressBtn and ChangeFont return without effect until _loaded is true. The
 * chosen locale is kept in a static field, so GetTextLabel and RandomStr read whatever PressBtn
 * last stored there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class FontTestUI : MonoBehaviour
    {
        public UILabel LanguageLabel;
        public UILabel TextLabel;
        public UILabel FontLabel;

        #region Instance

        /// <summary>
        /// Values start at 1 so that the trailing digit of a button name maps straight onto a
        /// member.
        /// </summary>
        private enum LocaleEnum
        {
            Korean = 1,
            Japanese = 2,
            English = 3,
        }

        /// <summary>
        /// Like LocaleEnum, these are matched to the trailing digit of "Label2Btn" button names and
        /// turned into asset names by GetFontName.
        /// </summary>
        private enum FontEnum
        {
            Arial = 1,
            SeoulNamsanEb = 2,
            FOT_SEURAT_PRO_B = 3,
            CooperBlackStd = 4,
            NotoSansCjKjp = 5,
            Jkgl3 = 6,
        }

        /// <summary>
        /// Static, so it is shared by every instance and outlives deactivation, although Awake
        /// resets it to English.
        /// </summary>
        private static LocaleEnum _currentLocale;

        #endregion Instance

        /// <summary>
        /// Static bundle handle, filled only after a successful download and read by ChangeFont for
        /// every font except the built-in one.
        /// </summary>
        private static AssetBundle fontAsset;
        private bool _loaded;


        void Awake()
        {
            _loaded = false;

            // The locale is reset on each Awake, so a reopened panel starts from English text
            // sets.
            _currentLocale = LocaleEnum.English;
            ChangeFont(FontEnum.Arial);
            LanguageLabel.text = "Ready";
        }

        public void FontDownload()
        {
            StartCoroutine(CO_FontDownload());
        }

        /// <summary>
        /// Builds the bundle URL from the server address and the platform folder, then downloads it
        /// and waits for completion.
        /// </summary>
        IEnumerator CO_FontDownload()
        {
            var assetServerUrl = $"{Define.GameServerURL}/Assets";
            // LoadFromCacheOrDownload reuses a cached bundle only when this version number
            // matches, so changing it forces a fresh download.
            const int versioNum = 55;

            string AssetBaseUrl = $"{assetServerUrl}/{Assets.GetPlatformNameForAssetBundles()}";

            var assetbundleItemUrl = $"{AssetBaseUrl}/{"font"}.unity3d";
            TextLabel.text = assetbundleItemUrl;

            WWW www = WWW.LoadFromCacheOrDownload(assetbundleItemUrl, versioNum);

            // Runs alongside this coroutine and only updates the label; the wait below is what
            // blocks until the download ends.
            StartCoroutine(ShowDownlaodProgress(www));

            yield return www;
            // A null bundle without an error string is treated as a failure too, leaving _loaded
            // false so the buttons stay inactive.
            if (www.error != null || null == www.assetBundle)
            {
                Debug.LogErrorFormat("www.error occur {0} {1}", www.error, null == www.assetBundle);
                yield break;
            }

            fontAsset = www.assetBundle;
            _loaded = true;
            TextLabel.text = "Download Compeleted";
        }

        /// <summary>
        /// Polls every half second; for example progress 0.4567 shows "downloading 45.7 %". It
        /// stops once progress passes 0.9, so the last value shown is at most 90 % until the
        /// completion text replaces it.
        /// </summary>
        private IEnumerator ShowDownlaodProgress(WWW www)
        {
            while (true)
            {
                var progress = www.progress;
                if (progress > 0.9f)
                {
                    yield break;
                }
                TextLabel.text = $"downloading {Math.Round((progress * 100), 1)} %";

                yield return new WaitForSeconds(0.5f);
            }
        }

        public void OnClose()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The button's name selects the action by prefix, and its last character is parsed as a
        /// number: "Label2Btn3" selects font value 3. int.Parse throws if that character is not a
        /// digit.
        /// </summary>
        public void PressBtn(GameObject btnGameObject)
        {
            if (_loaded == false)
                return;

            string btnGoName = btnGameObject.name;
            UIToggle toggle = btnGameObject.GetComponent<UIToggle>();
            // Buttons whose toggle component is disabled are ignored.
            if (toggle.enabled == false)
            {
                return;
            }

            if (btnGoName.StartsWith("Label1Btn")) // Change locale
            {
                var strFontNum = btnGoName.Substring(btnGoName.Length - 1);
                var curEnumVal = int.Parse(strFontNum);
                // The cast accepts any digit, including ones with no enum member; such a locale
                // then gets no text sets from GetTextLabel.
                _currentLocale = (LocaleEnum)curEnumVal;

                LanguageLabel.text = _currentLocale.ToString();
            }
            else if (btnGoName.StartsWith("Label2Btn")) //Change Font
            {
                var strFontNum = btnGoName.Substring(btnGoName.Length - 1);
                var curEnumVal = int.Parse(strFontNum);
                var curFontEnum = (FontEnum)curEnumVal;

                ChangeFont(curFontEnum);
            }
            else if(btnGoName.StartsWith("Label3Btn")) //Change Text
            {
                var strFontNum = btnGoName.Substring(btnGoName.Length - 1);
                var curEnumVal = int.Parse(strFontNum);

                string tempText = GetTextLabel(curEnumVal);
                // The text index is resolved against the locale chosen earlier, so changing locale
                // alone does not refresh the label.
                TextLabel.text = tempText ?? "Null " + curEnumVal;

            }
        }

        /// <summary>
        /// Index 1 gives digits for every locale; indices 2 to 5 depend on the current locale;
        /// anything else, or an unlisted locale, yields an empty string.
        /// </summary>
        private string GetTextLabel(int strType)
        {
            if (strType == 1)
            {
                return "123456789";
            }

            if (_currentLocale.Equals(LocaleEnum.Korean))
            {
                switch (strType)
                {
                    case 2:
                        return "가나다라마바사아자차카타파하";
                    case 3:
                        return "각난닫랄맘밥삿앙잦찿캌탙팦핳";
                    case 4:
                        return "ㄱㄴㄷㄹㅁㅂㅅㅇㅈㅊㅋㅌㅍㅎ";
                    case 5:
                        return "學而時習之不亦說乎";
                }
            }
            else if (_currentLocale.Equals(LocaleEnum.Japanese))
            {
                switch (strType)
                {
                    case 2:
                        return "あいうえおかきくけこさしすせそたちつてとなに";
                    case 3:
                        return "再タップで確定";
                    case 4:
                        return "亜哀愛悪握圧扱安案暗以衣位囲医依委";
                    case 5:
                        return "亞惡壓圍醫爲壹榮營銳衞驛悅謁圓鹽緣";
                }
            }
            else if (_currentLocale.Equals(LocaleEnum.English))
            {
                switch (strType)
                {
                    case 2:
                        return "ABCDEFGHIJLKMN";
                    case 3:
                        return "OPQRSTUVWXYZ";
                    case 4:
                        return "abcdefghijklmn";
                    case 5:
                        return "opqrstuvwxyz";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Fills a list for the current locale and returns one entry at random; the final branch
        /// guarantees at least one entry, so Next never receives zero.
        /// </summary>
        private string RandomStr()
        {
            List<string> strList = new List<string>();

            if (_currentLocale.Equals(LocaleEnum.Korean))
            {
                strList.Add("ㅋㅋㅋㅋㅋㅋㅋ");
                strList.Add("테스트 하는 글자");
                strList.Add("정말 간절하게 원하면 전 우주가 나서서 다 같이 도와준다, 그리고 꿈이 이뤄진다");
                strList.Add("다람쥐 헌 쳇바퀴에 타고파");
                strList.Add("동틀녘 햇빛 작품. 닭 콩팥 훔친 집사");
                strList.Add("첫 흙 담은 팥쥐 컵 좋게 컵 읊던 첫 팀");
                strList.Add("흙 찬 컵 옆 잗탕 맛 해태 옆 치킨집 닭맛");
                strList.Add("동틀 녘 햇빛 포개짐 코털 팽대감네 첩 좋소.");
                strList.Add("쵸코볼은 티피가 맛좋다.");
                strList.Add("답 알면 퀴즈가 초토화, 풋!");
                strList.Add("벼 훑고 참외 사자 코피 나다");
            }
            else if (_currentLocale.Equals(LocaleEnum.Japanese))
            {
                strList.Add("(｀・ω・´) ヽ(；▽；)ノ");
                strList.Add("レベル 0から拡張できます");
                strList.Add("いろはにほへと ちりぬるを");
                strList.Add("わかよたれそ つねならむ");
                strList.Add("うゐのおくやま けふこえて");
                strList.Add("あさきゆめみし ゑひもせす");
                strList.Add("色はにほへど 散りぬるを");
                strList.Add("我が世たれぞ 常ならむ");
                strList.Add("有為の奥山 今日越えて");
                strList.Add("浅き夢見じ 酔ひもせず");
            }
            else if (_currentLocale.Equals(LocaleEnum.English))
            {
                strList.Add("Lorem ipsum dolor sit amet, ");
                strList.Add("consectetur adipisicing elit, ");
                strList.Add("sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. ");
                strList.Add("Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. ");
                strList.Add("Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur. ");
                strList.Add("Excepteur sint occaecat cupidatat non proident, ");
                strList.Add("sunt in culpa qui officia deserunt mollit anim id est laborum.");
            }
            else
            {
                strList.Add(_currentLocale.ToString());
            }

            // Next(n) returns an index from 0 to n-1, so the lookup stays in range.
            System.Random r = new System.Random();
            int rInt = r.Next(strList.Count);

            return strList[rInt];
        }

        public void TestBtn()
        {
            TextLabel.text = RandomStr();
        }

        /// <summary>
        /// Grows TextLabel by one point per press and gives it a random color whose channels each
        /// lie between 50/255 and 199/255.
        /// </summary>
        public void ChangeFontStyleBtn()
        {
            System.Random r = new System.Random();
            Color rCol = new Color((r.Next(50, 200) / 255.0f), (r.Next(50, 200) / 255.0f), (r.Next(50, 200) / 255.0f));

            int size = TextLabel.fontSize;
            TextLabel.fontSize = size + 1;
            // Resets to 15 when the old size exceeded 50 or when the label kept its old size; for
            // example 51 is set to 52 and then reset to 15.
            if (size > 50 || size == TextLabel.fontSize)
                TextLabel.fontSize = 15;

            TextLabel.color = rCol;
        }

        /// <summary>
        /// Frees assets no longer referenced, which lets the effect of swapping fonts on memory be
        /// observed.
        /// </summary>
        public void UnloadUnusedBtn()
        {
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Maps each font value to the asset name used both inside the bundle and under the
        /// Resources folder; unknown values give null.
        /// </summary>
        private static string GetFontName(FontEnum fontEnum)
        {
            switch (fontEnum)
            {
                case FontEnum.Arial:
                    return "Arial";
                case FontEnum.SeoulNamsanEb:
                    return "SeoulNamsanEB";
                case FontEnum.FOT_SEURAT_PRO_B:
                    return "FOT-SeuratPro-B";
                case FontEnum.CooperBlackStd:
                    return "CooperBlackStd";
                case FontEnum.NotoSansCjKjp:
                    return "NotoSansCJKjp-Regular";
                case FontEnum.Jkgl3:
                    return "JKG-L_3";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Resolves a font in order: the built-in font for Arial, then the downloaded bundle, then
        /// a Resources fallback, logging each failure along the way.
        /// </summary>
        private void ChangeFont(FontEnum fontEnum)
        {
            // Returns until a download has completed and set _loaded.
            if (_loaded == false)
                return;

            var fontName = GetFontName(fontEnum);
            if (fontName == null)
            {
                Debug.LogError("FontName is Null " + fontEnum, gameObject);
            }
            Font currentFont = null;

            if (fontEnum.Equals(FontEnum.Arial))
            {
                currentFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
            }
            else
            {
                // Bundle asset paths are matched in lower case, so "JKG-L_3" becomes
                // "assets/assetbundles/font/jkg-l_3".
                string assetBundleName = string.Format("assets/assetbundles/{0}/{1}", "font", fontName).ToLower();

                fontAsset.LoadAllAssets();
                if (null != fontAsset)
                {
                    currentFont = fontAsset.LoadAsset(assetBundleName, typeof(Font)) as Font;
                }
                if (null == currentFont)
                {
                    Debug.LogErrorFormat("fontAsset Load Failed {0} : {1}", fontName, assetBundleName);
                    // Fallback looks for a font shipped in the build under Resources/Font with the
                    // same name.
                    currentFont = Resources.Load<Font>(($"Font/{fontName}"));

                    if (currentFont == null)
                    {
                        Debug.LogErrorFormat("Resources Load Failed {0} : {1}", fontName, assetBundleName);
                    }
                }
            }

            if (null == currentFont)
            {
                Debug.LogError("CurrentFont is Null " + fontName, gameObject);
            }

            // Labels are updated even when loading failed, in which case TextLabel gets a null
            // font and FontLabel shows the name or a "Font Null" marker.
            FontLabel.text = fontName ?? ("Font Null " + fontEnum);
            TextLabel.trueTypeFont = currentFont;
        }
    }
}
