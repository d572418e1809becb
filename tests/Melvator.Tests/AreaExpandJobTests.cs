using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class AreaExpandJobTests
    {
        private static readonly string[] Materials = { "20800110", "20800120", "20800130" };

        [Fact]
        public void AreaIsExpandedFromTheTreeOnItWithBoughtMaterials()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                // the tree that stands on area 1, not yet expanded
                var tree = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<Obstacle>().Single(x => x.Col == 33 && x.Row == 9);

                // its touch opens the area's expansion; the info lists the materials that the first one needs, one of each
                var ui = Touch(tree);
                TestFarm.Press(ui.transform.Find("BtnInfo").gameObject);
                Assert.False(UIManager.Instance.IsOpened<AreaExtendUI>());
                var info = UIManager.Instance.Get<ExtendMaterialInfoUI>();
                EngineLoop.RunFrames(1);
                var rows = info.Grid.GetComponentsInChildren<UILabel>();
                Assert.Equal(Materials.Select(x => string.Format("{0} 0/1", L.Item(x))), rows.Select(x => x.text));
                TestFarm.Close(info);
                Assert.False(UIManager.Instance.IsOpened<ExtendMaterialInfoUI>());

                // none owned: the button can't be pressed; each missing material is bought for cash from its slot
                ui = Touch(tree);
                var slots = ui.Materials.GetComponentsInChildren<MaterialSlot>();
                Assert.Equal(3, slots.Length);
                Assert.False(ui.BtnExtend.isEnabled);
                int cash = User.Instance.Info.Cash;
                foreach (var slot in slots)
                {
                    Assert.True(slot.buy.activeSelf);
                    TestFarm.Press(slot.icon.gameObject);
                    TestFarm.Press(UIManager.Instance.Get<BuyResourceUI>().buyMaterialBtn.gameObject);
                    Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<BuyResourceUI>(), 1000));
                    Assert.True(slot.ok.activeSelf);
                }
                Assert.Equal(cash - 15, User.Instance.Info.Cash);
                Assert.True(ui.BtnExtend.isEnabled);

                // the first expansion opens at level 3: refused with the standard message, nothing spent
                TestFarm.Press(ui.BtnExtend.gameObject);
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CommonUI>(), 1000));
                Assert.Equal(L.Get("ResultType.UnlockLevel", true), UIManager.Instance.Get<CommonUI>().labelTitle.text);
                Assert.False(UIManager.Instance.IsOpened<AreaExtendUI>());
                Assert.True(Materials.All(x => User.Instance.GetItemCount(x) == 1));
                TestFarm.Press(UIManager.Instance.Get<CommonUI>().btnOK.gameObject);
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<CommonUI>(), 100));

                // at level 3 the area is opened and its materials spent; the tree on it is now a tree to clear
                User.Instance.Info.Level = 3; // the level that quests and harvests would bring
                ui = Touch(tree);
                TestFarm.Press(ui.BtnExtend.gameObject);
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<AreaExtendUI>(), 1000));
                Assert.Equal(new[] { "1" }, User.Instance.Area.ExpandedAreas);
                Assert.True(Materials.All(x => User.Instance.GetItemCount(x) == 0));
                Assert.False(Farm.Farm.Instance.AreaManager.areaObject["1"].activeSelf);
                tree.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.False(UIManager.Instance.IsOpened<AreaExtendUI>());
                Assert.True(Melvator.UI.FloatingUI.FloatingUI.Instance.menu.IsTarget(tree.ObjectId));
            }
        }

        // The player touches the tree; the expansion opens a moment before the next touch.
        private static AreaExtendUI Touch(Obstacle tree)
        {
            tree.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            Assert.True(UIManager.Instance.IsOpened<AreaExtendUI>());
            EngineLoop.RunFrames(1);
            return UIManager.Instance.Get<AreaExtendUI>();
        }
    }
}
