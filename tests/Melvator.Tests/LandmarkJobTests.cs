using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Screen;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class LandmarkJobTests
    {
        private const string Windmill = "79001";

        [Fact]
        public void LandmarkIsFedWithAStoredOne()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                string landmark = PlaceWindmill();
                string fed = StoreWindmill();
                string kept = StoreWindmill();

                OpenLevelUp(landmark);
                var info = UIManager.Instance.Get<LandmarkInfoUI>();
                Assert.Equal("0/10", info.ExpContainer.LabelExp.text);
                TestFarm.Press(info.transform.Find("BtnBuy").gameObject);
                var expUp = UIManager.Instance.Get<LandmarkExpUpUI>();
                var slots = expUp.GetComponentsInChildren<LandmarkExpUpSlot>();
                Assert.Equal(2, slots.Length);
                Assert.False(expUp.BtnOk.isEnabled);

                TestFarm.Press(slots[0].gameObject);
                Assert.True(slots[0].IconCheck.gameObject.activeSelf);
                Assert.Equal("1/10 (+1)", expUp.LabelExp.text);
                Assert.True(expUp.BtnOk.isEnabled);
                TestFarm.Press(expUp.BtnOk.gameObject);

                // the server takes the fed landmark; the result screen replaces the info screen
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<LandmarkExpUpResultUI>(), 1000));
                Assert.False(UIManager.Instance.IsOpened<LandmarkInfoUI>());
                Assert.False(UIManager.Instance.IsOpened<LandmarkLevelUpUI>());
                Assert.False(User.Instance.Facility.ContainsKey(fed));
                Assert.True(User.Instance.Facility.ContainsKey(kept));
                Assert.Equal(1, User.Instance.Facility[landmark].Level);
            }
        }

        [Fact]
        public void LandmarkWithoutStoredOnesOrAtMaxLevelIsNotFed()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                string landmark = PlaceWindmill();

                // no stored landmark of its kind: nothing to pick, OK does nothing
                OpenLevelUp(landmark);
                TestFarm.Press(UIManager.Instance.Get<LandmarkInfoUI>().transform.Find("BtnBuy").gameObject);
                var expUp = UIManager.Instance.Get<LandmarkExpUpUI>();
                Assert.True(expUp.LabelEmpty.activeSelf);
                Assert.False(expUp.BtnOk.isEnabled);
                TestFarm.Press(expUp.BtnOk.gameObject);
                Assert.True(UIManager.Instance.IsOpened<LandmarkExpUpUI>());
                UIManager.Instance.CloseAll();

                // at the last level (2) the level-up shows the max-level screen
                User.Instance.Facility[landmark].Level = 2; // fed up to level 2: a long way
                OpenLevelUp(landmark);
                Assert.True(UIManager.Instance.IsOpened<LandmarkLevelMaxUI>());
                Assert.False(UIManager.Instance.IsOpened<LandmarkInfoUI>());
            }
        }

        // The deco's info that its click shows, then its level-up button.
        private static void OpenLevelUp(string landmark)
        {
            Farm.Farm.Instance.Terrain.Facilities[landmark].gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            TestFarm.Press(FloatingUI.Instance.DecoInfo.IconLevelUp);
        }

        // A windmill (a landmark, opened at level 5) dragged from the farm shop's decorations, whose slot describes it,
        // and placed for cash.
        private static string PlaceWindmill()
        {
            User.Instance.Info.Level = 5; // levelled up to 5: a long way
            TestFarm.Press(FarmUI.Instance.bottom.btnShop);
            TestFarm.Press(FarmUI.Instance.bottom.shop.tabs[(int)ShopType.Deco]);
            var slot = TestFarm.ShopSlot(Windmill);
            Assert.True(slot.IsEnabled);
            TestFarm.Press(slot.BtnMelvatorDesc);
            Assert.True(UIManager.Instance.IsOpened<LandmarkDescUI>());
            TestFarm.Close(UIManager.Instance.Get<LandmarkDescUI>());

            int cash = User.Instance.Info.Cash;
            var windmill = TestFarm.Place(Windmill, 7, 12);
            Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(windmill.ObjectId), 1000));
            Assert.Equal(cash - 20, User.Instance.Info.Cash);
            EngineLoop.RunFrames(10);
            return windmill.ObjectId;
        }

        // A windmill in the storage (from the gacha, job 44: a long way).
        private static string StoreWindmill()
        {
            string objectId = User.Instance.NewFacilityObjectId();
            User.Instance.Facility[objectId] = new FacilityModel { DataId = Windmill, Level = 1, IsStored = true };
            return objectId;
        }
    }
}
