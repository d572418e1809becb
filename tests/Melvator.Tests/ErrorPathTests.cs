using System.Collections.Generic;
using Melvator.GameAction.Facility;
using Melvator.GameAction.Factory;
using Melvator.GameAction.Field;
using Melvator.GameAction.Livestock;
using Melvator.GameAction.Market;
using Melvator.GameAction.NpcQuest;
using Melvator.GameAction.Quest;
using Melvator.GameAction.ShopMelvator;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Types;
using Xunit;

namespace Melvator.Tests
{
    /// <summary>
    /// What the rules refuse, each once: the result says why and nothing is spent or given.
    /// </summary>
    public class ErrorPathTests
    {
        private const string Money = "10100000";
        private const string Wheat = "20100010";

        [Fact]
        public void CropIsNotPlantedWithoutSeeds()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string field = TestGame.ObjectIdOf(user, Define.FieldId);
            user.SpendItem(Wheat, user.GetItemCount(Wheat));

            Assert.Equal(ResultType.NotEnoughItem, new FieldProduceAction(context, field, Wheat, false).Execute().Result);
            Assert.Empty(user.Facility[field].Producing);
        }

        [Fact]
        public void MarketSlotIsNotBoughtWithoutTheMoney()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            user.Market.Add(new MarketModel { Data = new DataInfo { ObjectType = ObjectType.Item, DataId = "20700010", Count = 1 }, Price = 5000 });
            int money = user.GetCurrency(Money);
            int axes = user.GetItemCount("20700010");

