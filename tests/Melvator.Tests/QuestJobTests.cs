using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UnityUtils;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class QuestJobTests
    {
        private const string Money = "10100000";

        [Fact]
        public void QuestIsOpenedFromItsButtonCompletedAndTheNextOnesShortcutTaken()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                int money = User.Instance.GetCurrency(Money);
                int exp = User.Instance.Info.Exp;

                // quest 1 (gather 2 wheat from a field) before it is done: its button shows its mission and rewards,
                // with no shortcut for a field's harvest; the screen closes from its close button
                var quest = OpenMainQuest();
                Assert.Equal("1", quest.QuestId);
                Assert.False(quest.IsComplete);
                Assert.True(quest.missionSlots[0].gameObject.activeSelf);
                Assert.False(quest.missionSlots[1].gameObject.activeSelf);
                Assert.EndsWith("/2[-]", quest.missionSlots[0].labelCount.text);
                Assert.Equal("10", quest.labelRewardGameMoney.text);
                Assert.Equal("5", quest.labelRewardExp.text);
                Assert.False(quest.btnShortcut.gameObject.activeSelf);
                Assert.False(quest.btnOk.gameObject.activeSelf);
                TestFarm.Press(quest.CloseBtnContainer.transform.Find("BtnClose").gameObject);
                Assert.False(UIManager.Instance.IsOpened<QuestUI>());
                Assert.Equal("1", User.Instance.Quests["Main"].Id);

                // its story is told again from the replay button
                TestFarm.Press(OpenMainQuest().transform.Find("BtnReplay").gameObject);
                EngineLoop.RunFrames(30);
                Assert.Equal(L.Get("Story.Quest.1"), UIManager.Instance.Get<StoryUI>().View.GetComponentInChildren<StoryBalloon>().label.text);
                UIManager.Instance.CloseAll();

                // two wheat gathered from a field: the client's gather leaves the count to the server's answer (CheckMissions),
                // which its stand-in leaves empty
                User.Instance.Quests["Main"].MissionsCount[0] = 2;

                quest = OpenMainQuest();
                Assert.True(quest.IsComplete);
                Assert.False(quest.CloseBtnContainer.activeSelf);
                TestFarm.Press(quest.btnOk.gameObject);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.Quests["Main"].Id == "2", 1000));
                Assert.Equal(money + 10, User.Instance.GetCurrency(Money));
                Assert.Equal(exp + 5, (int)User.Instance.Info.Exp);
                EngineLoop.RunFrames(10);
                UIManager.Instance.CloseAll(); // the next quest's story and screen, which opened by themselves

                // quest 2 (make chicken feed): its shortcut takes the camera to the feed mill and closes the screen
                quest = OpenMainQuest();
                Assert.Equal("2", quest.QuestId);
                Assert.True(quest.btnShortcut.gameObject.activeSelf);
                var mill = Farm.Farm.Instance.Terrain.Facilities.Values.First(x => x.DataId == Define.FeedFactoryId).transform.position;
                float distance = Vector3.Distance(MainCamera.Instance.transform.position, mill);
                TestFarm.Press(quest.btnShortcut.gameObject);
                EngineLoop.RunFrames(60);
                Assert.False(UIManager.Instance.IsOpened<QuestUI>());
                Assert.True(Vector3.Distance(MainCamera.Instance.transform.position, mill) < distance);
            }
        }

        // the main quest's button in the farm screen's quest list
        private static QuestUI OpenMainQuest()
        {
            var button = FarmUI.Instance.questList.GetComponentsInChildren<QuestListButton>().Single(x => x.QuestType == "Main");
            TestFarm.Press(button.gameObject);
            EngineLoop.RunFrames(5);
            Assert.True(UIManager.Instance.IsOpened<QuestUI>());
            return UIManager.Instance.Get<QuestUI>();
        }
    }
}
