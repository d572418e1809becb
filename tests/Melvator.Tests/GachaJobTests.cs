using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Farm.Gacha;
using Melvator.Model;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class GachaJobTests
    {
        private const string Point = "10700000";
        private static readonly string[] Capsules = { "70011", "70012", "70013" };

        [Fact]
        public void FreeCapsuleIsDrawnAndTouchedThroughToItsResult()
        {
            using (var server = new GameServerProcess())
            {
                var ui = OpenGacha(server);
                var slots = ui.ListGrid.GetComponentsInChildren<GachaSlot>();
                Assert.Equal("5", slots[0].LabelPriceCash.text);
                Assert.True(slots[1].LabelNoTheme.activeSelf);

                // the first draw is free
                TestFarm.Press(slots[0].gameObject);
                var content = ui.ContentSlot;
                Assert.True(content.BtnByFree.activeSelf);
                Assert.False(content.BtnByCash.activeSelf);
                TestFarm.Press(content.BtnByFree);

                // the server draws a capsule; the machine's animation waits for a touch, then fades to the result
                Assert.True(EngineLoop.RunUntil(() => Farm.Farm.Instance.GachaManager.IsDoingGacha, 200));
                EngineLoop.RunFrames(30);
                Assert.False(UIManager.Instance.IsOpened<GachaResultUI>());
                EngineLoop.Touch();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<GachaResultUI>(), 300));
                Assert.False(UIManager.Instance.IsOpened<GachaUI>());
                Assert.False(Farm.Farm.Instance.GachaManager.IsDoingGacha);
                var result = UIManager.Instance.Get<GachaResultUI>();
                Assert.Contains(Capsules, x => result.LabelResult.text == L.Format("GachaResult.Result", L.Facility(x), 1));

                // back to the farm
                TestFarm.Press(result.transform.Find("BtnFarm").gameObject);
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<GachaResultUI>(), 100));
            }
        }

        [Fact]
        public void NextDrawAsksForItsCashAndTheCompleteSetIsRewardedOnce()
        {
            using (var server = new GameServerProcess())
            {
                var ui = OpenGacha(server);
                var content = ui.ContentSlot;

                // three draws made two of the set's decorations
                User.Instance.GachaDecoBuyCount["1"] = new Dictionary<string, int> { { "70011", 2 }, { "70012", 1 } };
                TestFarm.StoreDeco("70011");
                TestFarm.StoreDeco("70012");
                TestFarm.Press(ui.ListGrid.GetComponentsInChildren<GachaSlot>()[0].gameObject);
                Assert.False(content.BtnByFree.activeSelf);
                Assert.True(content.BtnGetCompleteReward.activeSelf);
                Assert.Equal("50", content.LabelCompleteReward.text);

                // the next single draw asks for its 5 cash; the player steps back
                int cash = User.Instance.Info.Cash;
                TestFarm.Press(content.BtnByCash);
                var check = UIManager.Instance.Get<GachaCheckBuyUI>();
                Assert.Equal("5", check.CashLabel.text);
                TestFarm.Close(check);
                Assert.False(UIManager.Instance.IsOpened<GachaCheckBuyUI>());
                Assert.Equal(cash, User.Instance.Info.Cash);

                // the set isn't complete yet
                TestFarm.Press(content.BtnGetCompleteReward);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<AlertUI>(), 200));
                Assert.Equal(L.Get("Gacha.GetCompleteReward.Impossible", true), UIManager.Instance.Get<AlertUI>().LabelText.text);
                Assert.Equal(0, User.Instance.GetCurrency(Point));
                EngineLoop.PressBack();
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<AlertUI>(), 100));

                User.Instance.GachaDecoBuyCount["1"]["70013"] = 1; // the last one drawn
                TestFarm.StoreDeco("70013");
                TestFarm.Press(content.BtnGetCompleteReward);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.GetCurrency(Point) == 50, 200));
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<AlertUI>(), 200));
                Assert.Equal(L.Get("Gacha.GetCompleteReward.Ok", true), UIManager.Instance.Get<AlertUI>().LabelText.text);
                Assert.False(content.BtnGetCompleteReward.activeSelf);
                Assert.Contains("1", User.Instance.GachaCompleteReward);
                EngineLoop.PressBack();
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<AlertUI>(), 100));

                // ten capsules for 45 cash; the back key skips the animation to the result of the ten
                TestFarm.Press(content.BtnByCashMany);
                TestFarm.Press(UIManager.Instance.Get<GachaCheckBuyManyUI>().transform.Find("BtnBuy").gameObject);
                Assert.True(EngineLoop.RunUntil(() => Farm.Farm.Instance.GachaManager.IsDoingGacha, 200));
                EngineLoop.PressBack();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<GachaResultManyUI>(), 300));
                var result = UIManager.Instance.Get<GachaResultManyUI>();
                Assert.Equal("x 10", result.LabelSlotTicketCount.text);
                Assert.All(result.Slot, x => Assert.InRange(x.Star.Count(star => star.activeSelf), 1, 3)); // each capsule's rarity
            }
        }

        /// <summary>
        /// The farm loaded; the capsule machine is repaired from its popup (finished for cash) and touched.
        /// </summary>
        private static GachaUI OpenGacha(GameServerProcess server)
        {
            TestFarm.Load(server);
            Tutorial.Tutorial.Instance.ClearAll();
            TestFarm.Press(Stand().gameObject);
            TestFarm.Press(UIManager.Instance.Get<RepairUI>().transform.Find("BtnRepair").gameObject);
            Assert.True(EngineLoop.RunUntil(() => Stand().Model.ProducingAt > 0, 1000));
            EngineLoop.RunFrames(10);
            TestFarm.Press(Stand().gameObject);
            TestFarm.Press(FloatingUI.Instance.progress.btnComplete.gameObject);
            Assert.True(EngineLoop.RunUntil(() => Stand().Model.Level == 1, 1000));
            EngineLoop.RunFrames(10);

            // the repaired machine holds the farm's gacha manager
            Assert.Same(Stand().GetComponent<GachaManager>(), Farm.Farm.Instance.GachaManager);
            TestFarm.Press(Stand().gameObject);
            Assert.True(UIManager.Instance.IsOpened<GachaUI>());
            EngineLoop.RunFrames(5);
            return UIManager.Instance.Get<GachaUI>();
        }

        private static BasicObj Stand()
        {
            return Farm.Farm.Instance.Terrain.Facilities.Values.OfType<BasicObj>().Single(x => x.DataId == Define.GachaId);
        }
    }
}
