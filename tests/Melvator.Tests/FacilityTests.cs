using Melvator.GameAction.Facility;
using Melvator.Model;
using Melvator.Response;
using Melvator.Types;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class FacilityTests
    {
        private const string Money = "10100000";

        [Fact]
        public void OvenIsBoughtAndStartsBuilding()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            TestGame.NewFarmGrid();
            int money = user.GetCurrency(Money);

            var response = (ResponseBuyFacility)new FacilityBuyAction(context, Define.OvenId, false, 10, 30).Execute();

            Assert.Equal(ResultType.OK, response.Result);
            Assert.Equal(money - 200, user.GetCurrency(Money));
            FacilityModel oven = user.Facility[response.objectId];
            Assert.Equal(Define.OvenId, oven.DataId);
            Assert.Equal(FacilityState.InProgress, oven.GetBuildState());
            Assert.Equal(2, oven.SlotCount);
        }

        [Fact]
        public void BuiltOvenIsActivated()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            TestGame.NewFarmGrid();
            string oven = ((ResponseBuyFacility)new FacilityBuyAction(context, Define.OvenId, false, 10, 30).Execute()).objectId;
            int exp = user.Info.Exp;
            user.Facility[oven].CreateAt -= 60;

            Assert.Equal(ResultType.OK, new FacilityActivateAction(context, oven).Execute().Result);

            Assert.Equal(1, user.Facility[oven].Level);
            Assert.Equal(exp + 10, (int)user.Info.Exp);
        }

        [Fact]
        public void FieldIsMoved()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            TestGame.NewFarmGrid();
            string field = TestGame.ObjectIdOf(user, Define.FieldId);

            Assert.Equal(ResultType.OK, new FacilityLandAction(context, field, Define.FieldId, true, 10, 30, null).Execute().Result);

            Assert.Equal(10, user.Facility[field].Col);
            Assert.Equal(30, user.Facility[field].Row);
            Assert.True(user.Facility[field].Rotate);
        }

        [Fact]
        public void MelvatorIsStored()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string melvator = TestGame.BuyMelvator(context);

            Assert.Equal(ResultType.OK, new FacilityStoreAction(context, melvator).Execute().Result);

            Assert.True(user.Facility[melvator].IsStored);
            Assert.Equal(1, user.GetFacilityStoreCount("30001"));
        }

        [Fact]
        public void FeedMillIsUpgradedWithAJewel()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string mill = TestGame.ObjectIdOf(user, Define.FeedFactoryId);
            user.EarnItem("20602000", 1, true);

            Assert.Equal(ResultType.OK, new FacilityUpgradeAction(context, Define.FeedFactoryId, FacilityUpgradeType.IncreaseExpReward).Execute().Result);

            Assert.Equal(0, user.GetItemCount("20602000"));
            Assert.Equal(1, user.Facility[mill].UpgradeInfo.IncreaseExpRewardLevel);
        }

        [Fact]
        public void BrokenMarketIsRepaired()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string market = TestGame.ObjectIdOf(user, Define.MarketId);
            int money = user.GetCurrency(Money);

            Assert.Equal(ResultType.OK, new FacilityBasicRepairAction(context, market, Define.MarketId).Execute().Result);
            Assert.Equal(money - 500, user.GetCurrency(Money));
            Assert.Equal(0, user.Facility[market].Level);
            Assert.True(user.Facility[market].ProducingAt > Timer.GetTimestamp());

            // finished only when its repair time has passed
            Assert.Equal(ResultType.NotCompleted, new FacilityBasicRepairCompleteAction(context, market, Define.MarketId, false).Execute().Result);
            Assert.Equal(0, user.Facility[market].Level);
            user.Facility[market].ProducingAt = Timer.GetTimestamp();
            Assert.Equal(ResultType.OK, new FacilityBasicRepairCompleteAction(context, market, Define.MarketId, false).Execute().Result);
            Assert.Equal(1, user.Facility[market].Level);
        }
    }
}
