/*
 * Shows one tile of the ranking menu. SetSlot turns an index into a SeveralRankType, reads that
 * type's required level from settings, and sets the tile to the unlocked or locked look. OnClick
 * opens the detail view through the stored SeveralRankUI, but only for unlocked tiles. Indexes
 * with no case in the switch become a disabled placeholder tile.
 */
using UnityEngine;
using Melvator.UI.Large;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Types;

namespace Melvator.UI.Slot {

    public class SeveralRankSlot : ScrollListItem {

        public SeveralRankIcon Icon;
        public UILabel LabelName;
        public UILabel LabelName2;
        public UILabel LabelRequire;
        public UISprite NameBg;
        public UISprite Bg;
        public UIButton Btn;

        private SeveralRankUI ui;
        private int index;
        private bool isUnlocked;

        public void SetSlot(SeveralRankUI ui, int index) {
            // The index is cast straight to the enum. For values with no case, the default branch
            // clears the tile, disables the button and returns before ui and index are stored.
            var type = (SeveralRankType)index;
            var requiredLevel = 0;
            switch (type) {
                case SeveralRankType.AdvScore: // 出荷スコアランキングは解放レベルが必要
                    // Levels come from settings by key, with a fallback when the key is not set.
                    // AdvScore falls back to 14, and UserShopSell falls back to 6. A required
                    // level of 0 means the tile is always unlocked, because user levels are
                    // compared with >=.
                    requiredLevel = SettingData.GetSettingValueAsInteger("AdvUnlockLevel", 14);
                    break;
                case SeveralRankType.BoardQuest: // 伝票ランキングはいつでも閲覧できる
                    requiredLevel = 0;
                    break;
                case SeveralRankType.GetHappySeconds:
                    requiredLevel = SettingData.GetSettingValueAsInteger("FollowUnlockLevel", 0);
                    break;
                case SeveralRankType.Help:
                    requiredLevel = SettingData.GetSettingValueAsInteger("FollowUnlockLevel", 0);
                    break;
                case SeveralRankType.UserShopSell: // 路地裏品出しランキングは解放レベルが必要
                    requiredLevel = SettingData.GetSettingValueAsInteger("RoadsideShopUnlockLevel", 6);
                    break;
                default:
                    this.Icon.gameObject.SetActive(false);
                    this.LabelName.text = string.Empty;
                    this.LabelName2.text = string.Empty;
                    this.NameBg.gameObject.SetActive(false);
                    this.Bg.alpha = 0.5f;
                    this.Btn.enabled = false;
                    return;
            }

            this.ui = ui;
            this.index = index;
            this.Icon.gameObject.SetActive(true);
            this.NameBg.gameObject.SetActive(true);
            this.Btn.enabled = true;
            // Unlocked when the user's level is at least the required level. For example, with a
            // required level of 6, level 6 is unlocked and level 5 is locked.
            this.isUnlocked = User.Instance.Info.Level >= requiredLevel;
            this.Icon.SetType(type, this.isUnlocked);
            this.LabelName.gameObject.SetActive(this.isUnlocked);
            this.LabelName2.gameObject.SetActive(this.isUnlocked);
            // Localization keys are built from the enum name, as "Rank.<Type>" and "Rank.<Type>2".
            this.LabelName.text = L.Get(string.Format("Rank.{0}", type.ToString()));
            this.LabelName2.text = L.Get(string.Format("Rank.{0}2", type.ToString()));
            this.Bg.alpha = this.isUnlocked ? 1.0f : 0.5f;
            // LabelRequire is optional on the prefab. When present, it shows the required level
            // only while the tile is locked.
            if (LabelRequire != null) {
                this.LabelRequire.gameObject.SetActive(!this.isUnlocked);
                this.LabelRequire.text = L.Format("Tooltip.RequireLevel", requiredLevel);
            }
        }

        public void OnClick() {
            // Clicks on locked tiles are ignored.
            if (this.isUnlocked) {
                this.ui.ShowDetail(this.index);
            }
        }
    }
}
