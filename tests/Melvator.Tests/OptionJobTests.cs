using System.Linq;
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
                try
                {
                    TestFarm.Press(TestFarm.MenuButton("BtnSettings"));
                    var options = UIManager.Instance.Get<OptionUI>();
                    EngineLoop.RunFrames(5);
                    Assert.True(options.OptionLanguage.activeSelf);

                    // sound and push are switched off from their buttons and saved
                    TestFarm.Press(options.Bgm);
                    TestFarm.Press(options.SoundEffect);
                    TestFarm.Press(options.GlobalPush);
                    Assert.False(GameSettings.Bgm);
                    Assert.False(GameSettings.SoundEffect);
                    Assert.False(GameSettings.IsNoticeGlobal);

                    // the options open on their basic page; the Alert tab shows the pushes instead
                    var all = options.ContainerAlert.transform.Find("AllCheck").gameObject;
                    Assert.False(all.activeInHierarchy);
                    TestFarm.Press(options.AlertToggle.gameObject);
                    Assert.True(options.ContainerAlert.activeSelf);
                    Assert.False(options.ContainerBasic.activeSelf);

                    // "all" switches the local pushes off, then on again
                    Assert.True(options.AllCheck);
                    TestFarm.Press(all);
                    Assert.False(GameSettings.IsNoticeField || GameSettings.IsNoticeMidnight);
                    Assert.False(options.AllCheck);
                    TestFarm.Press(all);
                    Assert.True(GameSettings.IsNoticeField && GameSettings.IsNoticeMidnight);
                    Assert.True(options.AllCheck);

                    TestFarm.Press(options.BasicToggle.gameObject);
                    Assert.False(options.ContainerAlert.activeSelf);
                    TestFarm.Press(options.Bgm);
                    TestFarm.Press(options.SoundEffect);
                    TestFarm.Press(options.GlobalPush);
                    Assert.True(GameSettings.Bgm && GameSettings.SoundEffect && GameSettings.IsNoticeGlobal);

                    // the language list offers only the locales of the app info (LocaleList "en")
                    TestFarm.Press(options.OptionLanguage);
                    var language = UIManager.Instance.Get<OptionLanguageUI>();
                    EngineLoop.RunFrames(5);
                    Assert.Equal(new[] { "en", "English" }, language.Flags.Select(x => x.name));
                    Assert.True(language.Flags[0].activeSelf);
                    Assert.False(language.Flags[1].activeSelf);

                    // choosing one closes the options and loads the language's texts
                    TestFarm.Press(language.Flags[0]);
                    Assert.False(UIManager.Instance.IsOpened<OptionUI>());
                    Assert.False(UIManager.Instance.IsOpened<OptionLanguageUI>());
                    Assert.True(UIManager.Instance.IsOpened<LanguageLoadUI>());
                    Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<LanguageLoadUI>(), 1000));
                    Assert.Equal("en", GameSettings.Locale);
                    Assert.Equal("OK", L.Get("Btn.Ok"));
                }
                finally
                {
                    GameSettings.Locale = "English";
                }
            }
        }
    }
}
