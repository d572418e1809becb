using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.Warehouse;
using Melvator.GameEvent;
using Melvator.Model;
using Melvator.Response;
using Melvator.Sound;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using GameEventPro = Melvator.GameEvent.GameEvent;

namespace Melvator.UI.Large
{
    /// <summary>
    /// A warehouse (storage or Melvator house): its fill against its capacity, the items it holds, and the expansion
    /// pane with the materials the next level needs and the capacity it gives; the extend button sends
    /// WarehouseExpandAction. OnBtn switches between the item list and the expansion pane.
    /// </summary>
    public class StorageUI : UIBase
    {
        public UILabel LabelTitle;
        public UISlider Slider;
        public UILabel LabelCount;

        public GameObject ContainerList;
        public UIGrid Grid;
        public GameObject SlotPrefab;
        public UIScrollView ScrollView;

        public GameObject ContainerExtend;
        public GameObject Materials;
        public UILabel LabelCapacityBefore;
        public UILabel LabelCapacityAfter;
        public UIButton BtnExtend;
        public UILabel LabelBtnExtend;
        public GameObject LabelMaxLevel;

        public GameObject BtnToggle;

        private string warehouseId;
        private bool isExtendOnly;
        private bool isExtendShown;
        private bool extendable;
        private bool isSending;
        private WarehouseSettingData settingData;
        private WarehouseSettingData nextSettingData;
        private readonly List<DataInfo> storage = new List<DataInfo>();

        void Start()
        {
            GameEventPro.ItemEarn += OnItemChanged;
            GameEventPro.ItemSpend += OnItemChanged;
        }

        void OnDestroy()
        {
            GameEventPro.ItemEarn -= OnItemChanged;
            GameEventPro.ItemSpend -= OnItemChanged;
        }

        /// <summary>
        /// Opens on the item list of the warehouse.
        /// </summary>
        public void Show(string warehouseId)
        {
            this.warehouseId = warehouseId;
            this.isExtendOnly = false;

            BtnToggle.SetActive(true);
            Refresh();
            SetExtendShown(false);
        }

        /// <summary>
        /// Opens on the expansion pane only (from the "storage is full" popup).
        /// </summary>
        public void ShowExtendOnly(string warehouseId)
        {
            this.warehouseId = warehouseId;
            this.isExtendOnly = true;

            BtnToggle.SetActive(false);
            Refresh();
            SetExtendShown(true);
        }

        /// <summary>
        /// Switches between the item list and the expansion pane.
        /// </summary>
        public void OnBtn()
        {
            if (isExtendOnly)
            {
                return;
            }

            SetExtendShown(!isExtendShown);
        }

        private void SetExtendShown(bool show)
        {
            isExtendShown = show;
            ContainerList.SetActive(!show);
            ContainerExtend.SetActive(show);

            if (!show)
            {
                StartCoroutine(GridCoroutine());
            }
        }

        private void Refresh()
        {
            WarehouseModel warehouse;
            if (string.IsNullOrEmpty(warehouseId) || !User.Instance.Warehouse.TryGetValue(warehouseId, out warehouse))
            {
                OnClose();
                return;
            }

            settingData = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == warehouseId && x.Level == warehouse.Level);
            nextSettingData = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == warehouseId && x.Level == warehouse.Level + 1);
            if (settingData == null)
            {
                OnClose();
                return;
            }

            LabelTitle.text = L.Facility(warehouseId);

            int expandCount = 0;
            User.Instance.WarehouseExpand.TryGetValue(warehouseId, out expandCount);

            // Fill against capacity
            int total = warehouse.GetTotalCount();
            int capacity = settingData.Capacity + expandCount;
            LabelCount.text = L.Format(string.Format("Warehouse.{0}", warehouseId), total, capacity);
            float value = capacity > 0 ? Mathf.Clamp01((float)total / capacity) : 0f;
            HOTween.To(Slider, 1.2f, "value", value, false, EaseType.EaseOutBounce, 0f);

