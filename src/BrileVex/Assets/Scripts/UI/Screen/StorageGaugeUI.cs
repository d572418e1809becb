/*
 * Shows a warehouse fill gauge that reacts to global item events. On an earn it finds the item's
 * warehouse, fades the gauge in and out, and animates the bar from the old fill to the new one; on
 * a spend it only refreshes the count label. Init resolves the warehouse, computes the current
 * count and capacity (level base plus expansions) and picks the matching icon and label, and the
 * earn, spend and expand paths depend on it. SetLabelCountNoShow refreshes a warehouse's label
 * without showing the gauge. Event handlers are subscribed in Start and removed in OnDestroy.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Holoville.HOTween;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameEvent;
using Melvator.Model;
using Melvator.Types;

namespace Melvator.UI.Screen
{
    public class StorageGaugeUI : MonoBehaviour
    {
        public UISprite sprite;
        public UIProgressBar progress;
        public UILabel labelCountMelvator;
        public UILabel labelCountWare;
        public UILabel labelCountSpecialWare;
        public UISprite icon;
        public TweenScale iconTween;

        /// <summary>
        /// Filled by Init or SetLabelCountNoShow and read by SetText, so these hold the last
        /// warehouse either method computed.
        /// </summary>
        private string warehouseId;
        private WarehouseModel warehouse;
        private int current;
        private int capacity;

        void Start()
        {
            // Starts invisible; Show treats an alpha above zero as meaning the gauge is already
            // showing.
            sprite.alpha = 0f;
            GameEvent.GameEvent.ItemEarn += OnItemEarn;
            GameEvent.GameEvent.ItemSpend += OnItemSpend;
            UIHelper.ChangeFont(gameObject);
            // Fills all three count labels at startup without showing the gauge.
            SetLabelCountNoShow(string.Empty, Define.MelvatorHouseId);
            SetLabelCountNoShow(string.Empty, Define.StorageId);
            SetLabelCountNoShow(string.Empty, Define.SpecialStorageId);
        }

        public void SyncCount()
        {
            SetLabelCountNoShow(string.Empty, Define.MelvatorHouseId);
            SetLabelCountNoShow(string.Empty, Define.StorageId);
            SetLabelCountNoShow(string.Empty, Define.SpecialStorageId);
        }

        void OnDestroy()
        {
            GameEvent.GameEvent.ItemEarn -= OnItemEarn;
            GameEvent.GameEvent.ItemSpend -= OnItemSpend;
        }

        void Show()
        {
            // Returns if a fade is already under way, so fades don't stack.
            if (sprite.alpha > 0f)
            {
                return;
            }

            // Fades in over 0.5 s, and a second tween delayed 3 s fades back out, so the gauge
            // sits at full alpha for about 2.5 s.
            HOTween.To(sprite, 0.5f, "alpha", 1f, false, EaseType.EaseInCubic, 0f);
            HOTween.To(sprite, 0.5f, "alpha", 0f, false, EaseType.EaseInCubic, 3f);
        }

        void OnItemEarn(object sender, ItemEventArgs e)
        {
            if (!e.ShowGauge || !Init(e.DataId, string.Empty))
            {
                return;
            }
            Show();

            // Snaps the bar to the fill before this gain, then tweens to the new fill after a 2 s
            // delay. For example, 45 of 50 after earning 5 goes from 0.8 to 0.9.
            progress.value = (float)(current - e.Count) / (float)(capacity);
            HOTween.To(progress, 1f, "value", (float)current / (float)(capacity), false, EaseType.EaseInCubic, 2f);
        }

        void OnItemSpend(object sender, ItemEventArgs e)
        {
            // Unlike an earn, a spend only updates the count label and never fades the gauge in.
            if (!Init(e.DataId, string.Empty))
            {
                return;
            }
            SetLabelCount();
        }

        void SetLabelCount()
        {
            SetText(warehouseId);
        }

        void SetText(string houseId)
        {
            // The text key is built from the warehouse id; the special-storage label is written
            // only when it is assigned.
            string format = string.Format("Warehouse.{0}", houseId);
            if (Define.MelvatorHouseId.Equals(houseId))
            {
                labelCountMelvator.text = L.Format(format, current, capacity);
            }
            else if (Define.StorageId.Equals(houseId))
            {
                labelCountWare.text = L.Format(format, current, capacity);
            }
            else if (Define.SpecialStorageId.Equals(houseId) && labelCountSpecialWare != null)
            {
                labelCountSpecialWare.text = L.Format(format, current, capacity);
            }
        }

        private void SetLabelCountNoShow(string dataId, string warehouseId)
        {
            // An explicit warehouse id wins; otherwise the item id is mapped to its warehouse. A
            // missing id, warehouse or level setting leaves the labels unchanged.
            var houseId = !string.IsNullOrEmpty(warehouseId) ? warehouseId : User.Instance.FindWarehouseId(dataId);
            if (string.IsNullOrEmpty(houseId))
            {
                return;
            }
            if (User.Instance.Warehouse == null || !User.Instance.Warehouse.ContainsKey(houseId))
            {
                return;
            }

            WarehouseModel house = User.Instance.Warehouse[houseId];
            int expandCount = 0;
            WarehouseSettingData data = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == houseId && x.Level == house.Level);
            if (data == null)
            {
                return;
            }
            if (User.Instance.WarehouseExpand != null && User.Instance.WarehouseExpand.ContainsKey(houseId))
            {
                expandCount = User.Instance.WarehouseExpand[houseId];
            }

            current = house.GetTotalCount();
            // Capacity is the level's base plus purchased expansions; for example, base 50 with 10
            // expansion gives 60.
            capacity = data.Capacity + expandCount;

            SetText(houseId);
        }

        bool Init(string itemId, string houseId)
        {
            string currentId = !string.IsNullOrEmpty(itemId) ? User.Instance.FindWarehouseId(itemId) : houseId;
            if (string.IsNullOrEmpty(currentId))
            {
                return false;
            }
            // Special storage never gets the animated gauge; its label is updated only through
            // SetLabelCountNoShow.
            if (currentId == Define.SpecialStorageId)
            {
                return false;
            }

            warehouse = User.Instance.Warehouse[currentId];
            int currentLevel = warehouse.Level;
            WarehouseSettingData data = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == currentId && x.Level == currentLevel);
            if (data == null)
            {
                return false;
            }
            int expandCount = 0;
            if (User.Instance.WarehouseExpand.ContainsKey(currentId))
            {
                expandCount = User.Instance.WarehouseExpand[currentId];
            }

            current = warehouse.GetTotalCount();
            capacity = data.Capacity + expandCount;

            // The icon sprite is named after the warehouse id.
            icon.spriteName = currentId;
            icon.MakePixelPerfect();
            warehouseId = currentId;

            // Leaves only this warehouse's label active.
            labelCountMelvator.gameObject.SetActive(Define.MelvatorHouseId.Equals(warehouseId));
            labelCountWare.gameObject.SetActive(Define.StorageId.Equals(warehouseId));
            if (labelCountSpecialWare != null)
            {
                labelCountSpecialWare.gameObject.SetActive(Define.SpecialStorageId.Equals(warehouseId));
            }

            return true;
        }

        /// <summary>
        /// Used on a warehouse expansion: shows the gauge and refreshes the label without animating
        /// the bar.
        /// </summary>
        public void ShowAtStorageExpand(string houseId)
        {
            if (!Init(string.Empty, houseId))
            {
                return;
            }
            Show();
            SetLabelCount();
        }

        /// <summary>
        /// With isShowGauge true, re-renders the label for the warehouse from the last Init;
        /// otherwise it recomputes quietly from the item's warehouse.
        /// </summary>
        public void Refresh(string itemId, bool isShowGauge)
        {
            if (isShowGauge)
            {
                SetLabelCount();
            }
            else
            {
                SetLabelCountNoShow(itemId, string.Empty);
            }
        }
    }
}
