using System.Collections.Generic;
using Melvator.GameAction.Field;
using Melvator.GameAction.NpcQuest;
using Melvator.GameAction.Quest;
using Melvator.Model;
using Melvator.Types;
using Xunit;

namespace Melvator.Tests
{
    public class QuestTests
    {
        private const string Money = "10100000";

        [Fact]
        public void FirstMainQuestIsCompletedByAHarvest()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string field = TestGame.ObjectIdOf(user, Define.FieldId);
            Assert.Equal("1", user.Quests["Main"].Id);

            // quest 1: gather 2 of 20100010 from a field; rewards 10 game money and 5 exp
            new FieldProduceAction(context, field, "20100010", false).Execute();
            new FieldGatherAction(context, field).Execute();
            int money = user.GetCurrency(Money);
            int exp = user.Info.Exp;

            Assert.Equal(ResultType.OK, new QuestCompleteAction(context, "Main").Execute().Result);

            Assert.Equal(money + 10, user.GetCurrency(Money));
            Assert.Equal(exp + 5, (int)user.Info.Exp);
            Assert.Equal("2", user.Quests["Main"].Id);
        }

        [Fact]
        public void FilledNpcQuestIsFollowedByTheNextWithRewards()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            user.NpcQuest.Add(new NpcQuestModel
            {
                Id = 1,
                Box = new List<BoxInfo> { new BoxInfo("20100010", 2) { Completed = true }, new BoxInfo("20100010", 2) { Completed = true } },
            });

            Assert.Equal(ResultType.OK, new NpcQuestCompleteAction(context, 0).Execute().Result);

            Assert.Equal(2, user.NpcQuest[0].Id);
            Assert.Equal(2, user.NpcQuest[0].Reward.Count);
            Assert.Equal(2, user.NpcQuest[0].Box.Count);
            Assert.All(user.NpcQuest[0].Box, box => Assert.False(box.Completed));
        }

        [Fact]
        public void NpcQuestRewardIsReceived()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            var reward = new BoxRewardInfo { ObjectType = ObjectType.Item, DataId = "20700010", Count = 2 };
            user.NpcQuest.Add(new NpcQuestModel { Reward = new List<BoxRewardInfo> { reward } });
            int axes = user.GetItemCount("20700010");

            Assert.Equal(ResultType.OK, new NpcQuestGetRewardAction(context, 0, 0).Execute().Result);

            Assert.Equal(axes + 2, user.GetItemCount("20700010"));
            Assert.True(reward.Received);
        }
    }
}
