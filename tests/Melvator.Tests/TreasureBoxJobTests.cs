using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Medium;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class TreasureBoxJobTests
    {
        private const string Axe = "20700010";

        [Fact]
        public void TreasureBoxIsOpenedForCash()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var box = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<TreasureBox>().Single();
                box.Model.Level = 2; // a box that costs 2 cash to open (the server places those)

                // with 1 cash the box stays shut
                User.Instance.Info.FreeCash = 1;
                box.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var ui = UIManager.Instance.Get<TreasureBoxUI>();
                Assert.Equal("2", ui.LabelCashAmount.text);
                TestFarm.Press(ui.transform.Find("BtnOpen").gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CommonUI>(), 100));
                Assert.Equal(L.Get("ResultType.NotEnoughCash", true), UIManager.Instance.Get<CommonUI>().labelTitle.text);
                Assert.False(box.Model.IsStored);
                Assert.Equal(1, User.Instance.Info.Cash);
                TestFarm.Press(UIManager.Instance.Get<CommonUI>().btnOK.gameObject);
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<CommonUI>(), 100));

                User.Instance.Info.FreeCash = 50; // the cash bought back (a long way)
                TestGame.SeedRandom(User.Instance, 1); // the reward table's first row (an axe) comes out of seed 1
                int axes = User.Instance.GetItemCount(Axe);
                box.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                TestFarm.Press(UIManager.Instance.Get<TreasureBoxUI>().transform.Find("BtnOpen").gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<TreasureBoxResultUI>(), 100));
                Assert.Equal(48, User.Instance.Info.Cash);
                Assert.True(box.Model.IsStored);
                var result = UIManager.Instance.Get<TreasureBoxResultUI>();
                Assert.Equal(Axe, result.IconReward.spriteName);
                Assert.Equal("x1", result.LabelCount.text);
                Assert.Equal(axes + 1, User.Instance.GetItemCount(Axe));
                TestFarm.Press(result.transform.Find("BtnOk").gameObject);
                EngineLoop.RunFrames(10);
                Assert.False(UIManager.Instance.IsOpened<TreasureBoxResultUI>());
                Assert.True(box == null);
            }
        }
    }
}
