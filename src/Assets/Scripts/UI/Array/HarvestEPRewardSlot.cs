/*
 * Shows one reward row in an EP reward list, for either a harvest or a cowork event. Each SetSlot
 * overload copies the reward type, id, count and required EP from its data type. It marks the row
 * completed when the user's current EP for that event is at least the requirement, then calls
 * ShowData. ShowData picks the icon kind and scale from the reward type. It then fills the
 * name-and-count label and the required-EP label, and shows the check mark and faded alpha for
 * completed rows.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.Util;
using Melvator.Farm;
using Melvator.Types;

namespace Melvator.UI.Slot {
    public class HarvestEPRewardSlot : ScrollListItem {
        public UILabel LabelEP;
        public UISprite ItemIcon;
        public UILabel LabelNameCount;
        public GameObject CheckIcon;
        public UIWidget widget;
        public GameObject LineDot;

        private ObjectType rewardType;
        private string rewardId;
        private int rewardCount;
        private int needEP;
        private bool isCompleted;

        public void SetSlot(HarvestEPRewardData data) {
            rewardType = data.RewardType;
            rewardId = data.RewardId;
            rewardCount = data.RewardCount;
            needEP = data.NeedEP;
            // Reaching the requirement exactly counts as complete: EP 500 against NeedEP 500 sets
            // isCompleted.
            isCompleted = User.Instance.CurrentHarvest.EP >= needEP;
            ShowData();
        }

        public void SetSlot(CoworkRewardData data) {
            rewardType = data.RewardType;
            rewardId = data.RewardId;
            rewardCount = data.RewardCount;
            needEP = data.NeedEP;
            isCompleted = User.Instance.CurrentCowork.EP >= needEP;
            ShowData();
        }

        private void ShowData() {
            // A reward type not listed here leaves the icon unchanged.
            switch (rewardType) {
                case ObjectType.Facility:
                    UIHelper.SetDecoIcon(ItemIcon, rewardId, 0.6f, false, false);
                    break;
                case ObjectType.Item:
                    UIHelper.SetItemIcon(ItemIcon, rewardId, 0.65f, false);
                    break;
                case ObjectType.Currency:
                    // Currency icons default to 0.8, with two ids overridden to 1 and 0.5.
                    float scale = 0.8f;
                    if (rewardId.Equals("10400000")) {
                        scale = 1f;
                    } else if (rewardId.Equals("10700000")) {
                        scale = 0.5f;
                    }
                    UIHelper.SetItemIcon(ItemIcon, rewardId, scale, false);
                    break;
                case ObjectType.Cash:
                    // Cash overwrites rewardId with a fixed currency id, so the name lookup below
                    // uses that id as well.
                    rewardId = "10200000";
                    UIHelper.SetItemIcon(ItemIcon, rewardId, 0.8f, false);
                    break;
                case ObjectType.Various:
                    // This reuses the scale variable from the Currency section, since switch
                    // sections share one scope; an id missing from VariousType keeps 1.
                    scale = 1f;
                    VariousItemTypeData variousItemType;
                    if (ConstData.Instance.VariousType.TryGetValue(rewardId, out variousItemType)) {
                        switch(variousItemType.SubType) {
                            case SubType.RandomBox_Normal:
                                scale = 1f;
                                break;
                            case SubType.RandomBox_Green:
                                scale = 0.55f;
                                break;
                            case SubType.RandomBox_WhiteDay:
                                scale = 0.5f;
                                break;
                            case SubType.RandomBox_Premium:
                                scale = 0.8f;
                                break;
                            default:
                                scale = 1f;
                                break;
                        }
                    }
                    UIHelper.SetItemIcon(ItemIcon, rewardId, scale, false);
                    break;
            }

            // Only facilities use the facility name table; every other type, including Cash and
            // Various, is named through the item table.
            string name = rewardType == ObjectType.Facility ? L.Facility(rewardId) : L.Item(rewardId);
            LabelNameCount.text = string.Format("{0} x {1}", name, rewardCount);
            LabelEP.text = L.Format("Harvest.Reward.EPDesc", StringHelper.Numbering(needEP));
            CheckIcon.SetActive(isCompleted);
            if (widget != null) {
                // Completed rows are dimmed to 0.35 alpha; the widget is optional.
                widget.alpha = isCompleted ? 0.35f : 1f;
            }
        }
    }
}
