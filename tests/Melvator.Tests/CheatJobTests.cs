using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Melvator.Farm;
using Melvator.Social;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;
using Xunit;

namespace Melvator.Tests
{
    public class CheatJobTests
    {
        private const string Money = "10100000";
        private const string Chair = "70002";

        [Fact]
        public void CheatsAreUsedOnADeveloperBuild()
        {
            bool cheat = SystemOption.EnableCheatView;
            bool subCheat = SystemOption.EnableSubCheatView;
            try
            {
                using (var server = new GameServerProcess())
                {
                    server.SetAppInfoFlag("EnableCheatView", true);
                    server.SetAppInfoFlag("EnableSubCheatView", true);
                    TestFarm.Load(server);
                    Tutorial.Tutorial.Instance.ClearAll();
                    var subMenu = FarmUI.Instance.menu.transform.Find("SubMenu");
                    Assert.True(subMenu.Find("BtnCheat").gameObject.activeSelf);
                    Assert.True(subMenu.Find("BtnCheatDeco").gameObject.activeSelf);
                    int money = User.Instance.GetCurrency(Money);

                    TestFarm.Press(TestFarm.MenuButton("BtnCheat"));
                    Assert.True(UIManager.Instance.IsOpened<CheatUI>());
                    var ui = UIManager.Instance.Get<CheatUI>();
                    TestFarm.Press(ui.transform.Find("BtnGameMoney10000").gameObject);
                    Assert.Equal(money + 10000, User.Instance.GetCurrency(Money));

                    // the full level is the server's: the farm is loaded again from it
                    TestFarm.Press(ui.transform.Find("BtnFullLevel").gameObject);
                    Assert.True(EngineLoop.RunUntil(() => Farm.Farm.Instance.IsReconnecting, 1000));
                    Assert.True(EngineLoop.RunUntil(() => !Farm.Farm.Instance.IsReconnecting && Farm.Farm.Instance.IsFarmLoaded, 5000));
                    Assert.False(UIManager.Instance.IsOpened<CheatUI>());

                    // a decoration picked and earned: it goes to the storage, whose new count shows on the edit button
                    TestFarm.Press(TestFarm.MenuButton("BtnCheatDeco"));
                    Assert.True(UIManager.Instance.IsOpened<CheatDecoUI>());
                    var decoUI = UIManager.Instance.Get<CheatDecoUI>();
                    EngineLoop.RunFrames(1);
                    TestFarm.Press(decoUI.GetComponentsInChildren<CheatDecoSlot>().Single(x => x.DecoId == Chair).gameObject);
                    TestFarm.Press(decoUI.transform.Find("BtnEarn").gameObject);
                    Assert.True(EngineLoop.RunUntil(() => User.Instance.GetFacilityStoreCount(Chair) == 1, 1000));
                    Assert.False(UIManager.Instance.IsOpened<CheatDecoUI>());
                    Assert.True(FarmUI.Instance.bottom.NewEdit.activeSelf);
                    Assert.Equal("1", FarmUI.Instance.bottom.labelNewDeco.text);

                    // no decoration picked: the standard message, nothing given
                    TestFarm.Press(TestFarm.MenuButton("BtnCheatDeco"));
                    TestFarm.Press(UIManager.Instance.Get<CheatDecoUI>().transform.Find("BtnEarn").gameObject);
                    Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CommonUI>(), 1000));
                    Assert.False(UIManager.Instance.IsOpened<CheatDecoUI>());
                    Assert.Equal(1, User.Instance.GetFacilityStoreCount(Chair));
                }
            }
            finally
            {
                SystemOption.EnableCheatView = cheat;
                SystemOption.EnableSubCheatView = subCheat;
            }
        }

        [Fact]
        public void CheatButtonsAreHiddenOnAReleaseBuild()
        {
            using (var server = new GameServerProcess())
            {
                // the shipped app config: no cheat view
                TestFarm.Load(server);

                var subMenu = FarmUI.Instance.menu.transform.Find("SubMenu");
                Assert.False(subMenu.Find("BtnCheat").gameObject.activeSelf);
                Assert.False(subMenu.Find("BtnCheatDeco").gameObject.activeSelf);
            }
        }
    }
}
