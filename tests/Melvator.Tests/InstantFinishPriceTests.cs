using System.Collections.Generic;
using Melvator.Data;
using Melvator.GameAction.Adv;
using Melvator.GameAction.BoardQuest;
using Melvator.GameAction.Facility;
using Melvator.GameAction.Field;
using Melvator.GameAction.NpcQuest;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Types;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    /// <summary>
    /// What is finished at once for cash costs the time really left, whatever time left the request names.
    /// </summary>
    public class InstantFinishPriceTests
    {
        [Fact]
        public void TimeLeftIsPaidEvenWhenTheRequestNamesNone()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            user.EarnCurrency("10200000", 100);
            long now = Timer.GetTimestamp();

            // ten minutes to wait: 10 cash (an NPC's call times its factor)
            user.NpcQuest = new List<NpcQuestModel> { new NpcQuestModel { StartedAt = now + 600 } };
            int cash = user.Info.Cash;
            Assert.Equal(ResultType.OK, new NpcQuestInstantCallAction(context, 0, 0).Execute().Result);
            Assert.Equal(cash - Calculator.TimeToCashValue(600, true, SettingData.GetSettingValueAsFloat("NpcQuestInstCallFactor", 1f)), user.Info.Cash);

            user.BoardQuest["0"] = new BoardQuestModel { DeletedAt = now, RegenTime = 600 };
            cash = user.Info.Cash;
            Assert.Equal(ResultType.OK, new BoardQuestBuyAction(context, "0", 0).Execute().Result);
            Assert.Equal(cash - 10, user.Info.Cash);

            user.AdvQuest = AdvQuestHelper.Create(context, null, now + 600);
            cash = user.Info.Cash;
            Assert.Equal(ResultType.OK, new AdvInstanceCallAction(context, -600).Execute().Result);
            Assert.Equal(cash - 10, user.Info.Cash);

            user.AdvDockRepairStartTime = now - SettingData.GetSettingValueAsInteger("RepairTime", 28800) + 600;
            cash = user.Info.Cash;
            Assert.Equal(ResultType.OK, new AdvRepairCompleteInstAction(context, 0).Execute().Result);
            Assert.Equal(cash - 10, user.Info.Cash);

            // a mill under construction (30 seconds) and a broken market under repair (a minute): a cash each
            string mill = TestGame.ObjectIdOf(user, Define.FeedFactoryId);
            user.Facility[mill].Level = 0;
            user.Facility[mill].CreateAt = now;
            cash = user.Info.Cash;
            Assert.Equal(ResultType.OK, new FacilityInstantCompleteAction(context, mill, Define.FeedFactoryId, -30).Execute().Result);
            Assert.Equal(cash - 1, user.Info.Cash);

            string market = TestGame.ObjectIdOf(user, Define.MarketId);
            new FacilityBasicRepairAction(context, market, Define.MarketId).Execute();
            cash = user.Info.Cash;
            Assert.Equal(ResultType.OK, new FacilityBasicRepairCompleteAction(context, market, Define.MarketId, true, 0).Execute().Result);
            Assert.Equal(cash - 1, user.Info.Cash);

            // wheat just sown ripens in two minutes
            string field = TestGame.ObjectIdOf(user, Define.FieldId);
            new FieldProduceAction(context, field, "20100010", false).Execute();
            cash = user.Info.Cash;
            Assert.Equal(ResultType.OK, new FieldInstanceCompleteAction(context, field, 1).Execute().Result);
            Assert.Equal(cash - 2, user.Info.Cash);
        }
    }
}
