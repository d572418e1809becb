using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Medium;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class MineJobTests
    {
        private const string Ore = "20700030";
        private const string Jewel = "20601010";

        [Fact]
        public void OreIsMinedAndTheJewelsCollected()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var mine = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<BasicObj>().Single(x => x.DataId == Define.MineId);

                // below level 3 the mine only shows when it opens
                mine.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<PopupTeaserUI>());
                UIManager.Instance.CloseAll();

                // level 3 and the repair (job 11) are a long way; the repair's completion sets the mine up
                User.Instance.Info.Level = 3;
                mine.Model.Activate();
                mine.SetInfo();
                int ores = User.Instance.GetItemCount(Ore);

                // the tool is dragged from the mine's menu: the ore (worth 3) breaks into 3 jewels (worth 1)
                mine.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(FloatingUI.Instance.menu.IsTarget(mine.ObjectId));
                mine.gameObject.SendMessage("OnMenuDragOver", Ore, SendMessageOptions.RequireReceiver);
                Assert.Equal(ores - 1, User.Instance.GetItemCount(Ore));
                Assert.Equal(new[] { Jewel, Jewel, Jewel }, mine.Model.Producing);
                EngineLoop.RunFrames(60);

                // each tap collects one jewel
                mine.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.GetItemCount(Jewel) == 1, 1000));
                Assert.Equal(2, mine.Model.Producing.Count);
                mine.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                mine.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(EngineLoop.RunUntil(() => User.Instance.GetItemCount(Jewel) == 3, 1000));
                Assert.Empty(mine.Model.Producing);

                // with no ore left the mine offers to buy one for cash
                mine.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(FloatingUI.Instance.menu.IsTarget(mine.ObjectId));
                mine.gameObject.SendMessage("OnMenuDragOver", Ore, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<BuyResourceUI>());
                Assert.Equal("x1", UIManager.Instance.Get<BuyResourceUI>().grid.GetComponentInChildren<UILabel>().text);
                Assert.Empty(mine.Model.Producing);
            }
        }
    }
}
