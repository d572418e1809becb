/*
 * Shows the result of a multi-draw gacha as a set of slots that reveal one after another, then
 * offers another multi-draw for cash. Init fills the slots and hides the ticket slot, the buttons
 * and the shared background. The fade-finish handler from Start restores the background and starts
 * Tween, which reveals the slots, then the ticket count, then the buttons, and finally starts the
 * effects. A repeat draw runs OnGacha, a confirmation dialog, ProcessGacha and the buy request; on
 * success a GachaAnimation is attached, and its callback ShowGachaResultMany re-runs Init on this
 * instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melvator.Action;
using Melvator.UI.Large;
using Melvator.Data;
using Melvator.Response;
using Melvator.Sound;
using Melvator.Animation;
using Melvator.Farm;
using Melvator.GameEvent;
using Melvator.UI.Screen;
using Melvator.GameAction.Gacha;
using Melvator.UI.Slot;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.UI.Large
{
    public class GachaResultManyUI : UIBase
    {
        public GameObject[] FireWork;
        /// <summary>
        /// Pause after each slot's reveal; WaitSecondLast replaces it for the last two slots and
        /// also follows the ticket fade.
        /// </summary>
        public float WaitSecond;
        public float WaitSecondLast;
        /// <summary>
        /// The last element is the featured slot that takes the first drawn item at a larger scale;
        /// the others take the rest in order.
        /// </summary>
        public List<GachaResultManySlot> Slot;

        public GameObject SlotTicket;
        public TweenAlpha SlotTicketTweenAlpha;
        public UILabel LabelSlotTicketCount;

        public UIWidget ContainerBtn;
        public GameObject BtnGachaByCash;
        public UILabel LabelBtnPriceCash;

        public TweenAlpha FadeIn;

        GachaAnimation gachaAnimation;
        GachaBuyType buyType;
        private string gachaId;
        GachaData gachaData;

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

            // The reveal starts only after the fade, so the slots never animate behind it.
            StartCoroutine(Tween());
        }

        private IEnumerator Tween()
        {

            for (int i = 0; i < Slot.Count; ++i)
            {
                // Each slot is rewound before playing so every result replays from the start;
                // slots with an effect point animate it as well.
                Slot[i].TwScale.ResetToBeginning();
                Slot[i].TwAlpha.ResetToBeginning();
                Slot[i].TwScale.PlayForward();
                Slot[i].TwAlpha.PlayForward();

                if (Slot[i].HasEffect)
                {
                    Slot[i].EffectPointTwScale.ResetToBeginning();
                    Slot[i].EffectPointTwAlpha.ResetToBeginning();
                    Slot[i].EffectPointTwScale.PlayForward();
                    Slot[i].EffectPointTwAlpha.PlayForward();
                }

                // With 11 slots, slots 0 to 8 are followed by WaitSecond and slots 9 and 10 by
                // WaitSecondLast.
                float waitSecond = i >= Slot.Count - 2 ? WaitSecondLast : WaitSecond;
                yield return new WaitForSeconds(waitSecond);
            }

            SlotTicketTweenAlpha.ResetToBeginning();
            SlotTicketTweenAlpha.PlayForward();

            yield return new WaitForSeconds(WaitSecondLast);

            // The button container fades in only if it carries a TweenAlpha; the effects start
            // either way.
            TweenAlpha twAlphaBtn = ContainerBtn.GetComponent<TweenAlpha>();
            if (twAlphaBtn != null)
            {
                twAlphaBtn.ResetToBeginning();
                twAlphaBtn.PlayForward();
            }

            ShowEffect();
        }

        /// <summary>
        /// Animation callback; it removes the finished animation component, then re-initialises
        /// with the stored gacha id.
        /// </summary>
        private void ShowGachaResultMany(List<string> facilityIds, GachaBuyType type, List<int> earnedCounts)
        {
            Destroy(this.gachaAnimation);
            this.gachaAnimation = null;

            Init(facilityIds, type, this.gachaId, earnedCounts);
        }

        public void Init(List<string> decoId, GachaBuyType gachaType, string gachaId, List<int> earnedCounts)
        {
            // Returns without touching the screen if the campaign or its items are missing, so no
            // fade or sound starts.
            if(ConstData.Instance.Gacha.TryGetValue(gachaId, out gachaData) == false)
            {
                return;
            }

            // The campaign's items, used to look up each drawn id; Find gives null for an id not
            // among them.
            List<GachaItemData> gachaItemDatas = ConstData.Instance.GachaItem.FindAll(x => x.GachaId == gachaId);
            if(gachaItemDatas == null || gachaItemDatas.Count <= 0)
            {
                return;
            }

            // Always CashMany here, so the cash button is always shown.
            this.buyType = GachaBuyType.CashMany;

            this.gachaId = gachaId;

            BtnGachaByCash.SetActive(buyType == GachaBuyType.CashMany);

            LabelBtnPriceCash.text = gachaData.CashMany.ToString();
            // The first drawn id goes to the last slot at scale 1.3425926, and ids 1 to n-1 go to
            // slots 0 to n-2 at 0.9259259; with 11 ids, id 0 fills slot 10 and ids 1 to 10 fill
            // slots 0 to 9. decoId must be non-empty and no longer than Slot.
            Slot[Slot.Count - 1].SetInfo(gachaItemDatas.Find(x => x.DataId == decoId[0]), 1.3425926f);
            for (int i = 1; i < decoId.Count; ++i)
            {
                Slot[i - 1].SetInfo(gachaItemDatas.Find(x => x.DataId == decoId[i]), 0.9259259f);
            }

            // The ticket label shows the number of drawn ids, such as "x 11".
            LabelSlotTicketCount.text = string.Format("x {0}", decoId.Count);
            UIWidget twAlphaTicket = SlotTicket.GetComponent<UIWidget>();
            // The ticket slot starts at the tween's starting alpha so it stays hidden until Tween
            // fades it in.
            if(twAlphaTicket != null)
                twAlphaTicket.alpha = SlotTicketTweenAlpha.from;

            // The buttons stay invisible until the end of Tween.
            ContainerBtn.alpha = 0;

            this.FadeIn.ResetToBeginning();
            this.FadeIn.enabled = true;
            this.FadeIn.gameObject.SetActive(true);
            UIManager.Instance.background.gameObject.SetActive(false);

            SoundManager.Instance.PlayEffectSoundWithSettingBGMVolumeVeryLow("se034_gacha_discover.ogg");

        }

        /// <summary>
        /// Called at the end of Tween; it replaces any earlier pollen effect and restarts every
        /// firework.
        /// </summary>
        public void ShowEffect()
        {
            if (this.pollenEffect != null)
            {
                this.pollenEffect.Close();
                this.pollenEffect = null;
            }

            this.pollenEffect = Util.PollenEffect.Create(this.gameObject);

            for (int i = 0; i < FireWork.Length; ++i)
            {
                EffectFirework effect = FireWork[i].GetComponent<EffectFirework>();
                effect.Start();
            }
        }
        
        public void OnGacha()
        {
            if (this.isDestroying == true)
                return;

            // Only CashMany is handled; when funds are short, the cash shop opens instead.
            if (this.buyType == GachaBuyType.CashMany)
            {
                if (User.Instance.CheckCurrency("10200000", this.gachaData.CashMany) == false)
                {
                    CashShopUI.OpenCashShop(null, "gacha_retry");
                    return;
                }

                small.GachaCheckBuyManyUI ui = UIManager.Instance.Open<small.GachaCheckBuyManyUI>();
                
                if (ui != null)
                {
                    // Confirming the dialog runs ProcessGacha.
                    ui.Show(this.gachaData.CashMany, new EventDelegate(this.ProcessGacha));
                }
            }
        }

        public void ProcessGacha()
        {
            StartCoroutine(this.ProcessGachaCoroutine());
        }

        IEnumerator ProcessGachaCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            var helper = new ActionHelper<ResponseGachaBuyMany>(new GachaBuyManyAction(User.Instance.Context, this.buyType, this.gachaId) { GameObject = this.gameObject });

            yield return helper.StartCoroutine(
                (response) =>
                {
                    UIManager.Instance.HideIndicator();

                    if (this.gachaAnimation != null)
                    {
                        Destroy(this.gachaAnimation);
                        this.gachaAnimation = null;
                    }

                    this.gachaAnimation = this.gameObject.AddComponent<GachaAnimation>();
                    // The animation callback receives the full id list and the counts.
                    this.gachaAnimation.Init(ShowGachaResultMany, response.FacilityIds, this.buyType, response.Counts);
                    this.gachaAnimation.StartAnimation();

                    GachaData gachaData = ConstData.Instance.Gacha[this.gachaId];
                    User.Instance.EventSpendCurrency(this.gameObject, "10200000", gachaData.CashMany);
                    bool showAppReview = false;
                    // Every drawn id raises a deco-earn event, but rank lookups stop after the
                    // first SRare, so each multi-draw makes at most one review attempt.
                    for (int i = 0; i < response.FacilityIds.Count; ++i)
                    {
                        GameEvent.GameEvent.OnDecoEarn(this.gameObject, new CommonEventArgs(response.FacilityIds[i]));
                        FacilityData masterData = null;
                        if (showAppReview == false)
                        {
                            if (ConstData.Instance.Facility.TryGetValue(response.FacilityIds[i], out masterData))
                            {
                                if (masterData.Rank == Deco_Rank.SRare)
                                {
                                    showAppReview = true;
                                }
                            }

                        }
                    }
                    
                    if (showAppReview == true)
                        Melvator.Farm.Farm.Instance.TryToShowAppReviewDialogForKakao();

                    // The earn event amount equals the number of drawn ids.
                    User.Instance.EventEarnCurrency(this.gameObject, "10600000", response.FacilityIds.Count, true);

                    return true;
                },
                (response) =>
                {
                    // On failure only the indicator is hidden.
                    UIManager.Instance.HideIndicator();
                    return false;
                }, localUI: false);
        }

        public void OnFarm()
        {
            if(this.isDestroying == true)
                return;

            this.isDestroying = true;

            // Leaving closes the screen at once, with no shrink tween.
            UIManager.Instance.background.gameObject.SetActive(false);
            UIManager.Instance.backgroundClicker.gameObject.SetActive(false);

            DestoryGachaResultUI();
        }

        public void DestoryGachaResultUI()
        {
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
