using System.Linq;
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI;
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

                // level 5 and the repair (job 11) are a long way
                User.Instance.Info.Level = 5;
                lab.Model.Activate();

                lab.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
                Assert.True(UIManager.Instance.IsOpened<LaboratoryUI>());
                EngineLoop.RunFrames(10);
                var mill = UIManager.Instance.Get<LaboratoryFacilitySlot>();
                Assert.Equal(L.Facility(Define.FeedFactoryId), mill.LabelName.text);
                mill.OnUpgradeClicked();
                Assert.True(UIManager.Instance.IsOpened<LaboratoryUpgradeUI>());
                EngineLoop.RunFrames(10);
                var slots = UIManager.Instance.Get<LaboratoryUpgradeUI>().GetComponentsInChildren<LaboratoryUpgradeSlot>();
                Assert.Equal(3, slots.Length);
                Assert.True(slots[0].BtnUpgrade.gameObject.activeSelf);
                Assert.False(slots[1].BtnUpgrade.gameObject.activeSelf);

                // without the jewel the confirmation offers to buy it; the player declines
                slots[0].OnUpgradeClicked();
                Assert.False(UIManager.Instance.IsOpened<LaboratoryUpgradeUI>());
                var confirm = UIManager.Instance.Get<LaboratoryUpgradeConfirmUI>();
                Assert.Equal("[FF0000FF]1[-]", confirm.PriceGrid.GetComponentInChildren<UILabel>().text);
                confirm.OnUpgradeClicked();
                var buy = UIManager.Instance.Get<BuyResourceUI>();
                Assert.Equal("x1", buy.grid.GetComponentInChildren<UILabel>().text);
                buy.OnClose();
                FacilityModel model = User.Instance.Facility[User.Instance.GetFacilityObjectId(Define.FeedFactoryId)];
                Assert.Equal(0, model.UpgradeInfo.IncreaseExpRewardLevel);
                Assert.True(UIManager.Instance.IsOpened<LaboratoryUpgradeConfirmUI>());

                User.Instance.EarnItem(Jewel, 1, true); // a jewel from the jewel factory (job 5)
                confirm.OnUpgradeClicked();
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
