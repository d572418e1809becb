/*
 * A storage-full alert for one warehouse. Init fills in the texts, activates the slot group for
 * that warehouse and enables shortcut buttons that lead to ways of freeing space. Whether each
 * button is enabled depends on visiting state, user level, quests and facilities. Each Goto
 * handler closes the alert, then moves the camera or opens another screen, and OnClickBtn opens
 * the storage expansion. Many serialized references are optional and are null-checked before use.
 * ResetPosition waits for frames so that the layout is rebuilt after the slots are activated.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.Data;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.Util;
using System.Collections;
using System.Collections.Generic;
using Melvator.UnityUtils;

namespace Melvator.UI.small {
	public class AlertStorageExpandUI : UIBase {

        public List<GameObject> CropsStorageSlots;
        public List<GameObject> StorageSlots;
        public List<GameObject> SpecialStorageSlots;

        public UIGrid Grid;
        public UIScrollView ScrollView;

        public UILabel LabelTitle;
        public UILabel LabelText;
        public UILabel LabelText2;
        public UILabel LabelBtn;
        public UISprite Icon;

        public UIButton GotoNpcBtn;
        public UIButton GotoAdvAirshipBtn;
        public UIButton GotoBoardBtn;
        public UIButton GotoRoadSideBtn;
        public UIButton GotoStorageSellBtn;
        public UIButton GotoMelvatorBtn;

        public UILabel GotoNpcBtnLabel;
        public UILabel GotoAdvAirshipBtnLabel;
        public UILabel GotoBoardBtnLabel;
        public UILabel GotoRoadsideBtnLabel;
        public UILabel GotoStorageSellBtnLabel;
        public UILabel GotoMelvatorBtnLabel;

        public UILabel HowToEmptyLabel;
        public UILabel StorageSellLabel;
        public UISprite StorageSellIcon;

        /// <summary>
        /// Set by Init and read by OnClickBtn and GotoStorage to decide which storage screen to
        /// open.
        /// </summary>
        private string warehouseId;

        public void Init(string warehouseId, string title, string text, string btnText) {
            this.warehouseId = warehouseId;
            this.LabelTitle.text = title;
            this.LabelText.text = text;
            this.LabelBtn.text = btnText;

            // Equals is called on warehouseId, so Init needs a non-null id. Ids other than the
            // three known warehouses activate no slot group.
            List<GameObject> slots = null;
            if (warehouseId.Equals(Define.SpecialStorageId)) {
                slots = SpecialStorageSlots;
            } else if (warehouseId.Equals(Define.StorageId)) {
                slots = StorageSlots;
            } else if (warehouseId.Equals(Define.MelvatorHouseId)) {
                slots = CropsStorageSlots;
            }

            // Slots in the matched group are only ever activated here, never deactivated.
            if (null != slots) {
                foreach (var slot in slots) {
                    if (slot != null) {
                        slot.SetActive(true);
                    }
                }
            }

            if(Icon != null) {
                // The same warehouse icon is drawn at two scales, 1.2 for the main icon and 0.45
                // for the sell row.
                UIHelper.SetIcon(Icon, warehouseId, 1.2f);
            }

            if(StorageSellIcon != null) {
                UIHelper.SetIcon(StorageSellIcon, warehouseId, 0.45f);
            }

            if(LabelText2 != null) {
                LabelText2.text = title;
            }

            // The NPC button needs the user not to be visiting and at least one NPC quest. Every
            // shortcut button sets its label outline to the enabled or disabled yellow to match
            // its state.
            if (GotoNpcBtn != null && GotoNpcBtnLabel != null) {
                GotoNpcBtn.isEnabled = User.Instance.IsVisiting == false &&
                                       User.Instance.NpcQuest != null &&
                                       User.Instance.NpcQuest.Count > 0;
                GotoNpcBtnLabel.effectColor = GotoNpcBtn.isEnabled ? ConstButtonColor.labelOutlineEnabledYellow : ConstButtonColor.labelOutlineDisabledYellow;
            }

            if (GotoAdvAirshipBtn != null) {
                // The airship button's state comes from IsAdvAirshipActive.
                GotoAdvAirshipBtn.isEnabled = IsAdvAirshipActive();
                GotoAdvAirshipBtnLabel.effectColor = GotoAdvAirshipBtn.isEnabled ? ConstButtonColor.labelOutlineEnabledYellow : ConstButtonColor.labelOutlineDisabledYellow;
            }

            if (GotoBoardBtn != null) {
                GotoBoardBtn.isEnabled = Farm.User.Instance.IsVisiting == false;
                GotoBoardBtnLabel.effectColor = GotoBoardBtn.isEnabled ? ConstButtonColor.labelOutlineEnabledYellow : ConstButtonColor.labelOutlineDisabledYellow;
            }

            if (GotoRoadSideBtn != null) {
                // Uses the same "RoadsideShopUnlockLevel" setting and fallback of 6 as the
                // roadside ranking tile.
                var unlockLevel = SettingData.GetSettingValueAsInteger("RoadsideShopUnlockLevel", 6);
                GotoRoadSideBtn.isEnabled = User.Instance.IsVisiting == false &&
                                             User.Instance.Info.Level >= unlockLevel;
                GotoRoadsideBtnLabel.effectColor = GotoRoadSideBtn.isEnabled ? ConstButtonColor.labelOutlineEnabledYellow : ConstButtonColor.labelOutlineDisabledYellow;
            }

            if (GotoStorageSellBtn != null && GotoStorageSellBtnLabel != null) {
                GotoStorageSellBtn.isEnabled = User.Instance.IsVisiting == false;
                GotoStorageSellBtnLabel.effectColor = GotoStorageSellBtn.isEnabled ? ConstButtonColor.labelOutlineEnabledYellow : ConstButtonColor.labelOutlineDisabledYellow;
            }

            if (GotoMelvatorBtn != null && GotoMelvatorBtnLabel != null) {
                // The Melvator button needs at least one entry in Qltons, the user not visiting,
                // and an existing Melvator factory at level 1 or higher. Because &&
                // short-circuits, the factory's level is read only after IsFacilityExist has
                // returned true.
                var isContainMelvator = Farm.Farm.Instance.MelvatorManager.Qltons.Count > 0;
                Model.FacilityModel melvatorFactoy;
                bool isEnableAccess = User.Instance.IsFacilityExist(Define.MelvatorFactoryId, out melvatorFactoy) && (melvatorFactoy.Level >= 1);
                GotoMelvatorBtn.isEnabled = isContainMelvator && User.Instance.IsVisiting == false && isEnableAccess;
                GotoMelvatorBtnLabel.effectColor = GotoMelvatorBtn.isEnabled ? ConstButtonColor.labelOutlineEnabledYellow : ConstButtonColor.labelOutlineDisabledYellow;
            }

            if (HowToEmptyLabel != null) {
                HowToEmptyLabel.text = L.Format("Text.StorageFull.HowToEmpty", L.Facility(warehouseId));
            }

            if(StorageSellLabel != null) {
                StorageSellLabel.text = L.Format("Text.StorageFull.StorageSell", L.Facility(warehouseId));
            }

            // Layout runs in a coroutine so that it happens after this frame's activations.
            StartCoroutine(ResetPosition());
        }

        /// <summary>
        /// Waits one frame before repositioning the grid, then another frame before resetting the
        /// scroll view. This order lets the scroll view reset against the already repositioned
        /// grid.
        /// </summary>
        public IEnumerator ResetPosition() {
            yield return null;
            if(Grid != null) {
                Grid.Reposition();
            }

            yield return null;
            if(ScrollView != null) {
                ScrollView.ResetPosition();
            }
        }

        /// <summary>
        /// Closes every open UI first. The special storage opens its own screen; any other id opens
        /// StorageUI limited to expanding that warehouse.
        /// </summary>
        public void OnClickBtn() {
            UIManager.Instance.CloseAll();
            if ( warehouseId == Define.SpecialStorageId ) {
                UIManager.Instance.Open<StorageSpecialUI>();
            } else {
                var storage = UIManager.Instance.Open<StorageUI>();

                if (storage != null) {
                    storage.ShowExtendOnly(this.warehouseId);
                }
            }
        }

        public void Close() {
            UIManager.Instance.Close(this);
        }

        public void GotoNpc() {
            this.Close();
            if (Farm.Farm.Instance.NpcQuestManager != null) {
                MainCamera.Instance.MoveTo(Farm.Farm.Instance.NpcQuestManager.transform.position);
            }
        }

        public void GotoBoard() {
            this.Close();
            MainCamera.Instance.MoveTo(Farm.Farm.Instance.Board.transform.position);
            UIFacility ui = Farm.Farm.Instance.Board.GetComponent<UIFacility>();
            // Simulates a press followed by a click on the board's UIFacility, so the board opens
            // as if it had been tapped.
            ui.OnPress(true);
            ui.OnClick();
        }

        public void GotoRoadsideShop() {
            this.Close();
            // When the farm has no roadside shop object, the shop screen is opened directly.
            // Otherwise the camera moves to the shop and it is opened through its own press and
            // click.
            var go = Farm.Farm.Instance.RoadsideShop;
            if (null == go) {
                var ui = UIManager.Instance.Open<RoadSideShopUI>();
                if (null != ui) {
                    ui.Show();
                }
            } else {
                MainCamera.Instance.MoveTo(go.transform.position);
                UIFacility ui = go.GetComponent<UIFacility>();
                ui.OnPress(true);
                ui.OnClick();
            }
        }

        public void GotoAdvAirship() {
            this.Close();
            MainCamera.Instance.MoveTo(Farm.Farm.Instance.AdvManager.AdvDock.transform.position);
            
            // 解放されているかどうかは確認しなくていい

            // 発便中なら発便情報画面
            if (User.Instance.AdvQuest.IsInProgress()) {
                UIManager.Instance.Open<AdvMainUI>();
                return;
            }

            // しばらくお待ちください
            UIManager.Instance.Open<AdvWaitUI>();
        }

        public void GotoStorage() {
            // While visiting a farm or an NPC this returns without closing the alert; the same
            // guard appears in GotoMelvator.
            if (User.Instance.IsVisiting || User.Instance.IsVisitingNpc) {
                return;
            }

            this.Close();
            if (warehouseId == Define.SpecialStorageId) {
                UIManager.Instance.Open<StorageSpecialUI>();
            } else {
                var storage = UIManager.Instance.Open<StorageUI>();
                if (storage != null) {
                    storage.Show(this.warehouseId);
                }
            }
        }

        public void GotoMelvator() {
            if (User.Instance.IsVisiting || User.Instance.IsVisitingNpc) {
                return;
            }

            this.Close();
            var ui = UIManager.Instance.Open<MelvatorListUI>();
            if (null != ui) {
                ui.Show();
            }
        }

        /// <summary>
        /// Returns true only when all four checks below pass.
        /// </summary>
        private bool IsAdvAirshipActive() {
            // 訪問時は不可。
            if (User.Instance.IsVisiting) {
                return false;
            }

            // 解放レベルに達していないと、不可。
            var requiredLevel = SettingData.GetSettingValueAsInteger("AdvUnlockLevel", 14);
            if (User.Instance.Info.Level < requiredLevel) {
                return false;
            }

            // ドック整備中は、不可。
            if (User.Instance.AdvDockRepiarIsComplete == false) {
                return false;
            }

            // おつかいと解放状況テーブルが取れていないと、不可。
            if (User.Instance.AdvQuest == null) {
                return false;
            }

            return true;
        }
    }
}
