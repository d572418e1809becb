using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;

namespace Melvator.Util
{
    /// <summary>
    /// Steps that many screens and farm objects share: buying a facility (with the missing currency bought on the
    /// way), warnings before the last crop is used, the full-storage and locked-object popups, the level-up screen,
    /// moving the camera to a facility, and quitting.
    /// </summary>
    public static class CommonHelper
    {
        private const string GameMoneyId = "10100000";
        private const string CashId = "10200000";
        private const float MoveDuration = 1f;

        /// <summary>
        /// Buys the facility if the user can: ok runs at once when the price is there; when game money or
        /// Melvator points are missing, BuyResourceUI offers them for cash and runs ok (or cancel when closed);
        /// missing cash opens the cash shop, missing green points their screen; anything else (level, count) is shown,
        /// and cancel runs.
        /// </summary>
        public static void TryBuyFacility(string dataId, BuyResourceUI.CallbackDelegate ok, BuyResourceUI.CallbackDelegate cancel)
        {
            HashSet<CurrencyType> types;
            Dictionary<string, int> lackMaterial;
            ResultType result = User.Instance.CheckBuyFacility(dataId, out types, out lackMaterial);

            switch (result)
            {
                case ResultType.OK:
                    if (ok != null)
                    {
                        ok(dataId);
                    }
                    return;

                case ResultType.NotEnoughGameMoney:
                case ResultType.NotEnoughMelvatorPoint:
                case ResultType.NotEnoughCurrency:
                    if (!lackMaterial.ContainsKey(CashId))
                    {
                        BuyResourceUI ui = UIManager.Instance.Open<BuyResourceUI>();
                        if (ui != null)
                        {
                            ui.SetInfo(dataId, ok, cancel);
                            ui.Show(lackMaterial, dataId, "facility_buy");
                            return;
                        }
                    }
                    else
                    {
                        CashShopUI.OpenCashShop(null, "facility_buy");
                    }
                    break;

                case ResultType.NotEnoughCash:
                    CashShopUI.OpenCashShop(null, "facility_buy");
                    break;

                case ResultType.NotEnoughGreenPoint:
                    // as the buy's answer does it: the screen that tells where green points come from
                    DPConfirmUI dpConfirmUI = UIManager.Instance.Open<DPConfirmUI>();
                    if (dpConfirmUI != null)
                    {
                        dpConfirmUI.Init(dataId);
                    }
                    break;

                default:
                    FloatingMessage.Create(result);
                    break;
            }

            if (cancel != null)
            {
                cancel(dataId);
            }
        }

        /// <summary>
        /// Warns that the last of the crop is going to be used (none would be left to plant); ok goes on.
        /// </summary>
        public static CommonUI ShowLastUse(string vegetableId, EventDelegate ok)
        {
            return CommonUI.Show(L.Get("LastUse.Title"), L.Format("LastUse.Text", L.Item(vegetableId)), ok);
        }

        /// <summary>
        /// Asks once more before the last of the crop is used; ok goes on.
        /// </summary>
        public static CommonUI ShowLastUseConfirmed(string vegetableId, EventDelegate ok)
        {
            return CommonUI.Show(L.Get("LastUse.Title"), L.Format("LastUse.Confirmed.Text", L.Item(vegetableId)), ok);
        }

        /// <summary>
        /// The storage is full: the popup offers to expand it or shows how to empty it.
        /// </summary>
        public static AlertStorageExpandUI ShowStorageExpansion(string warehouseId)
        {
            if (string.IsNullOrEmpty(warehouseId))
            {
                return null;
            }

            AlertStorageExpandUI ui = UIManager.Instance.Open<AlertStorageExpandUI>();
            if (ui != null)
            {
                ui.Init(warehouseId, L.Get("ResultType.FullStorage"), L.Get("ResultType.FullStorage.Text"), L.Get("Expand"));
            }
            return ui;
        }