            RefreshItems(warehouse);
            RefreshExtend(warehouse, capacity, expandCount);
        }

        private void RefreshItems(WarehouseModel warehouse)
        {
            storage.Clear();
            foreach (KeyValuePair<string, int> pair in warehouse.Storage)
            {
                if (pair.Value <= 0)
                {
                    continue;
                }
                storage.Add(new DataInfo { ObjectType = ObjectType.Item, DataId = pair.Key, Count = pair.Value });
            }
            storage.Sort((x, y) => y.Count.CompareTo(x.Count));

            List<Transform> children = Grid.GetChildList();
            for (int i = children.Count; i < storage.Count; i++)
            {
                GameObject obj = NGUITools.AddChild(Grid.gameObject, SlotPrefab);
                obj.SetActive(true);
                children.Add(obj.transform);
            }

            for (int i = 0; i < children.Count; i++)
            {
                GameObject obj = children[i].gameObject;
                obj.SetActive(i < storage.Count);
                if (i >= storage.Count)
                {
                    continue;
                }

                RoadSideItemSlot slot = obj.GetComponent<RoadSideItemSlot>();
                if (slot != null)
                {
                    slot.SetItemSlot(i, storage[i], 0.8f);
                }
            }
        }

        private void RefreshExtend(WarehouseModel warehouse, int capacity, int expandCount)
        {
            int levelLimit = SettingData.GetSettingValueAsInteger("WareHouseLimit", 12);
            bool isMaxLevel = warehouse.Level >= levelLimit || nextSettingData == null
                || settingData.UpgradeMaterialIds == null || settingData.UpgradeMaterialCount == null;

            LabelMaxLevel.SetActive(isMaxLevel);
            LabelCapacityBefore.text = capacity.ToString();
            LabelCapacityAfter.text = isMaxLevel ? "-" : (nextSettingData.Capacity + expandCount).ToString();

            extendable = !isMaxLevel;
            MaterialSlot[] slots = Materials.GetComponentsInChildren<MaterialSlot>(true);
            for (int i = 0; i < slots.Length; i++)
            {
                MaterialSlot slot = slots[i];
                bool used = settingData.UpgradeMaterialIds != null && i < settingData.UpgradeMaterialIds.Count
                    && settingData.UpgradeMaterialCount != null && i < settingData.UpgradeMaterialCount.Count;
                slot.gameObject.SetActive(used);
                if (!used)
                {
                    continue;
                }

                string materialId = settingData.UpgradeMaterialIds[i];
                int need = settingData.UpgradeMaterialCount[i];
                int own = User.Instance.GetItemCount(materialId);
                slot.Init(materialId, own, need, isMaxLevel);
                if (own < need)
                {
                    extendable = false;
                }
            }

            LabelBtnExtend.text = L.Get("Btn.Extend", true);
            LabelBtnExtend.effectColor = extendable ? ConstButtonColor.labelOutlineEnabledGreen : ConstButtonColor.labelOutlineDisabledGreen;
            BtnExtend.isEnabled = extendable;
        }

        private IEnumerator GridCoroutine()
        {
            yield return null;
            Grid.Reposition();

            yield return null;
            ScrollView.ResetPosition();
        }

        private void OnItemChanged(object sender, ItemEventArgs e)
        {
            if (!isSending && !string.IsNullOrEmpty(warehouseId))
            {
                Refresh();
            }
        }

        public void OnExtend()
        {
            if (!extendable || isSending)
            {
                return;
            }

            isSending = true;
            StartCoroutine(ExtendAsync());
        }

        private IEnumerator ExtendAsync()
        {
            UIManager.Instance.ShowIndicator();

            yield return new ActionHelper<ResponseBase>(new WarehouseExpandAction(User.Instance.Context, warehouseId) { GameObject = gameObject }).StartCoroutine(response =>
            {
                UIManager.Instance.HideIndicator();
                SoundManager.Instance.PlaySound("se042_button_positive.ogg", SoundType.E_EFFECT_TYPE);

                string objectId = User.Instance.GetFacilityObjectId(warehouseId);
                if (!string.IsNullOrEmpty(objectId))
                {
                    Farm.Farm.Instance.UpgradeFacility(objectId);
                }
                FarmUI.Instance.storageGauge.ShowAtStorageExpand(warehouseId);

                isSending = false;
                Refresh();
                return true;
            },
            response =>
            {
                UIManager.Instance.HideIndicator();
                isSending = false;
                return false;
            });

            isSending = false;
        }

        /// <summary>
        /// An item of the list: its tooltip offers to sell it.
        /// </summary>
        public void OnClickItem(GameObject go)
        {
            RoadSideItemSlot slot = go.GetComponent<RoadSideItemSlot>();
            if (slot == null || slot.Index < 0 || slot.Index >= storage.Count)
            {
                return;
            }

            FloatingUI.FloatingUI.Instance.tooltip.ShowShop(go, storage[slot.Index].DataId);
        }

        /// <summary>
        /// Buy button of a missing material: buys the missing count with cash.
        /// </summary>
        public void OnBuyResource(GameObject go)
        {
            UISprite sprite = go.GetComponent<UISprite>();
            if (null == sprite || settingData == null || settingData.UpgradeMaterialIds == null || settingData.UpgradeMaterialCount == null)
            {
                return;
            }

            string dataId = sprite.spriteName;
            int index = settingData.UpgradeMaterialIds.IndexOf(dataId);
            if (index < 0 || index >= settingData.UpgradeMaterialCount.Count)
            {
                return;
            }

            int lack = settingData.UpgradeMaterialCount[index] - User.Instance.GetItemCount(dataId);
            ItemData item;
            if (lack <= 0 || !ConstData.Instance.Item.TryGetValue(dataId, out item))
            {
                return;
            }

            if (!CashHelper.GetHelper().CheckCash(User.Instance, item.InstantCash * lack))
            {
                CashShopUI.OpenCashShop(null, "warehouse_upgrade_item");
                OnClose();
                return;
            }

            BuyResourceUI popup = UIManager.Instance.Open<BuyResourceUI>();
            if (popup != null)
            {
                popup.Show(dataId, lack, "WarehouseExpand");
            }
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}
