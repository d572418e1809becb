using System.Collections;
using UnityEngine;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.UserShop;
using Melvator.Model;
using Melvator.Response;
using Melvator.Sound;
using Melvator.Util;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// An item on sale in the player's roadside shop (not sold yet): shows the item, quantity, price and the time left
    /// on its advertisement, and lets the player take it off sale (UserShopEmptyAction), which empties the slot.
    /// </summary>
    public class RoadsideShopEditUI : UIBase
    {
        public UISprite IconItem;
        public UILabel LabelItemName;
        public UILabel LabelAmountCount;
        public UILabel LabelPriceCount;
        public UILabel LabelAdRemainTime;
        public UIButton BtnRemove;

        private const string CoroutineUpdateAdvertiseRemainTime = "UpdateAdvertiseRemainTime";

        private RoadSideShopUI ui;
        private UserShopModel shopModel;
        private int slotIdx;
        private bool isSending = false;
        private bool isClosed = false;

        public void Init(RoadSideShopUI ui, UserShopModel shopModel, int slotIdx)
        {
            this.ui = ui;
            this.shopModel = shopModel;
            this.slotIdx = slotIdx;

            string itemId = shopModel.ItemID;
            UIHelper.SetItemIcon(IconItem, itemId, 0.8f);
            LabelItemName.text = L.Item(itemId);
            LabelAmountCount.text = string.Format("x{0}", (int)shopModel.Quantity);
            LabelPriceCount.text = string.Format("x{0}", (int)shopModel.Price);
            BtnRemove.isEnabled = !User.Instance.IsVisiting;

            StartCoroutine(CoroutineUpdateAdvertiseRemainTime);
        }

        private IEnumerator UpdateAdvertiseRemainTime()
        {
            while (!isClosed)
            {
                long remainTime = shopModel.AdvertiseExpiredAt - Timer.GetTimestamp();
                bool isAdvertised = (long)shopModel.AdvertiseId != 0L && remainTime > 0;

                LabelAdRemainTime.gameObject.SetActive(isAdvertised);
                if (!isAdvertised)
                {
                    yield break;
                }

                LabelAdRemainTime.text = Timer.ToString(remainTime);
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Takes the item off sale; it goes back to the warehouse.
        /// </summary>
        public void OnRemove()
        {
            if (isSending || isClosed || shopModel == null || shopModel.IsEmpty || shopModel.IsSold)
            {
                return;
            }

            string fullWarehouseId;
            if (!User.Instance.CheckEarnItem(shopModel.ItemID, (int)shopModel.Quantity, out fullWarehouseId, false))
            {
                Close();
                CommonHelper.ShowStorageExpansion(fullWarehouseId);
                return;
            }

            isSending = true;
            StartCoroutine(RemoveAsync());
        }

        private IEnumerator RemoveAsync()
        {
            UIManager.Instance.ShowIndicator();
            ui.SetSlotLoading(slotIdx, true);

            string itemId = shopModel.ItemID;
            int quantity = shopModel.Quantity;

            var loader = new ActionHelper<ResponseUserShopList>(new UserShopEmptyAction(User.Instance.Context, slotIdx) { GameObject = gameObject }, false, false);
            yield return loader.StartCoroutine(response =>
            {
                UIManager.Instance.HideIndicator();
                ui.SetSlotLoading(slotIdx, false);

                UserShopModel emptied = response.UpdateShopSlot;
                if (emptied == null)
                {
                    emptied = new UserShopModel();
                    emptied.MakeEmpty();
                    emptied.SlotIndex = slotIdx;
                }
                ui.UpdateSlot(slotIdx, emptied);

                User.Instance.EventEarnItem(gameObject, itemId, quantity);
                SoundManager.Instance.PlaySound("roadsideshop_goods.ogg", SoundType.E_EFFECT_TYPE);

                Close();
                return true;
            },
            response =>
            {
                UIManager.Instance.HideIndicator();
                ui.SetSlotLoading(slotIdx, false);
                isSending = false;
                return false;
            });
        }

        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            if (isClosed)
            {
                return;
            }
            isClosed = true;

            StopCoroutine(CoroutineUpdateAdvertiseRemainTime);
            ui.SetSlotTouched(slotIdx, false);
            UIManager.Instance.Close(this);
        }
    }
}
