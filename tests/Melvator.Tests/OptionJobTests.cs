using UnityEngine;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UnityUtils;
using Xunit;

namespace Melvator.Tests
{
    public class OptionJobTests
    {
        [Fact]
        public void OptionsSaveTheTogglesAndChangeTheLanguage()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                AddLanguageFlags("en", "Korean");
                // a build whose app info opens the language option (data/config doesn't)
                SystemOption.OpenOptionLanguage = true;
                try
                {
                    FarmUI.Instance.OnMenuSettings();
                    var options = UIManager.Instance.Get<OptionUI>();
                    EngineLoop.RunFrames(5);
                    Assert.True(options.OptionLanguage.activeSelf);

                    // sound and push are switched off and saved
                    options.ToggleBgm();
                    options.ToggleSoundEffect();
                    options.ToggleGlobalPush();
                    Assert.False(GameSettings.Bgm);
                    Assert.False(GameSettings.SoundEffect);
                    Assert.False(GameSettings.IsNoticeGlobal);

                    // one local push off clears "all"; "all" switches them all on again
                    options.ToggleLocalPushField();
                    options.CheckAllCheck();
                    Assert.False(GameSettings.IsNoticeField);
                    Assert.False(options.AllCheck);
                    options.AllAlertCheck();
                    Assert.True(GameSettings.IsNoticeField);
                    Assert.True(options.AllCheck);

                    options.ToggleBgm();
                    options.ToggleSoundEffect();
                    options.ToggleGlobalPush();
                    Assert.True(GameSettings.Bgm && GameSettings.SoundEffect && GameSettings.IsNoticeGlobal);

                    // the language list offers only the locales of the app info (LocaleList "en")
                    options.OnLanguage();
                    var language = UIManager.Instance.Get<OptionLanguageUI>();
                    EngineLoop.RunFrames(5);
                    Assert.True(language.Flags[0].activeSelf);
                    Assert.False(language.Flags[1].activeSelf);
                    language.OnSelect(language.Flags[1]);
                    Assert.True(UIManager.Instance.IsOpened<OptionLanguageUI>());
                    Assert.Equal("English", GameSettings.Locale);

                    // choosing one closes the options and loads the language's texts
                    language.OnSelect(language.Flags[0]);
                    Assert.False(UIManager.Instance.IsOpened<OptionUI>());
                    Assert.False(UIManager.Instance.IsOpened<OptionLanguageUI>());
                    Assert.True(UIManager.Instance.IsOpened<LanguageLoadUI>());
                    Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<LanguageLoadUI>(), 1000));
                    Assert.Equal("en", GameSettings.Locale);
                    Assert.Equal("OK", L.Get("Btn.Ok"));
                }
                finally
                {
                    SystemOption.OpenOptionLanguage = false;
                    GameSettings.Locale = "English";
                }
            }
        }

        // The language screen's prefab holds a flag for each language, named after its locale.
        private static void AddLanguageFlags(params string[] locales)
        {
            var prefab = Assets.Load<GameObject>("UI/Prefab/UI/OptionLanguageUI.prefab");
            foreach (string locale in locales)
            {
                var flag = new GameObject(locale);
                flag.transform.SetParent(prefab.transform, false);
                prefab.GetComponent<OptionLanguageUI>().Flags.Add(flag);
            }
        }
    }
}
