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
        public void AreaIsExpandedWithBoughtMaterials()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var prefab = TestScreens.Prefab<AreaExtendUI>();
                for (int i = 0; i < 3; i++)
                {
                    TestScreens.Child(prefab.Materials, "Material" + i).AddComponent<MaterialSlot>();
                }
                var info = TestScreens.Prefab<ExtendMaterialInfoUI>();
                TestScreens.Child(info.ItemPrefab, "Icon").AddComponent<UISprite>();
                TestScreens.Child(info.ItemPrefab, "Label").AddComponent<UILabel>();

                // the materials that the first expansion needs, one of each
                var ui = OpenArea("1");
                ui.OpenExtendMaterialInfoUI();
                Assert.False(UIManager.Instance.IsOpened<AreaExtendUI>());
                Assert.True(UIManager.Instance.IsOpened<ExtendMaterialInfoUI>());
                EngineLoop.RunFrames(1);
                var rows = UIManager.Instance.Get<ExtendMaterialInfoUI>().Grid.GetComponentsInChildren<UILabel>();
                Assert.Equal(Materials.Select(x => string.Format("{0} 0/1", L.Item(x))), rows.Select(x => x.text));
                UIManager.Instance.Get<ExtendMaterialInfoUI>().OnClose();

                // none owned: the button only closes
                ui = OpenArea("1");
                var slots = ui.Materials.GetComponentsInChildren<MaterialSlot>();
                Assert.False(ui.BtnExtend.isEnabled);
                Assert.True(slots.All(x => x.buy.activeSelf));
                ui.OnExtend();
                Assert.False(UIManager.Instance.IsOpened<AreaExtendUI>());
                Assert.Empty(User.Instance.Area.ExpandedAreas);

                // each missing material is bought for cash from its slot
                ui = OpenArea("1");
                slots = ui.Materials.GetComponentsInChildren<MaterialSlot>();
                int cash = User.Instance.Info.Cash;
                foreach (var slot in slots)
                {
                    ui.OnBuyResource(slot.icon.gameObject);
                    Assert.True(UIManager.Instance.IsOpened<BuyResourceUI>());
                    UIManager.Instance.Get<BuyResourceUI>().OnBuyMaterial();
                    Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<BuyResourceUI>(), 1000));
                    Assert.True(slot.ok.activeSelf);
                }
                Assert.Equal(cash - 15, User.Instance.Info.Cash);
                Assert.True(ui.BtnExtend.isEnabled);

                // the first expansion opens at level 3: refused with the standard message, nothing spent
                ui.OnExtend();
                Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.IsOpened<CommonUI>(), 1000));
                Assert.Equal(L.Get("ResultType.UnlockLevel", true), UIManager.Instance.Get<CommonUI>().labelTitle.text);
                Assert.False(UIManager.Instance.IsOpened<AreaExtendUI>());
                Assert.True(Materials.All(x => User.Instance.GetItemCount(x) == 1));
                UIManager.Instance.Get<CommonUI>().Close();
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<CommonUI>(), 100));

                // at level 3 the area is opened and its materials spent
                User.Instance.Info.Level = 3; // the level that quests and harvests would bring
                ui = OpenArea("1");
                ui.OnExtend();
                Assert.True(EngineLoop.RunUntil(() => !UIManager.Instance.IsOpened<AreaExtendUI>(), 1000));
                Assert.Equal(new[] { "1" }, User.Instance.Area.ExpandedAreas);
                Assert.True(Materials.All(x => User.Instance.GetItemCount(x) == 0));
                Assert.False(UIManager.Instance.IsOpened<CommonUI>());
            }
        }

        // What the area's AreaExtend does when an obstacle on the area is touched (the scene has no area objects).
        private static AreaExtendUI OpenArea(string areaId)
        {
            var ui = UIManager.Instance.Open<AreaExtendUI>();
            ui.Show(areaId);
            EngineLoop.RunFrames(1); // a moment before the player's next touch
            return ui;
        }
    }
}
