/*
 * Shows the result of a single gacha draw and lets the player draw again or leave. Init fills the
 * screen and starts effects and a fade, and hides the shared background during the fade; the
 * fade-finish handler registered in Start shows it again. A repeat draw goes through OnGacha, a
 * confirmation dialog, ProcessGacha and the buy request. On success a GachaAnimation component is
 * attached, and its callback ShowGachaResult destroys it and re-runs Init on this same instance.
 * The isDestroying flag makes leaving or drawing do nothing once the player has started to leave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Melvator.Action;
using Melvator.UI.Large;
using Melvator.Data;
using Melvator.Response;
using Melvator.GameAction.Gacha;
using Melvator.Sound;
using Melvator.UI.Screen;
using UnityEngine;
using Melvator.Animation;
using Melvator.Farm;
using Melvator.GameEvent;
using Melvator.Util;
using Melvator.Effect;
using Melvator.Types;

namespace Melvator.UI.Large
{
    public class GachaResultUI : UIBase
    {
        public UILabel LabelResult;
        public UISprite IconDeco;
        public GameObject MiniImage;
        public GameObject[] FireWork;
        public UILabel LabelThemeName;
        public UILabel LabelDecoNameCount;

        public GameObject BtnGachaByCash;
        public GameObject BtnGachaByTicket;
        public UILabel LabelBtnPriceCash;
        public UILabel LabelBtnPriceTicket;

        public TweenAlpha FadeIn;

        GachaAnimation gachaAnimation;
        /// <summary>
        /// Chosen in Init from the ticket balance and reused by OnGacha and the buy request, so a
        /// draw uses the method whose button was shown.
        /// </summary>
        GachaBuyType buyType;
        /// <summary>
        /// Set by Init and read again by ShowGachaResult and the buy request, so repeated draws
        /// stay on the same campaign.
        /// </summary>
        private string gachaId;
        GachaData gachaData;

        /// <summary>
        /// Set by the first leave action; after that, further leaves and draws return at once.
        /// </summary>
        private bool isDestroying = false;
        private PollenEffect pollenEffect;
        
        private void Start()
        {
            this.FadeIn.AddOnFinished(() => this.FinishedFadeIn());
        }

        private void FinishedFadeIn()
        {
            UIManager.Instance.background.gameObject.SetActive(true);
            FadeIn.gameObject.SetActive(false);
        }

        /// <summary>
        /// Callback given to GachaAnimation; it removes the finished animation component before
        /// re-initialising with the stored gacha id.
        /// </summary>
        private void ShowGachaResult(string facilityId, GachaBuyType type, int earnedCount)
        {
            Destroy(this.gachaAnimation);
            this.gachaAnimation = null;

            Init(facilityId, type, this.gachaId, earnedCount);
        }

        public void Init(string decoId, GachaBuyType gachaType, string gachaId, int earnedCount)
        {
            // Closes the effect from any previous result so repeated draws never stack pollen
            // effects.
            if (this.pollenEffect != null)
            {
                this.pollenEffect.Close();
                this.pollenEffect = null;
            }

            this.pollenEffect = Util.PollenEffect.Create(this.gameObject);

            // Restarts each firework; every entry must carry an EffectFirework component.
            for (int i = 0; i < FireWork.Length; ++i)
            {
                EffectFirework effect = FireWork[i].GetComponent<EffectFirework>();
                effect.Start();
            }

            this.FadeIn.ResetToBeginning();
            this.FadeIn.enabled = true;
            this.FadeIn.gameObject.SetActive(true);
            // The background stays hidden while the fade runs; FinishedFadeIn turns it back on.
            UIManager.Instance.background.gameObject.SetActive(false);

            // Ticket whenever the balance is above zero: one ticket selects Ticket and zero
            // selects Cash, and only the matching retry button is shown below.
            this.buyType = User.Instance.Info.GachaTicket > 0 ? GachaBuyType.Ticket : GachaBuyType.Cash;

            this.gachaId = gachaId;
            ConstData.Instance.Gacha.TryGetValue(gachaId, out this.gachaData);

            this.LabelResult.text = L.Format("GachaResult.Result", L.Facility(decoId), earnedCount);

            UIHelper.SetDecoIcon(IconDeco, decoId, 1.6666666f, followSpriteSize: false);            

            Profile.SetImageByMapping(this, MiniImage, this.gachaData.MiniImgFilename);
            LabelThemeName.text = L.Get(string.Format("GachaId.{0}", gachaId));
            LabelDecoNameCount.text = string.Format("{0} x {1}", L.Facility(decoId), L.Format("GiftBoxCount", earnedCount));

            SoundManager.Instance.PlayEffectSoundWithSettingBGMVolumeVeryLow("se034_gacha_discover.ogg");

            BtnGachaByCash.SetActive(buyType == GachaBuyType.Cash);
            BtnGachaByTicket.SetActive(buyType == GachaBuyType.Ticket);

            LabelBtnPriceCash.text = this.gachaData.Cash.ToString();
            LabelBtnPriceTicket.text = this.gachaData.TicketPrice.ToString();
        }
        
        public void OnGacha()
        {
            if (this.isDestroying == true)
                return;

            if (this.buyType == GachaBuyType.Cash)
            {
                // A positive sale price overrides the list price: SaleCash 250 with Cash 300
                // charges 250, and SaleCash 0 charges 300.
                int price = this.gachaData.SaleCash > 0 ? this.gachaData.SaleCash : this.gachaData.Cash;
                // Without enough currency the cash shop opens instead of the confirmation dialog.
                if (User.Instance.CheckCurrency("10200000", price) == false)
                {
                    CashShopUI.OpenCashShop(null, "gacha_retry");
                    return;
                }

                small.GachaCheckBuyUI ui = UIManager.Instance.Open<small.GachaCheckBuyUI>();
                
                if (ui != null)
                {
                    // Confirming the dialog runs ProcessGacha.
                    ui.Show(Types.GachaBuyType.Cash, price, new EventDelegate(this.ProcessGacha));
                }
            }
            else if (this.buyType == GachaBuyType.Ticket)
            {
                small.GachaCheckBuyUI ui = UIManager.Instance.Open<small.GachaCheckBuyUI>();
                
                if (ui != null)
                {
                    ui.Show(Types.GachaBuyType.Ticket, this.gachaData.TicketPrice, new EventDelegate(this.ProcessGacha));
                }
            }
        }

        public void ProcessGacha()
        {
            StartCoroutine(this.ProcessGachaCoroutine());
        }

        IEnumerator ProcessGachaCoroutine()
        {
            GachaData gachadata = null;
            // Stops without a request if the campaign is missing or has no open date, before the
            // indicator is shown.
            if (ConstData.Instance.Gacha.TryGetValue(this.gachaId, out gachadata) == false || string.IsNullOrEmpty(gachadata.OpenDate) == true)
                yield break;

            UIManager.Instance.ShowIndicator();

            var helper = new ActionHelper<ResponseGachaBuy>(new GachaBuyAction(User.Instance.Context, this.buyType, this.gachaId) { GameObject = this.gameObject });

            yield return helper.StartCoroutine(
                (response) =>
                {
                    UIManager.Instance.HideIndicator();

                    // Replaces any animation left from a previous draw so only one GachaAnimation
                    // is attached.
                    if (this.gachaAnimation != null)
                    {
                        Destroy(this.gachaAnimation);
                        this.gachaAnimation = null;
                    }

                    this.gachaAnimation = this.gameObject.AddComponent<GachaAnimation>();
                    // When the animation ends it calls ShowGachaResult with the returned facility,
                    // the buy type and the count.
                    this.gachaAnimation.Init(ShowGachaResult, helper.Response.FacilityId, this.buyType, helper.Response.Count);
                    this.gachaAnimation.StartAnimation();

                    GachaData gachaData = ConstData.Instance.Gacha[this.gachaId];
                    // Spend and earn events are reported only on success; the earn event adds one
                    // for a single draw.
                    User.Instance.EventSpendCurrency(this.gameObject, "10200000", gachaData.Cash);
                    GameEvent.GameEvent.OnDecoEarn(this.gameObject, new CommonEventArgs(helper.Response.FacilityId));
                    User.Instance.EventEarnCurrency(this.gameObject, "10600000", 1, true);

                    FacilityData masterData = null;
                    if (ConstData.Instance.Facility.TryGetValue(helper.Response.FacilityId, out masterData))
                    {
                        // An SRare result tries to show the app review dialog.
                        if (masterData.Rank == Deco_Rank.SRare)
                        {
                            Melvator.Farm.Farm.Instance.TryToShowAppReviewDialogForKakao();
                        }
                    }

                    return true;
                },
                (response) =>
                {
                    // On failure only the indicator is hidden; the current result stays on screen.
                    UIManager.Instance.HideIndicator();
                    return false;
                }, localUI: false);
        }

        public void OnFarm()
        {
            if(this.isDestroying == true)
                return;

            this.isDestroying = true;

            UIManager.Instance.background.gameObject.SetActive(false);

            var container = FarmUI.Instance.homeContainer.transform.Find("BtnDeco");
            // Shrinks the icon to zero over 0.4 seconds and closes the screen only when the tween
            // completes, while a UI effect runs from the icon to the home container's BtnDeco
            // child.
            var scaleTween = HOTween.To(this.IconDeco.transform, 0.4f, new TweenParms().Prop("localScale", new Vector3(0f, 0f, 0f)).Ease(EaseType.EaseInCirc).OnComplete(this.DestoryGachaResultUI));
            UIEffect.Create("DecoStore", this.IconDeco.gameObject, container.gameObject);

            UIManager.Instance.background.gameObject.SetActive(false);
            UIManager.Instance.backgroundClicker.gameObject.SetActive(false);
        }

        public void OnInstall()
        {
            if(this.isDestroying == true)
                return;

            this.isDestroying = true;
               
            // The screen closes first, then the bottom bar opens its deco view at 0.
            DestoryGachaResultUI();
            FarmUI.Instance.bottom.ShowDeco(0);
        }

        public override void OnBackBtn()
        {
            // Back acts as leaving to the farm, with the same shrink animation and the same
            // once-only guard.
            OnFarm();
        }

        public void DestoryGachaResultUI()
        {
            // Hides the gacha UI in both the user-state bar and the gacha manager before closing;
            // the pollen effect is closed but its reference is kept.
            FarmUI.Instance.userState.HideGachaUI();
            Farm.Farm.Instance.GachaManager.HideGachaUI();

            if (this.pollenEffect != null)
            {
                this.pollenEffect.Close();
            }

            UIManager.Instance.Close(this, string.Empty);
        }

        
    }
}
