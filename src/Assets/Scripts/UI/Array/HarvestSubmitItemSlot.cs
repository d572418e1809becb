/*
 * Lets HarvestSubmitUI use one slot in three modes. SetSlot shows an item from ItemData with a
 * check mark and the user's held count, and enables OnSelect and the press tooltip.
 * SetSlotSelected shows an item id with a chosen count and sets ItemId for OnClickByItem.
 * SetSlotReward only displays a reward. Both click handlers pass the item id back to the UI only
 * when the user holds at least one.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.UI.Large;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.UI.Slot {
    public class HarvestSubmitItemSlot : MonoBehaviour {
        public UISprite Item;
        public GameObject Check;
        public UILabel LabelName;
        public UILabel LabelCount;
        public string ItemId;

        private HarvestSubmitUI selectUI;
        private ItemData itemData;

        public void SetSlot(HarvestSubmitUI ui, ItemData itemData, bool isSelected) {
            selectUI = ui;
            this.itemData = itemData;
            gameObject.SetActive(true);
            UIHelper.SetItemIcon(Item, itemData.Id, 0.9f, false);
            Check.SetActive(isSelected);
            LabelName.text = L.Item(itemData.Id);
            // The count shown is the user's current inventory, not a selected amount.
            LabelCount.text = string.Format("x {0}", L.Format("Harvest.Result.Count", StringHelper.Numbering(User.Instance.GetItemCount(itemData.Id))));
        }

        public void SetSlotSelected(HarvestSubmitUI ui, string dataId, int count) {
            selectUI = ui;
            gameObject.SetActive(true);
            UIHelper.SetItemIcon(Item, dataId, 0.9f, false);
            LabelName.text = L.Item(dataId);
            LabelCount.text = L.Format("Harvest.Submit.SelectItemCount", StringHelper.Numbering(count));
            // Only this mode sets ItemId from code; OnClickByItem returns early while it is null
            // or empty.
            ItemId = dataId;
        }

        public void SetSlotReward(DataInfo reward) {
            if (reward.ObjectType == ObjectType.Facility) {
                UIHelper.SetDecoIcon(Item, reward.DataId, 0.8f, false, false);
                LabelName.text = L.Facility(reward.DataId);
            } else if (reward.ObjectType == ObjectType.Cash) {
                UIHelper.SetItemIcon(Item, "10200000", 1f, false);
                LabelName.text = L.Item("10200000");
            } else {
                string dataId = reward.DataId;
                // Id 10700000 is drawn at 0.66 scale, all other non-facility, non-cash rewards at
                // 1.
                float scale = dataId.Equals("10700000") ? 0.66f : 1f;
                UIHelper.SetItemIcon(Item, dataId, scale, false);
                LabelName.text = L.Item(dataId);
            }
            LabelCount.text = string.Format("x {0}", L.Format("Harvest.Result.Count", StringHelper.Numbering(reward.Count)));
        }

        public void OnSelect() {
            // itemData stays null unless SetSlot ran, so slots filled only by the other two modes
            // ignore this tap.
            if (itemData == null || User.Instance.GetItemCount(itemData.Id) <= 0) {
                return;
            }

            selectUI.OnSelectSubmitItems(itemData.Id);
        }

        public void OnClickByItem() {
            if (string.IsNullOrEmpty(ItemId) || User.Instance.GetItemCount(ItemId) <= 0) {
                return;
            }

            selectUI.OnSelectSubmitItems(ItemId);
        }

        /// <summary>
        /// NGUI sends OnPress(true) on touch down and OnPress(false) on release. An owned item
        /// shows the item tooltip. An unowned item below its unlock level shows the level
        /// requirement. An unowned item the user could unlock still shows the item tooltip.
        /// </summary>
        private void OnPress(bool flag) {
            if (itemData == null) {
                return;
            }

            if (flag) {
                if (User.Instance.GetItemCount(itemData.Id) > 0) {
                    UI.FloatingUI.FloatingUI.Instance.tooltip.ShowItem(this.gameObject, itemData.Id);

                } else if (User.Instance.Info.Level < itemData.UnlockLevel) {
                    string tooltip = L.Format("Tooltip.RequireUserLevel", itemData.UnlockLevel);
                    UI.FloatingUI.FloatingUI.Instance.tooltip.ShowText(this.gameObject, string.Empty, tooltip);

                } else {
                    UI.FloatingUI.FloatingUI.Instance.tooltip.ShowItem(this.gameObject, itemData.Id);
                }
            } else {
                UI.FloatingUI.FloatingUI.Instance.tooltip.Hide();
            }
        }
    }
}
