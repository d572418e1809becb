using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Large;
using Xunit;

namespace Melvator.Tests
{
    public class QuestJobTests
    {
        private const string Money = "10100000";

        [Fact]
        public void FirstQuestIsCompletedFromItsScreen()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                int money = User.Instance.GetCurrency(Money);
                int exp = User.Instance.Info.Exp;

                // quest 1 (gather 2 wheat from a field) before it is done: the screen shows the way there
                var quest = OpenMainQuest();
                Assert.False(quest.IsComplete);
                Assert.Equal("10", quest.labelRewardGameMoney.text);
                Assert.Equal("5", quest.labelRewardExp.text);
                Assert.True(quest.CloseBtnContainer.activeSelf);
                quest.OnOk();
                Assert.False(UIManager.Instance.IsOpened<QuestUI>());
                Assert.Equal("1", User.Instance.Quests["Main"].Id);
                Assert.Equal(money, User.Instance.GetCurrency(Money));

                // two wheat gathered from a field: the client's gather leaves the count to the server's answer (CheckMissions),
                // which its stand-in leaves empty
                User.Instance.Quests["Main"].MissionsCount[0] = 2;

                quest = OpenMainQuest();
                Assert.True(quest.IsComplete);
                Assert.False(quest.CloseBtnContainer.activeSelf);
                quest.OnOk();
                Assert.True(EngineLoop.RunUntil(() => User.Instance.Quests["Main"].Id == "2", 1000));
                Assert.Equal(money + 10, User.Instance.GetCurrency(Money));
                Assert.Equal(exp + 5, (int)User.Instance.Info.Exp);
                Assert.False(UIManager.Instance.IsOpened<QuestUI>());
            }
        }

        // the quest list's button for the main quest (the stand-in's farm screen has no buttons in its list)
        private static QuestUI OpenMainQuest()
        {
            var quest = UIManager.Instance.Open<QuestUI>();
            quest.Show("Main", true);
            EngineLoop.RunFrames(5);
            Assert.True(UIManager.Instance.IsOpened<QuestUI>());
            return quest;
        }
    }
}
