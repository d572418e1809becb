using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class ProfileJobTests
    {
        [Fact]
        public void ProfileNameAndCommentAreSubmitted()
        {
            using (var server = new GameServerProcess())
            {
                var ui = OpenProfile(server, "Farmer");
                var user = User.Instance;

                // a new player has earned no money yet
                Assert.Equal("0", ui.labelTotalGameMoneys.text);

                // the name as typed and sent with the return key, without its line break
                ui.inputName.value = "Farmer Joe\n";
                ui.inputName.Submit();
                Assert.Equal("Farmer Joe", ui.inputName.value);
                Assert.Equal("10/10", ui.labelNameLength.text);
                Assert.True(EngineLoop.RunUntil(() => user.Info.Name == "Farmer Joe", 5000));
                Assert.Equal(L.Get("Profile.Name.Changed"), UIManager.Instance.Get<AlertUI>().LabelText.text);
                Assert.Equal("Farmer Joe", FarmUI.Instance.userState.labelName.text);
                EngineLoop.PressBack();
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<AlertUI>(), 100));

                ui.inputComment.value = "Come and buy my wheat";
                ui.inputComment.Submit();
                Assert.True(EngineLoop.RunUntil(() => user.Info.Comment == "Come and buy my wheat", 5000));
                Assert.Equal(L.Get("Profile.Comment.Changed"), UIManager.Instance.Get<AlertUI>().LabelText.text);
                EngineLoop.PressBack();
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<AlertUI>(), 100));

                TestFarm.Close(ui);
                Assert.False(UIManager.Instance.IsOpened<ProfileUI>());
            }
        }

        [Fact]
        public void UnchangedNameIsNotSentAndAFailedOneIsKept()
        {
            using (var server = new GameServerProcess())
            {
                var ui = OpenProfile(server, "Farmer");
                var user = User.Instance;

                // the same name (or none) is not sent
                Define.GameServerURL = "http://127.0.0.1:1";
                ui.inputName.Submit();
                ui.inputName.value = string.Empty;
                ui.inputName.Submit();
                EngineLoop.RunFrames(60);
                Assert.False(UIManager.Instance.IsOpened<CommonUI>());

                // the server can't be reached: the message shows and the name stays
                ui.inputName.value = "Farmer Joe";
                ui.inputName.Submit();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CommonUI>(), 5000));
                Assert.False(UIManager.Instance.IsOpened<AlertUI>());
                Assert.Equal("Farmer", user.Info.Name);
            }
        }

        /// <summary>
        /// The farm loaded, the player (named so) opens the profile from the state bar.
        /// </summary>
        private static ProfileUI OpenProfile(GameServerProcess server, string name)
        {
            TestFarm.Load(server);
            Tutorial.Tutorial.Instance.ClearAll();
            User.Instance.Info.Name = name; // the name given at the tutorial's name entry
            TestFarm.Press(FarmUI.Instance.userState.level);
            Assert.True(UIManager.Instance.IsOpened<ProfileUI>());
            var ui = UIManager.Instance.Get<ProfileUI>();
            EngineLoop.RunFrames(2);
            Assert.Equal(name, ui.inputName.value);
            Assert.Equal("1", ui.labelLevel.text);
            return ui;
        }
    }
}
