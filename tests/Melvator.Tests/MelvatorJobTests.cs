using System.Linq;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class MelvatorJobTests
    {
        private const string Money = "10100000";
        private const string Point = "10700000";
        private const string Candy = "30300040";

        [Fact]
        public void MelvatorIsBoughtListedFoundAndStoredInItsHome()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                int money = User.Instance.GetCurrency(Money);
                var melvator = Buy("30001");
                Assert.Equal(money - 500, User.Instance.GetCurrency(Money));
                Assert.Equal("Red1", melvator.transform.GetChild(0).name);

                // the broken home is repaired from its popup (300 money) and finished at once for cash
                var home = Home();
                TestFarm.Press(home.gameObject);
                TestFarm.Press(UIManager.Instance.Get<RepairUI>().transform.Find("BtnRepair").gameObject);
                Assert.True(EngineLoop.RunUntil(() => home.Model.ProducingAt > 0, 1000));
                EngineLoop.RunFrames(10);
                TestFarm.Press(home.gameObject);
                TestFarm.Press(FloatingUI.Instance.progress.btnComplete.gameObject);
                Assert.True(EngineLoop.RunUntil(() => home.Model.Level == 1, 1000));
                EngineLoop.RunFrames(10);

                // the home lists the Melvator, then a slot for the next one
                home = Home();
                TestFarm.Press(home.gameObject);
                var list = UIManager.Instance.Get<MelvatorListUI>();
                var slot = Slot<MelvatorListSlot>(list.List, 0);
                Assert.Equal(User.Instance.Qltons[melvator.ObjectId].Name, slot.LabelName.text);
                Assert.True(slot.IconSkill.Find("ItemObstacle").gameObject.activeSelf);
                Assert.False(slot.IconSkill.Find("Adv").gameObject.activeSelf);
                Assert.Equal("1/10", Slot<MelvatorListSlot>(list.List, 1).LabelMelvatorCount.text);

                // stored in the home and taken out again: it walks out onto the home's ground
                TestFarm.Press(slot.BtnStore);
                Assert.True(EngineLoop.RunUntil(() => slot.BtnInstall.activeSelf, 1000));
                Assert.True(User.Instance.Facility[melvator.ObjectId].IsStored);
                Assert.False(Farm.Farm.Instance.Terrain.Facilities.ContainsKey(melvator.ObjectId));
                TestFarm.Press(slot.BtnInstall);
                Assert.True(EngineLoop.RunUntil(() => slot.BtnStore.activeSelf, 1000));
                Assert.False(User.Instance.Facility[melvator.ObjectId].IsStored);
                var installed = Farm.Farm.Instance.Terrain.Facilities[melvator.ObjectId];
                Assert.Contains(new System.Collections.Generic.KeyValuePair<int, int>(installed.Col, installed.Row), home.GetWalkableColRow());

                // found: the list closes and the Melvator's HUD shows it
                TestFarm.Press(slot.BtnFindMelvator);
                Assert.False(UIManager.Instance.IsOpened<MelvatorListUI>());
                Assert.Equal(string.Format("1 {0}", User.Instance.Qltons[melvator.ObjectId].Name), MelvatorUI.Instance.LabelLevelName.text);
            }
        }

        [Fact]
        public void MelvatorIsFedFilledAndLevelsUpFromItsInfo()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var info = OpenInfo(Buy("30001"));
                var melvator = User.Instance.Qltons.Values.Single();
                Assert.Equal("0/100", info.LabelExp.text);

                // its first wish: without it the screen offers it for cash; with one grown on the farm (a long way) it is fed
                string food = melvator.Queue[0].DataId;
                ItemData data = ConstData.Instance.Item[food];
                User.Instance.SpendItem(food, User.Instance.GetItemCount(food));
                var normal = Slot<MelvatorInfoNormalSlot>(info.ListNormal, 0);
                TestFarm.Press(normal.Btn);
                var buy = UIManager.Instance.Get<BuyResourceUI>();
                Assert.Equal("x1", buy.grid.GetComponentInChildren<UILabel>().text);
                TestFarm.Close(buy);
                User.Instance.EarnItem(food, 1, true);
                TestFarm.Press(normal.Btn);
                WaitForGauges(info, data.MelvatorExp);
                Assert.Equal(0, User.Instance.GetItemCount(food));
                Assert.Equal(data.MelvatorEnergy, (int)melvator.Energy);

                // special food: the candy chosen from the player's products
                TestFarm.Press(info.special.gameObject);
                Assert.True(info.ContainerFeedSpecial.activeSelf);
                Assert.False(info.ContainerFeedNormal.activeSelf);
                var special = Slot<MelvatorInfoSpecialSlot>(info.ListSpecial, 0);
                Assert.StartsWith("x 3", special.LabelCount.text);
                TestFarm.Press(special.gameObject);
                TestFarm.Press(info.BtnFeed);
                int exp = data.MelvatorExp + 30;
                WaitForGauges(info, exp);
                Assert.Equal(2, User.Instance.GetItemCount(Candy));

                // the energy filled for the cash that the screen shows
                int cash = User.Instance.Info.Cash;
                string price = info.LabelCashFullEnergy.text;
                TestFarm.Press(info.BtnFullEnergy);
                var check = UIManager.Instance.Get<MelvatorCheckCashUI>();
                Assert.Equal(price, check.LabelCash.text);
                TestFarm.Press(check.transform.Find("BtnBuy").gameObject);
                Assert.True(EngineLoop.RunUntil(() => info.LabelEnergy.text == "100/100", 100));
                Assert.Equal(cash - int.Parse(price), User.Instance.Info.Cash);
                Assert.False(info.BtnFullEnergy.activeSelf);

                // the exp too, with cash bought in the shop (a long way)
                User.Instance.Info.FreeCash += 100;
                cash = User.Instance.Info.Cash;
                price = info.LabelCashFullExp.text;
                Assert.Equal((100 - exp) + 3, int.Parse(price));
                TestFarm.Press(info.BtnFullExp);
                TestFarm.Press(UIManager.Instance.Get<MelvatorCheckCashUI>().transform.Find("BtnBuy").gameObject);
                Assert.True(EngineLoop.RunUntil(() => info.LabelExp.text == "100/100", 100));
                Assert.Equal(cash - int.Parse(price), User.Instance.Info.Cash);

                // the level-up costs 10 points: without them the confirmation offers them for cash
                TestFarm.Press(info.transform.Find("BtnLevelUp").gameObject);
                var level = UIManager.Instance.Get<MelvatorLevelUI>();
                Assert.Equal("2", level.LabelLevelNext.text);
                Assert.Equal("x 10", level.LabelLevelUpCost[0].text);
                Assert.False(level.LabelLevelUpCost[1].gameObject.activeSelf);
                TestFarm.Press(level.ContainerNoFullLevel.transform.Find("BtnLevelUp").gameObject);
                var confirm = UIManager.Instance.Get<MelvatorLevelUpConfirmUI>();
                TestFarm.Press(confirm.transform.Find("BtnOk").gameObject);
                buy = UIManager.Instance.Get<BuyResourceUI>();
                Assert.Equal("x10", buy.grid.GetComponentInChildren<UILabel>().text);
                TestFarm.Close(buy);
                TestFarm.Close(confirm);
                Assert.Equal(1, (int)melvator.Level);

                User.Instance.EarnCurrency(Point, 10); // points from the point shop (a long way)
                TestFarm.Press(level.ContainerNoFullLevel.transform.Find("BtnLevelUp").gameObject);
                TestFarm.Press(UIManager.Instance.Get<MelvatorLevelUpConfirmUI>().transform.Find("BtnOk").gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<MelvatorLevelUpUI>(), 100));
                Assert.Equal(2, (int)melvator.Level);
                Assert.Equal(0, User.Instance.GetCurrency(Point));
                TestFarm.Press(UIManager.Instance.Get<MelvatorLevelUpUI>().transform.Find("BtnOk").gameObject);
                Assert.Equal("Lv.2 " + melvator.Name, UIManager.Instance.Get<MelvatorInfoUI>().LabelMelvatorLevelName.text);
            }
        }

        [Fact]
        public void MelvatorRestsWorksAndIsCalledBackToWork()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var shopMelvator = Buy("30001");
                var info = OpenInfo(shopMelvator);
                var melvator = User.Instance.Qltons[shopMelvator.ObjectId];

                // a new Melvator rests ten minutes; the rest is ended at once for a cash a minute (the first touch only warns)
                Assert.True(info.LabelTimeWait.gameObject.activeSelf);
                Assert.False(info.BtnAction.activeSelf);
                Assert.True(EngineLoop.RunUntil(() => info.LabelCashWait.text == "10", 200));
                melvator.EarnEnergy(30, 100); // fed (a long way)
                int cash = User.Instance.Info.Cash;
                var instant = info.LabelTimeWait.transform.Find("BtnInstant").gameObject;
                TestFarm.Press(instant);
                TestFarm.Press(instant);
                Assert.True(EngineLoop.RunUntil(() => info.BtnAction.activeSelf, 100));
                Assert.Equal(cash - 10, User.Instance.Info.Cash);
                Assert.False(info.LabelTimeWait.gameObject.activeSelf);

                // its work: the first of an ItemObstacle Melvator brings an axe or a saw, then it rests again
                int tools = User.Instance.GetItemCount("20700010") + User.Instance.GetItemCount("20700020");
                TestFarm.Press(info.BtnAction);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<MelvatorWorkResultUI>(), 200));
                Assert.Equal(tools + 1, User.Instance.GetItemCount("20700010") + User.Instance.GetItemCount("20700020"));
                Assert.Equal("x 1", UIManager.Instance.Get<MelvatorWorkResultUI>().LabelItemCount.text);
                Assert.Equal(10, (int)melvator.Energy);
                Assert.Equal(10, (int)melvator.Exp);
                TestFarm.Close(UIManager.Instance.Get<MelvatorWorkResultUI>());
                Assert.True(EngineLoop.RunUntil(() => info.LabelTimeWait.gameObject.activeSelf, 100));
                Assert.False(info.BtnAction.activeSelf);
                TestFarm.Close(info);

                // when the rest is over (a long way), the Melvator's indicator calls the player back to its info
                melvator.EarnEnergy(10, 100); // fed (a long way)
                melvator.FinishAt = Melvator.Util.Timer.GetTimestamp();
                Assert.True(EngineLoop.RunUntil(() => shopMelvator.Indicator != null && shopMelvator.IsNormalRewardReady, 200));
                TestFarm.Press(shopMelvator.Indicator.gameObject);
                info = UIManager.Instance.Get<MelvatorInfoUI>();
                Assert.NotNull(info);
                Assert.True(EngineLoop.RunUntil(() => info.BtnAction.activeSelf, 100));
            }
        }

        /// <summary>
        /// A Melvator dragged from the farm shop's Melvator tab onto the farm and bought there (its slot's drag starts
        /// above the shop where the pointer is, which the stand-in lacks: TestFarm.Place).
        /// </summary>
        internal static ShopMelvator Buy(string dataId)
        {
            TestFarm.Press(FarmUI.Instance.bottom.btnShop);
            TestFarm.Press(FarmUI.Instance.bottom.shop.tabs[(int)ShopType.Melvator]);
            var melvator = (ShopMelvator)TestFarm.Place(dataId, 12, 12);
            Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(melvator.ObjectId), 100));
            Assert.True(User.Instance.Qltons.ContainsKey(melvator.ObjectId));
            return melvator;
        }

        // the Melvator tapped on the farm: its HUD, and from there its info
        internal static MelvatorInfoUI OpenInfo(ShopMelvator melvator)
        {
            TestFarm.Press(melvator.gameObject);
            Assert.Equal(string.Format("1 {0}", User.Instance.Qltons[melvator.ObjectId].Name), MelvatorUI.Instance.LabelLevelName.text);
            TestFarm.Press(MelvatorUI.Instance.BtnShowInfo);
            var info = UIManager.Instance.Get<MelvatorInfoUI>();
            Assert.NotNull(info);
            EngineLoop.RunFrames(2);
            return info;
        }

        // the food flies to the Melvator, then its gauges count up to the exp it now has
        private static void WaitForGauges(MelvatorInfoUI info, int exp)
        {
            Assert.True(EngineLoop.RunUntil(() => info.LabelExp.text == string.Format("{0}/100", exp), 600));
            EngineLoop.RunFrames(2);
        }

        internal static BasicObj Home()
        {
            return Farm.Farm.Instance.Terrain.Facilities.Values.OfType<BasicObj>().Single(x => x.DataId == Define.MelvatorFactoryId);
        }

        // the list's slot that shows the entry at the index
        internal static T Slot<T>(ScrollList list, int index) where T : Component
        {
            return list.GetComponentsInChildren<T>().Single(x => x.name == "item index:" + index);
        }
    }
}