            Assert.Equal(ResultType.NotEnoughGameMoney, new MarketBuyItemAction(context, 0).Execute().Result);
            Assert.Equal(money, user.GetCurrency(Money));
            Assert.Equal(axes, user.GetItemCount("20700010"));
            Assert.False(user.Market[0].IsPurchased);
        }

        [Fact]
        public void CropIsNotRipenedWithoutTheCash()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string field = TestGame.ObjectIdOf(user, Define.FieldId);
            new FieldProduceAction(context, field, Wheat, false).Execute();
            int cash = user.Info.Cash;

            // two hours left: 120 cash, the player has 50
            Assert.Equal(ResultType.NotEnoughCash, new FieldInstanceCompleteAction(context, field, 7200).Execute().Result);
            Assert.Equal(cash, user.Info.Cash);
            Assert.Equal(FacilityState.InProgress, user.Facility[field].GetFieldState());
        }

        [Fact]
        public void MelvatorDoesNotLevelUpWithoutPoints()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string melvator = TestGame.BuyMelvator(context);

            Assert.Equal(ResultType.NotEnoughMelvatorPoint, new MelvatorLevelUpAction(context, melvator).Execute().Result);
            Assert.Equal(1, (int)user.Qltons[melvator].Level);
        }

        [Fact]
        public void MelvatorDoesNotWorkWithoutEnergy()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string melvator = TestGame.BuyMelvator(context);

            Assert.Equal(ResultType.NotEnoughMelvatorEnergy, new ShopMelvatorRewardAction(context, melvator).Execute().Result);
            Assert.Equal(0, user.Qltons[melvator].ActionCount);
        }

        [Fact]
        public void FactoryTakesNoMoreOrdersThanItsSlots()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string mill = TestGame.ObjectIdOf(user, Define.FeedFactoryId);
            for (int i = 0; i < 3; i++)
            {
                new FactoryProduceAction(context, mill, "20400010").Execute();
            }
            int wheat = user.GetItemCount(Wheat);

            Assert.Equal(ResultType.NotEnoughSlotCapacity, new FactoryProduceAction(context, mill, "20400010").Execute().Result);
            Assert.Equal(3, user.Facility[mill].Producing.Count);
            Assert.Equal(wheat, user.GetItemCount(Wheat));
        }

        [Fact]
        public void CoopTakesNoMoreThanFiveChickens()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string coop = TestGame.ObjectIdOf(user, Define.ChickenCageId);
            for (int i = 0; i < 5; i++)
            {
                new LivestockBuyAction(context, Define.ChickenId, coop).Execute();
            }
            int money = user.GetCurrency(Money);

            Assert.Equal(ResultType.FacilityCountMax, new LivestockBuyAction(context, Define.ChickenId, coop).Execute().Result);
            Assert.Equal(5, user.Facility[coop].Livestocks.Count);
            Assert.Equal(money, user.GetCurrency(Money));
        }

        [Fact]
        public void CropIsNotGatheredIntoAFullBarn()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string field = TestGame.ObjectIdOf(user, Define.FieldId);
            new FieldProduceAction(context, field, Wheat, false).Execute();
            // the vegetable warehouse (50003) holds 50
            user.EarnItem("20100020", 50 - user.GetItemCount(Wheat) - user.GetItemCount("20100020"), true);
            int wheat = user.GetItemCount(Wheat);

            var response = new FieldGatherAction(context, field).Execute();

            Assert.Equal(ResultType.FullStorage, response.Result);
            Assert.Equal("50003", response.CapacityFullWarehouseId);
            Assert.Equal(wheat, user.GetItemCount(Wheat));
            Assert.Equal(Wheat, user.Facility[field].Producing[0]);
        }

        [Fact]
        public void FacilityAboveThePlayersLevelIsNotBought()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            TestGame.NewFarmGrid();
            int money = user.GetCurrency(Money);

            // the jewel factory unlocks at level 5
            Assert.Equal(ResultType.UnlockLevel, new FacilityBuyAction(context, Define.JewelFactoryId, false, 10, 30).Execute().Result);
            Assert.Equal(0, user.GetFacilityCount(Define.JewelFactoryId));
            Assert.Equal(money, user.GetCurrency(Money));
        }

        [Fact]
        public void StoredFacilityIsNotPlacedWithTheOthersPastItsLimit()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            TestGame.NewFarmGrid();
            // a Melvator's house takes 3 green points, and the new farm has none
            var house = new FacilityModel { IsStored = true, DataId = "30003", CreateAt = Util.Timer.GetTimestamp() };
            house.SetColRow(-1, -1, false);
            string objectId = user.NewFacilityObjectId();
            user.Facility.Add(objectId, house);

            var land = new List<FacilityLandInfo> { new FacilityLandInfo { ObjectId = objectId, DataId = "30003", Col = 12, Row = 14 } };
            Assert.Equal(ResultType.NotEnoughGreenPoint, new FacilityLandAllAction(context, land, new HashSet<string>()).Execute().Result);
            Assert.True(house.IsStored);
        }

        [Fact]
        public void FacilityIsNotBoughtOffTheMap()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            int money = user.GetCurrency(Money);

            Assert.Equal(ResultType.NotLandable, new FacilityBuyAction(context, Define.OvenId, false, -1, 30).Execute().Result);
            Assert.Equal(0, user.GetFacilityCount(Define.OvenId));
            Assert.Equal(money, user.GetCurrency(Money));
        }

        [Fact]
        public void UnknownItemIsNotPlanted()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            string field = TestGame.ObjectIdOf(user, Define.FieldId);

            Assert.Equal(ResultType.NotExistsData, new FieldProduceAction(context, field, "29999999", false).Execute().Result);
            Assert.Empty(user.Facility[field].Producing);
        }

        [Fact]
        public void UnknownFacilityIsNotGathered()
        {
            var context = TestGame.NewPlayer();

            Assert.Equal(ResultType.NotExistsModel, new FactoryGatherAction(context, "no-such-object").Execute().Result);
        }

        [Fact]
        public void UnfinishedQuestIsNotCompleted()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            int money = user.GetCurrency(Money);

            Assert.Equal(ResultType.Invalid, new QuestCompleteAction(context, "Main").Execute().Result);
            Assert.Equal("1", user.Quests["Main"].Id);
            Assert.Equal(money, user.GetCurrency(Money));
        }

        [Fact]
        public void NpcQuestRewardIsReceivedOnce()
        {
            var context = TestGame.NewPlayer();
            var user = context.User;
            var reward = new BoxRewardInfo { ObjectType = ObjectType.Item, DataId = "20700010", Count = 1 };
            user.NpcQuest.Add(new NpcQuestModel { Reward = new List<BoxRewardInfo> { reward } });
            new NpcQuestGetRewardAction(context, 0, 0).Execute();
            int axes = user.GetItemCount("20700010");

            Assert.Equal(ResultType.AlreadyCompleted, new NpcQuestGetRewardAction(context, 0, 0).Execute().Result);
            Assert.Equal(axes, user.GetItemCount("20700010"));
        }
    }
}
