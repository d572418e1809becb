using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.Middle;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Xunit;

namespace Melvator.Tests
{
    public class LaboratoryJobTests
    {
        private const string Jewel = "20602000";

        [Fact]
        public void FeedMillIsUpgradedFromTheLaboratory()
        {
            using (var server = new GameServerProcess())
            {
                TestFarm.Load(server);
                Tutorial.Tutorial.Instance.ClearAll();
                var lab = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<BasicObj>().Single(x => x.DataId == Define.LaboratoryId);

                // below level 5 the laboratory only shows when it opens
                lab.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<PopupTeaserUI>());
                Assert.False(UIManager.Instance.IsOpened<LaboratoryUI>());
                UIManager.Instance.CloseAll();

                // at level 5 its repair asks for three small jewels and a storage material, bought for cash from its button
                User.Instance.Info.Level = 5; // the level that quests and harvests would bring
                lab.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                var repair = UIManager.Instance.Get<RepairUI>();
                Assert.True(repair.ContainerJewel.activeSelf);
                Assert.False(repair.ContainerGameMoney.activeSelf);
                var materials = repair.Materials.GetComponentsInChildren<MaterialSlot>();
                Assert.Equal(new[] { "20601010", "20800010" }, materials.Select(x => x.icon.spriteName));
                Assert.Equal("[FD0000FF]0[59382BFF]/3", materials[0].labelCount.text);
                int cash = User.Instance.Info.Cash;
                TestFarm.Press(repair.transform.Find("BtnRepair").gameObject);
                TestFarm.Press(UIManager.Instance.Get<BuyResourceUI>().buyMaterialBtn.gameObject);
                Assert.True(EngineLoop.RunUntil(() => lab.Model.ProducingAt > 0, 1000));
                Assert.Equal(cash - 3 * 3 - 5, User.Instance.Info.Cash);
                Assert.Equal(0, User.Instance.GetItemCount("20601010"));
                EngineLoop.RunFrames(10);
                // the five minutes are finished at once for cash; the farm puts up the repaired laboratory
                lab.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                TestFarm.Press(FloatingUI.Instance.progress.btnComplete.gameObject);
                Assert.True(EngineLoop.RunUntil(() => lab.Model.Level == 1, 1000));
                EngineLoop.RunFrames(10);
                lab = Farm.Farm.Instance.Terrain.Facilities.Values.OfType<BasicObj>().Single(x => x.DataId == Define.LaboratoryId);

                lab.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<LaboratoryUI>());
                EngineLoop.RunFrames(10);
                var mill = UIManager.Instance.Get<LaboratoryFacilitySlot>();
                Assert.Equal(L.Facility(Define.FeedFactoryId), mill.LabelName.text);
                TestFarm.Press(mill.BtnUpgrade.gameObject);
                Assert.True(UIManager.Instance.IsOpened<LaboratoryUpgradeUI>());
                EngineLoop.RunFrames(10);
                var slots = UIManager.Instance.Get<LaboratoryUpgradeUI>().GetComponentsInChildren<LaboratoryUpgradeSlot>();
                Assert.Equal(3, slots.Length);
                Assert.True(slots[0].BtnUpgrade.gameObject.activeSelf);
                Assert.False(slots[1].BtnUpgrade.gameObject.activeSelf);

                // without the jewel the confirmation offers to buy it; the player declines
                TestFarm.Press(slots[0].BtnUpgrade.gameObject);
                Assert.False(UIManager.Instance.IsOpened<LaboratoryUpgradeUI>());
                var confirm = UIManager.Instance.Get<LaboratoryUpgradeConfirmUI>();
                Assert.Equal("[FF0000FF]1[-]", confirm.PriceGrid.GetComponentInChildren<UILabel>().text);
                TestFarm.Press(confirm.transform.Find("BtnUpgrade").gameObject);
                var buy = UIManager.Instance.Get<BuyResourceUI>();
                Assert.Equal("x1", buy.grid.GetComponentInChildren<UILabel>().text);
                TestFarm.Close(buy);
                FacilityModel model = User.Instance.Facility[User.Instance.GetFacilityObjectId(Define.FeedFactoryId)];
                Assert.Equal(0, model.UpgradeInfo.IncreaseExpRewardLevel);
                Assert.True(UIManager.Instance.IsOpened<LaboratoryUpgradeConfirmUI>());

                User.Instance.EarnItem(Jewel, 1, true); // a jewel from the jewel factory (job 5)
                TestFarm.Press(confirm.transform.Find("BtnUpgrade").gameObject);
                EngineLoop.RunFrames(10);
                Assert.Equal(1, model.UpgradeInfo.IncreaseExpRewardLevel);
                Assert.Equal(0, User.Instance.GetItemCount(Jewel));
                Assert.False(UIManager.Instance.IsOpened<LaboratoryUpgradeConfirmUI>());
                Assert.True(UIManager.Instance.IsOpened<LaboratoryUI>());
                Assert.Equal("2", mill.LabelLevel.text);
            }
        }
    }
}
