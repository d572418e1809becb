using UnityEngine;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class PrivateBoardJobTests
    {
        [Fact]
        public void ArticleIsWrittenOnTheOwnBoard()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();

                TestFarm.Press(TestFarm.MenuButton("BtnBoard"));
                Assert.True(UIManager.Instance.IsOpened<BoardUI>());
                var board = UIManager.Instance.Get<BoardUI>();
                // fetched: nothing written yet
                Assert.True(EngineLoop.RunUntil(() => board.LabelNoList.gameObject.activeSelf, 1000));
                Assert.False(board.IsLoading);

                TestFarm.Press(board.transform.Find("BtnWrite").gameObject);
                Assert.True(UIManager.Instance.IsOpened<BoardWriteUI>());
                var write = UIManager.Instance.Get<BoardWriteUI>();

                // nothing typed, or more than fifty letters: not sent
                var send = write.transform.Find("BtnWrite").gameObject;
                TestFarm.Press(send);
                write.InputChat.value = new string('a', 51);
                Assert.Equal("51/50", write.LabelChatLength.text);
                TestFarm.Press(send);
                EngineLoop.RunFrames(10);
                Assert.True(UIManager.Instance.IsOpened<BoardWriteUI>());

                write.InputChat.value = "Nice farm!";
                TestFarm.Press(send);
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<BoardWriteUI>(), 1000));
                // the board is fetched again
                Assert.True(board.IsLoading);
                Assert.True(EngineLoop.RunUntil(() => !board.IsLoading, 1000));
                Assert.True(UIManager.Instance.IsOpened<BoardUI>());
            }
        }
    }
}
