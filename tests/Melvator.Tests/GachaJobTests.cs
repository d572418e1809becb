using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class GachaJobTests
    {
        private const string Point = "10700000";

        [Fact]
        public void GachaOffersItsDrawsAndGivesTheCompleteSetReward()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var stand = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<BasicObj>().Single(x => x.DataId == Define.GachaId);
                stand.Model.Activate(); // repaired (job 11)
                stand.SetInfo();

                stand.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<GachaUI>());
                EngineLoop.RunFrames(5);
                var ui = UIManager.Instance.Get<GachaUI>();
                var slots = ui.ListGrid.GetComponentsInChildren<GachaSlot>();
                Assert.Equal("5", slots[0].LabelPriceCash.text);
                Assert.True(slots[1].LabelNoTheme.activeSelf);

                // the first draw is free
                slots[0].OnShowDetail();
                var content = ui.ContentSlot;
                Assert.True(content.BtnByFree.activeSelf);
                Assert.False(content.BtnByCash.activeSelf);
                Assert.False(content.BtnGetCompleteReward.activeSelf);

                // three draws made two of the set's decorations (a draw is the server's; its stand-in answers empty)
                User.Instance.GachaDecoBuyCount["1"] = new Dictionary<string, int> { { "70011", 2 }, { "70012", 1 } };
                StoreDeco("70011");
                StoreDeco("70011");
                StoreDeco("70012");
                ui.OnCloseDetail();
                slots[0].OnShowDetail();
                Assert.False(content.BtnByFree.activeSelf);
                Assert.True(content.BtnGetCompleteReward.activeSelf);
                Assert.Equal("50", content.LabelCompleteReward.text);

                // the next single draw asks for its 5 cash; the player steps back
                int cash = User.Instance.Info.Cash;
                content.BuyWithCash();
                var check = UIManager.Instance.Get<GachaCheckBuyUI>();
                Assert.Equal("5", check.CashLabel.text);
                check.OnClose();
                Assert.False(UIManager.Instance.IsOpened<GachaCheckBuyUI>());
                Assert.Equal(cash, User.Instance.Info.Cash);

                // the set isn't complete yet
                content.GetCompleteReward();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<AlertUI>(), 200));
                Assert.Equal(L.Get("Gacha.GetCompleteReward.Impossible", true), UIManager.Instance.Get<AlertUI>().LabelText.text);
                Assert.Equal(0, User.Instance.GetCurrency(Point));
                UIManager.Instance.Get<AlertUI>().OnBackBtn();
                EngineLoop.RunFrames(10);

                User.Instance.GachaDecoBuyCount["1"]["70013"] = 1; // the last one drawn
                StoreDeco("70013");
                content.GetCompleteReward();
                Assert.True(EngineLoop.RunUntil(() => User.Instance.GetCurrency(Point) == 50, 200));
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<AlertUI>(), 200));
                Assert.Equal(L.Get("Gacha.GetCompleteReward.Ok", true), UIManager.Instance.Get<AlertUI>().LabelText.text);
                Assert.False(content.BtnGetCompleteReward.activeSelf);
                Assert.Contains("1", User.Instance.GachaCompleteReward);
            }
        }

        // a decoration put in the storage as UserSchema.EarnDeco does it, without its event: the farm's decoration shop
        // (FarmDecoUI.OnDecoEarn) throws on it in the stand-in (see the report)
        private static void StoreDeco(string dataId)
        {
            var deco = new FacilityModel { IsStored = true, DataId = dataId, CreateAt = Timer.GetTimestamp() };
            deco.SetColRow(-1, -1, false);
            deco.Activate();
            User.Instance.Facility.Add(User.Instance.NewFacilityObjectId(), deco);
        }
    }
}