        /// <summary>
        /// The storage can be expanded now: a next level exists and the user has every material it needs.
        /// </summary>
        public static bool CheckExpandableStorage(string warehouseId)
        {
            User user = User.Instance;
            WarehouseModel warehouse;
            if (string.IsNullOrEmpty(warehouseId) || user.Warehouse == null || !user.Warehouse.TryGetValue(warehouseId, out warehouse))
            {
                return false;
            }

            if (warehouse.Level >= SettingData.GetSettingValueAsInteger("WareHouseLimit", 12))
            {
                return false;
            }

            WarehouseSettingData data = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == warehouseId && x.Level == warehouse.Level);
            if (data == null || data.UpgradeMaterialIds == null || data.UpgradeMaterialCount == null)
            {
                return false;
            }

            for (int i = 0; i < data.UpgradeMaterialIds.Count && i < data.UpgradeMaterialCount.Count; ++i)
            {
                if (user.GetItemCount(data.UpgradeMaterialIds[i]) < data.UpgradeMaterialCount[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The user level that opens the special building (IntParams[1] of its facility data); 0 if it has none.
        /// </summary>
        public static int GetUnlockLevel(string dataId)
        {
            FacilityData data;
            if (string.IsNullOrEmpty(dataId) || !ConstData.Instance.Facility.TryGetValue(dataId, out data))
            {
                return 0;
            }

            if (data.IntParams == null || data.IntParams.Count < 2)
            {
                return 0;
            }
            return data.IntParams[1];
        }

        /// <summary>
        /// The locked object opens at a higher level: its teaser shows the illustration and the level.
        /// </summary>
        public static PopupTeaserUI ShowObjectTeaser(string dataId, int unlockLevel, string illustName)
        {
            PopupTeaserUI ui = UIManager.Instance.Open<PopupTeaserUI>();
            if (ui != null)
            {
                ui.Init(dataId, unlockLevel, illustName);
            }
            return ui;
        }

        /// <summary>
        /// Opens now, over the open screens, the level-up screen that waits for them to close.
        /// </summary>
        public static void ShowLevelUp()
        {
            UIManager manager = UIManager.Instance;
            if (manager.IsOpened<LevelUpUI>())
            {
                return;
            }

            int count = manager.GetOpenUICount();
            manager.ClearPushed<LevelUpUI>();
            if (manager.GetOpenUICount() < count)
            {
                manager.Open<LevelUpUI>();
            }
        }

        /// <summary>
        /// Moves the camera to the facility (or, for an item, to the facility that makes it), or opens the shop on
        /// it when the farm has none; closeAllUI first closes the screens.
        /// </summary>
        public static void MoveToFacility(string dataId, bool closeAllUI)
        {
            if (string.IsNullOrEmpty(dataId) || Farm.Farm.Instance == null || Farm.Farm.Instance.Terrain == null)
            {
                return;
            }

            string facilityId = dataId;
            ItemData itemData;
            if (ConstData.Instance.Item.TryGetValue(dataId, out itemData) && !string.IsNullOrEmpty(itemData.FacilityId))
            {
                facilityId = itemData.FacilityId;
            }

            foreach (KeyValuePair<string, Facility> pair in Farm.Farm.Instance.Terrain.Facilities)
            {
                Facility facility = pair.Value;
                if (facility == null || facility.DataId != facilityId || facility.Model == null || facility.Model.IsStored)
                {
                    continue;
                }

                MoveToFacility(facility.transform, closeAllUI);
                return;
            }

            // Not on the farm yet: the shop opens on it.
            SalesInformationData sales = User.Instance.FindSalesInfo(facilityId);
            if (sales == null)
            {
                return;
            }

            if (closeAllUI)
            {
                UIManager.Instance.CloseAll();
            }
            FarmUI.Instance.bottom.shop.FocusItemId = sales.ObjectId;
            FarmUI.Instance.bottom.ShowShop(sales.ShopType);
        }

        /// <summary>
        /// Moves the camera to the object; closeAllUI first closes the screens.
        /// </summary>
        public static void MoveToFacility(Transform target, bool closeAllUI = false)
        {
            if (target == null)
            {
                return;
            }

            if (closeAllUI)
            {
                UIManager.Instance.CloseAll();
            }
            MainCamera.Instance.MoveTo(target.position, MoveDuration);
        }

        /// <summary>
        /// Saves the preferences and quits the application.
        /// </summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            Application.Quit();
        }
    }
}
