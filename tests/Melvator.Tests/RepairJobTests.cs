using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class RepairJobTests
    {
        [Fact]
        public void MarketIsRepairedFromItsPopupAndFinishedForCash()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var market = Find(Define.MarketId);
                int money = User.Instance.Info.GameMoney;

                // the broken market opens its repair popup: 500 money, a minute
                market.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var repair = UIManager.Instance.Get<RepairUI>();
                Assert.NotNull(repair);
                Assert.Equal("500", repair.LabelPrice.text);
                TestFarm.Press(repair.transform.Find("BtnRepair").gameObject);
                Assert.False(UIManager.Instance.IsOpened<RepairUI>());
                Assert.True(EngineLoop.RunUntil(() => market.Model.ProducingAt > 0, 1000));
                Assert.Equal(money - 500, (int)User.Instance.Info.GameMoney);
                Assert.Equal(0, (int)market.Model.Level);
                EngineLoop.RunFrames(10);

                // under repair, its progress finishes it at once for cash
                int cash = User.Instance.Info.Cash;
                market.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                TestFarm.Press(FloatingUI.Instance.progress.btnComplete.gameObject);
                Assert.True(EngineLoop.RunUntil(() => market.Model.Level == 1, 1000));
                Assert.Equal(cash - 1, User.Instance.Info.Cash);
                EngineLoop.RunFrames(10);

                // repaired (the farm puts up the repaired building), the market opens its screen
                market = Find(Define.MarketId);
                market.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<MarketUI>());
            }
        }

        [Fact]
        public void RepairWaitsForLevelMoneyAndCash()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();

                // the mine opens at level 3: its teaser shows instead of the repair
                Find(Define.MineId).gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<PopupTeaserUI>());
                Assert.False(UIManager.Instance.IsOpened<RepairUI>());
                UIManager.Instance.CloseAll();

                // too little money: the repair button leads to the screen to buy the rest
                var market = Find(Define.MarketId);
                User.Instance.Info.GameMoney = 100; // the money has been spent
                market.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                TestFarm.Press(UIManager.Instance.Get<RepairUI>().transform.Find("BtnRepair").gameObject);
                Assert.True(UIManager.Instance.IsOpened<BuyResourceUI>());
                Assert.Equal(0L, market.Model.ProducingAt);
                Assert.Equal(100, (int)User.Instance.Info.GameMoney);
                TestFarm.Close(UIManager.Instance.Get<BuyResourceUI>());

                // under repair, it is not finished without cash: the message says so
                User.Instance.Info.GameMoney = 1000; // and earned again
                market.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                TestFarm.Press(UIManager.Instance.Get<RepairUI>().transform.Find("BtnRepair").gameObject);
                Assert.True(EngineLoop.RunUntil(() => market.Model.ProducingAt > 0, 1000));
                EngineLoop.RunFrames(10);
                User.Instance.Info.FreeCash = 0; // the cash has been spent
                market.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                TestFarm.Press(FloatingUI.Instance.progress.btnComplete.gameObject);
                EngineLoop.RunFrames(10);
                Assert.True(UIManager.Instance.IsOpened<CommonUI>());
                Assert.Equal(0, (int)market.Model.Level);
            }
        }

        private static BasicObj Find(string dataId)
        {
            return Farm.Farm.Instance.Terrain.Facilities.Values.OfType<BasicObj>().First(x => x.DataId == dataId);
        }
    }
}
