using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class MelvatorJobTests
    {
        private const string Point = "10700000";

        [Fact]
        public void MelvatorIsFedAndLevelsUpFromItsInfo()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                MelvatorModel melvator;
                var info = OpenInfo(out melvator);
                Assert.Equal("0/100", info.LabelExp.text);

                // the Melvator asks for a food the player lacks: the screen offers it for cash
                string food = melvator.Queue[0].DataId;
                ItemData data = ConstData.Instance.Item[food];
                User.Instance.SpendItem(food, User.Instance.GetItemCount(food)); // none left (a long way)
                info.OnFeedNormal(null);
                var buy = UIManager.Instance.Get<BuyResourceUI>();
                Assert.Equal("x1", buy.grid.GetComponentInChildren<UILabel>().text);
                buy.OnClose();
                Assert.Equal(0, (int)melvator.Exp);

                User.Instance.EarnItem(food, 1, true); // one grown on the farm (a long way)
                string next = melvator.Queue[1].DataId;
                info.OnFeedNormal(null);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.GetItemCount(food) == 0, 100));
                Assert.Equal(data.MelvatorExp, (int)melvator.Exp);
                Assert.Equal(data.MelvatorEnergy, (int)melvator.Energy);
                Assert.Equal(next, melvator.Queue[0].DataId);
                Assert.True(EngineLoop.RunUntil(() => info.LabelExp.text == string.Format("{0}/100", data.MelvatorExp), 600));

                // at full exp the level-up costs 10 points: without them the confirmation offers them for cash
                melvator.EarnExp(100, 100); // fed up to its full exp (a long way)
                info.OnLevelUp();
                var level = UIManager.Instance.Get<MelvatorLevelUI>();
                Assert.Equal("2", level.LabelLevelNext.text);
                level.OnLevelUp();
                UIManager.Instance.Get<MelvatorLevelUpConfirmUI>().LevelUp();
                buy = UIManager.Instance.Get<BuyResourceUI>();
                Assert.Equal("x10", buy.grid.GetComponentInChildren<UILabel>().text);
                buy.OnClose();
                UIManager.Instance.Get<MelvatorLevelUpConfirmUI>().Close();
                Assert.Equal(1, (int)melvator.Level);

                User.Instance.EarnCurrency(Point, 10); // points from the point shop (a long way)
                level.OnLevelUp();
                UIManager.Instance.Get<MelvatorLevelUpConfirmUI>().LevelUp();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<MelvatorLevelUpUI>(), 100));
                Assert.Equal(2, (int)melvator.Level);
                Assert.Equal(0, User.Instance.GetCurrency(Point));
                Assert.False(UIManager.Instance.IsOpened<MelvatorInfoUI>());
            }
        }

        [Fact]
        public void MelvatorWorkBringsItsReward()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                MelvatorModel melvator;
                var info = OpenInfo(out melvator);
                int tools = User.Instance.GetItemCount("20700010") + User.Instance.GetItemCount("20700020");

                // a new Melvator has no energy for work (it takes 20)
                info.OnAction();
                Assert.True(UIManager.Instance.IsOpened<AlertUI>());
                Assert.Equal(0, melvator.ActionCount);
                UIManager.Instance.Get<AlertUI>().OnBackBtn();

                melvator.EarnEnergy(30, 100); // fed (a long way)
                info.OnAction();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<MelvatorWorkResultUI>(), 200));
                // the first work of an ItemObstacle Melvator brings an axe or a saw
                Assert.Equal(tools + 1, User.Instance.GetItemCount("20700010") + User.Instance.GetItemCount("20700020"));
                Assert.Equal("x 1", UIManager.Instance.Get<MelvatorWorkResultUI>().LabelItemCount.text);
                Assert.Equal(10, (int)melvator.Energy);
                Assert.Equal(10, (int)melvator.Exp);
            }
        }

        // a Melvator bought from the shop, tapped on the farm (its HUD) and its info opened
        private static MelvatorInfoUI OpenInfo(out MelvatorModel melvator)
        {
            // the shop's drop can't run: the stand-in's Melvator object has no model child to name its type (see the report)
            string objectId = TestGame.BuyMelvator(User.Instance.Context);
            melvator = User.Instance.Qltons[objectId];
            MelvatorUI.Instance.Show(objectId);
            Assert.Equal(string.Format("{0} {1}", 1, melvator.Name), MelvatorUI.Instance.LabelLevelName.text);
            MelvatorUI.Instance.OnShowInfo();
            Assert.True(UIManager.Instance.IsOpened<MelvatorInfoUI>());
            return UIManager.Instance.Get<MelvatorInfoUI>();
        }
    }
}
