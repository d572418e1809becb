using System.IO;
using UnityEngine;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class ScreenshotJobTests
    {
        [Fact]
        public void ScreenshotIsTakenFromTheFarmMenu()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);

                // the tutorial keeps the menu shut
                TestFarm.Press(TestFarm.MenuButton("BtnScreenShot"));
                Assert.False(UIManager.Instance.IsOpened<ScreenshotUI>());

                Tutorial.Tutorial.Instance.ClearAll();
                int pictures = Directory.GetFiles(Application.persistentDataPath, "*.jpg").Length;
                TestFarm.Press(TestFarm.MenuButton("BtnScreenShot"));
                TestFarm.Press(UIManager.Instance.Get<ScreenshotUI>().transform.Find("BtnCurrent").gameObject);
                Assert.False(UIManager.Instance.IsOpened<ScreenshotUI>());
                Assert.True(ScreenshotManager.Instance.IsDoing);
                Assert.False(FarmUI.Instance.homeContainer.gameObject.activeSelf);

                // the picture is written to the app's folder; only Android has a gallery to add it to, so this
                // platform says that it wasn't saved
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CommonUI>(), 1000));
                Assert.Equal(pictures + 1, Directory.GetFiles(Application.persistentDataPath, "*.jpg").Length);
                var result = UIManager.Instance.Get<CommonUI>();
                Assert.Equal(L.Get("Btn.Menu.ScreenShot.Result"), result.labelTitle.text);
                Assert.Equal(L.Get("Btn.Menu.ScreenShot.Failure"), result.labelText.text);

                // then the farm's menus come back
                Assert.True(EngineLoop.RunUntil(() => !ScreenshotManager.Instance.IsDoing, 1000));
                Assert.True(FarmUI.Instance.homeContainer.gameObject.activeSelf);
            }
        }
    }
}
