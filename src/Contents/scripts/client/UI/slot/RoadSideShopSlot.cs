/*
 * Renders one slot of the roadside shop screen from a UserShopModel and forwards taps to the
 * owning RoadSideShopUI. Init must run before anything else, because OnSelectSlot and the buyer
 * lookup both read the screen reference it stores. UpdateSlot first resets the shared elements to
 * the default box look and then picks one of three states: empty, sold, or listed for sale. The
 * sold state splits again into a visitor view, which shows the item as sold, and an owner view,
 * which shows the buyer and the money earned. Item unlock levels come from ConstData's item table
 * and are compared with the current user's level.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Data;
using Melvator.UI.Screen;
using Melvator.Util;
using Melvator.Struct;

namespace Melvator.UI.Slot
{
    public class RoadSideShopSlot : MonoBehaviour
    {
        public UISprite[] boxSprites;
        public UIButton btnBox;
        public UILabel amountLabel;
        public UILabel priceLabel;
        public UISprite iconSprite;
        public UISprite iconEntry;
        public UILabel LabelIconEntry;
        public UISprite priceSprite;
        public UISprite sold;
        public UnityEngine.GameObject iconAd;
        public UILabel labelAd;
        public UnityEngine.GameObject BuyerProfileObject;
        public UILabel BuyerName;
        public UILabel BuyerLevel;
        public UILabel AmountGameMoney;
        public GameObject ForBuyer;
        public GameObject ForNonBuyer;
        public UISprite UnlockSprite;
        public UILabel UnlockLabel;
        public GameObject LoadingSpin;

        /// <summary>
        /// Width cap for the advertising label. When the localized text makes the label wider than
        /// this, UpdateSlot switches it to shrink-content and clamps its width to this value.
        /// </summary>
        public int labelAdMaxSize = 142;


        private RoadSideShopUI ui;
        /// <summary>
        /// Index handed back to RoadSideShopUI.OnSelectSlot; set by Init.
        /// </summary>
        public int SlotIdx;

        public void Init(RoadSideShopUI ui, int idx)
        {
            this.ui = ui;
            this.SlotIdx = idx;

            // LoadingSpin is optional on the prefab, so it is hidden only when it is assigned.
            if (LoadingSpin != null)
            {
                this.LoadingSpin.SetActive(false);
            }
        }

        /// <summary>
        /// Every call starts by restoring the non-buyer panel, the plain box sprites and the hidden
        /// unlock and ad markers. This keeps anything from an earlier call, such as the buyer panel
        /// or the sold box sprites, from staying visible when the data changes.
        /// </summary>
        public void UpdateSlot(UserShopModel data)
        {
            ForNonBuyer.SetActive(true);
            ForBuyer.SetActive(false);
            foreach (var sprite in this.boxSprites)
            {
                sprite.spriteName = "roadshop_box1_00";
            }
            this.btnBox.normalSprite = "roadshop_box1_00";
            UnlockSprite.gameObject.SetActive(false);
            iconAd.SetActive(false);
            labelAd.gameObject.SetActive(false);

            this.LabelIconEntry.text = L.Get("Empty");

            // Null data is handled the same way as an empty listing. The entry icon with its
            // "Empty" text is shown to the owner only, never while visiting.
            if (data == null || data.IsEmpty)
            {
                this.priceSprite.gameObject.SetActive(false);
                this.sold.gameObject.SetActive(false);
                this.amountLabel.gameObject.SetActive(false);
                this.iconEntry.gameObject.SetActive(!User.Instance.IsVisiting);

                this.iconSprite.gameObject.SetActive(false);
                // The tint is reset to opaque white here because the sold branch dims the same
                // icon.
                this.iconSprite.color = new Color(1f, 1f, 1f, 1f);

            }
            else if (data.IsSold)
            {

                // Visitors and fake users see a sold slot as the item with a dimmed tint, the sold
                // mark, the quantity and the alternate box sprites, with no price.
                if(User.Instance.IsVisiting || User.Instance.IsFakeUser){
                    this.priceSprite.gameObject.SetActive(false);
                    this.sold.gameObject.SetActive(true);
                    this.amountLabel.gameObject.SetActive(true);
                    this.iconEntry.gameObject.SetActive(false);

                    this.iconSprite.gameObject.SetActive(true);

                    this.amountLabel.text = string.Format("{0}", data.Quantity);
                    UIHelper.SetItemIcon(this.iconSprite, data.ItemID, 1f, false);
                    iconSprite.color = new Color(0.6f, 0.63529414f, 0.9254902f, 0.6313726f);


                    foreach (var sprite in this.boxSprites)
                    {
                        sprite.spriteName = "roadshop_box2_00";
                    }
                    this.btnBox.normalSprite = "roadshop_box2_00";
                    ItemData itemData = ConstData.Instance.Item[data.ItemID];

                    // The unlock badge appears only when the viewer's level is strictly below the
                    // item's unlock level. For example, a level 9 viewer and an item with unlock
                    // level 10 shows the badge, while a level 10 viewer does not. This badge uses
                    // a different background and grey text from the for-sale branch.
                    if (User.Instance.Info.Level < itemData.UnlockLevel)
                    {
                        UnlockSprite.gameObject.SetActive(true);
                        UnlockSprite.spriteName = "roadshop_level_bg1";
                        UnlockLabel.text = L.Format("UnlockUseAtLevel", itemData.UnlockLevel);
                        UnlockLabel.color = new Color(0.34f, 0.34f, 0.34f);
                    }
                }
                else
                {
                    // The owner sees the buyer panel in place of the item: the buyer's name, level
                    // and profile, plus the sale price as money earned.
                    this.ForNonBuyer.SetActive(false);
                    this.ForBuyer.SetActive(true);

                    // Buyer details come from the screen's buyingUserInfo, keyed by BuyerUserId.
                    // When the id is missing, the name shows the localized "Unknown" and the level
                    // label shows a fixed "40".
                    if (ui.buyingUserInfo.ContainsKey(data.BuyerUserId))
                    {
                        UserPartInfo buyer = ui.buyingUserInfo[data.BuyerUserId];
                        this.BuyerName.text = buyer.Name;
                        this.BuyerLevel.text = buyer.Level.ToString();
                        Util.Profile.SetProfile(this, BuyerProfileObject, buyer.ProfileUrl, buyer.UserId, buyer.IsProvideUserInfo);
                    }
                    else
                    {
                        this.BuyerName.text = L.Get("Unknown");

                        this.BuyerLevel.text = "40";
                    }
                    this.AmountGameMoney.text = data.Price.ToString();
                    
                }
            }
            else
            {
                // Listed for sale: the item icon is shown at full colour with its price and
                // quantity.
                this.iconEntry.gameObject.SetActive(false);

                this.iconSprite.gameObject.SetActive(true);
                this.iconSprite.color = new Color(1f, 1f, 1f, 1f);
                this.priceSprite.gameObject.SetActive(true);
                this.priceLabel.text = string.Format("{0}", data.Price);

                this.sold.gameObject.SetActive(false);
                this.amountLabel.gameObject.SetActive(true);
                this.amountLabel.text = string.Format("{0}", data.Quantity);

                UIHelper.SetItemIcon(this.iconSprite, data.ItemID, 1f, false);

                // アイテム解放レベル
                if (User.Instance.IsVisiting)
                {
                    // For a visitor who has not reached the item's unlock level, the price is
                    // hidden and the level badge takes its place.
                    var itemData = ConstData.Instance.Item[data.ItemID];
                    if (User.Instance.Info.Level < itemData.UnlockLevel)
                    {
                        this.priceSprite.gameObject.SetActive(false);

                        UnlockSprite.gameObject.SetActive(true);
                        UnlockSprite.spriteName = "roadshop_level_bg";
                        UnlockLabel.text = L.Format("UnlockUseAtLevel", itemData.UnlockLevel);
                        UnlockLabel.color = new Color(0.5f, 0.16f, 0.12f);
                    }
                    iconAd.SetActive(false);
                    labelAd.gameObject.SetActive(false);
                }
                else
                {
                    //広告表示
                    var nowTime = Timer.GetTimestamp();
                    // The ad marker shows only while AdvertiseExpiredAt is strictly later than the
                    // current timestamp. For example, an expiry of 1000 is shown at time 999 and
                    // hidden at time 1000.
                    labelAd.text = L.Get("Label.Advertising");
                    iconAd.SetActive(data.AdvertiseExpiredAt > nowTime);
                    labelAd.gameObject.SetActive(data.AdvertiseExpiredAt > nowTime);
                    // The width is checked after the localized text has been assigned, so long
                    // translations are shrunk to fit labelAdMaxSize.
                    if (labelAd.width > labelAdMaxSize)
                    {
                        labelAd.overflowMethod = UILabel.Overflow.ShrinkContent;
                        labelAd.width = labelAdMaxSize;
                    }
                }

            }

            // The slot's scale is reset to 1 on every update, which undoes any scale left by the
            // group 2 tweens started in Tweens.
            this.transform.localScale = new Vector3(1, 1, 1);
        }

        /// <summary>
        /// Replays from the start only the TweenScale components on this object whose tweenGroup is
        /// 2. Scale tweens in other groups are left untouched.
        /// </summary>
        public void Tweens()
        {
            var tweens = this.GetComponents<TweenScale>();
            foreach (var tween in tweens)
            {
                if (tween.tweenGroup == 2)
                {
                    tween.ResetToBeginning();
                    tween.PlayForward();
                }
            }
        }

        //小屋へ商品を陳列に行く
        public void OnSelectSlot()
        {
            // Depends on Init having stored the screen reference and the slot index.
            this.ui.OnSelectSlot(this.SlotIdx);
        }
    }
}
