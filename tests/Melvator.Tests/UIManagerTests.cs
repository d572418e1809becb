using UnityEngine;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Xunit;

namespace Melvator.Tests
{
    public class UIManagerTests
    {
        [Fact]
        public void ScreensOpenOnTopAndCloseByBackButtonCloseAndCloseAll()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var manager = UIManager.Instance;
                Assert.Equal(0, manager.GetOpenUICount());

                // the menu's settings open the options; its language button opens the language screen over them
                TestFarm.Press(TestFarm.MenuButton("BtnSettings"));
                var options = manager.Get<OptionUI>();
                Assert.True(manager.IsOpened<OptionUI>());
                TestFarm.Press(options.OptionLanguage);
                Assert.True(manager.IsOpened<OptionLanguageUI>());
                Assert.Equal(2, manager.GetOpenUICount());
                Assert.IsType<OptionLanguageUI>(manager.Get<UIBase>());

                // the back button (a tap outside the screens) closes the top one only
                Back();
                Assert.False(manager.IsOpened<OptionLanguageUI>());
                Assert.True(manager.IsOpened<OptionUI>());
                Back();
                Assert.Equal(0, manager.GetOpenUICount());

                // Close closes the one screen and runs its close callback
                bool closed = false;
                options = manager.Open<OptionUI>(() => closed = true);
                manager.Close(options);
                Assert.True(closed);
                Assert.False(manager.IsOpened<OptionUI>());

                // CloseAll closes every open one
                TestFarm.Press(TestFarm.MenuButton("BtnSettings"));
                TestFarm.Press(manager.Get<OptionUI>().OptionLanguage);
                manager.CloseAll();
                Assert.Equal(0, manager.GetOpenUICount());
                Assert.False(manager.backgroundClicker.gameObject.activeSelf);
            }
        }

        [Fact]
        public void StoryIsNotClosedByTheBackButton()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();

                var story = UIManager.Instance.Open<StoryUI>();
                Back();
                Assert.True(UIManager.Instance.IsOpened<StoryUI>());
                UIManager.Instance.Close(story);
                Assert.Equal(0, UIManager.Instance.GetOpenUICount());
            }
        }

        // The back button: the tap on the dimmed background behind the screens (the stand-in has no back key).
        private static void Back()
        {
            var clicker = UIManager.Instance.backgroundClicker;
            Assert.True(clicker.gameObject.activeSelf);
            clicker.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
        }
    }
}
