/*
 * One cell of the market grid. Init shows either a goods slot backed by User.Instance.Market[idx]
 * or an "add slot" cell that shows a cash amount. The shared background sprite marks a cell that
 * is purchased or is an add slot. Tweens restarts this cell's scale tweens in group 2.
 * OnSelectSlot passes the stored index back to MarketUI, which decides what a tap does.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class MarketSlot : MonoBehaviour
    {
        public UISprite Bg1;
        public UISprite Bg2;
        public UIButton BtnBox;

        public GameObject ContainerBasic;
        public UILabel LabelAmount;
        public UISprite Icon;
        public GameObject Sold;
        public UILabel LabelPrice;

        public GameObject ContainerAdd;
        public UILabel LabelCash;

        public GameObject LoadingSpin;

        private MarketUI ui;
        /// <summary>
        /// The index into User.Instance.Market, which is returned to MarketUI on selection.
        /// </summary>
        private int slotIdx;        

        public void Init(MarketUI ui, int idx, bool isAddSlot, int cashAmount)
        {
            this.ui = ui;
            this.slotIdx = idx;

            LoadingSpin.SetActive(false);
            ContainerBasic.SetActive(!isAddSlot);
            ContainerAdd.SetActive(isAddSlot);

            // Add slots have no market entry, and the isAddSlot check before data.IsPurchased
            // keeps a null data from being read.
            var data = isAddSlot ? null : User.Instance.Market[idx];

            // Both background sprites and the button's normal sprite get the same name, so the
            // button keeps this look when its state resets.
            string bgName = (isAddSlot || data.IsPurchased) ? "roadshop_box2_00" : "roadshop_box1_00";
            Bg1.spriteName = bgName;
            Bg2.spriteName = bgName;
            BtnBox.normalSprite = bgName;

            if (!isAddSlot)
            {
                LabelAmount.text = data.Data.Count.ToString();
                // Facilities use the decoration icon at 0.8 scale, and Item and Various use the
                // item icon. Other object types leave Icon unchanged.
                switch (data.Data.ObjectType)
                {
                    case ObjectType.Facility:
                        UIHelper.SetDecoIcon(Icon, data.Data.DataId, 0.8f);
                        break;
                    case ObjectType.Item:
                    case ObjectType.Various:
                        UIHelper.SetItemIcon(Icon, data.Data.DataId);
                        break;
                    default:
                        break;
                }
                // Purchased goods keep their icon but dimmed to 44%.
                Icon.alpha = data.IsPurchased ? 0.44f : 1.0f;

                // LabelPrice and Sold are optional on the prefab. The price is hidden and the sold
                // marker shown once the entry is purchased.
                if (LabelPrice != null)
                {
                    LabelPrice.gameObject.SetActive(!data.IsPurchased);
                    if (!data.IsPurchased)
                    {
                        LabelPrice.text = data.Price.ToString();
                    }
                }
                if (Sold != null)
                {
                    Sold.SetActive(data.IsPurchased);
                }
            }
            else
            {
                // cashAmount is read only for the add slot.
                LabelCash.text = cashAmount.ToString();
            }
        }

        public void Tweens()
        {
            // Only TweenScale components on this same GameObject are searched, and of those only
            // group 2 is played.
            TweenScale[] tweens = GetComponents<TweenScale>();
            foreach (TweenScale tween in tweens)
            {
                if (tween.tweenGroup == 2)
                {
                    // Resetting first makes each call replay the tween from its start rather than
                    // resume it.
                    tween.ResetToBeginning();
                    tween.PlayForward();
                }
            }
        }

        public void OnSelectSlot()
        {
            ui.OnSelectSlot(slotIdx);
        }
    }
}
