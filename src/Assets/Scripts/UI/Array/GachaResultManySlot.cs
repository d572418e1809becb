/*
 * Shows one entry of a multi-result gacha reveal. SetInfo turns the item's rarity into a star
 * count (Normal 1, Rare 2, Srare 3, any other value 0) and sets the deco icon. It then resets the
 * slot to its tween starting scale and alpha, with the background and point effects hidden.
 * ShowBgEffect is called later to show both effect objects and replay their tweens from the start.
 * HasEffect tells callers whether the slot earned the highlight.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Types;
using Melvator.UI.Large;

namespace Melvator.UI.Slot {
    public class GachaResultManySlot : MonoBehaviour {
        public TweenScale TwScale;
        public TweenAlpha TwAlpha;
        public GameObject BgEffect;
        public TweenScale BgEffectTwScale;
        public TweenAlpha BgEffectTwAlpha;
        public UISprite DecoIcon;
        public List<GameObject> Star;
        public GameObject Effect;
        public GameObject EffectPoint;
        public TweenScale EffectPointTwScale;
        public TweenAlpha EffectPointTwAlpha;

        /// <summary>
        /// True for Rare and Srare, the ranks that map to two or more stars.
        /// </summary>
        private bool hasEffect;
        public bool HasEffect { get { return hasEffect; } }

        public void SetInfo(GachaItemData gachaItemData, float scale) {
            int rarity = 0;
            switch (gachaItemData.Rarity) {
                case RarityType.Normal:
                    rarity = 1;
                    break;
                case RarityType.Rare:
                    rarity = 2;
                    break;
                case RarityType.Srare:
                    rarity = 3;
                    break;
            }
            UIHelper.SetDecoIcon(DecoIcon, gachaItemData.DataId, scale, false, false);
            for (int i = 0; i < Star.Count; i++) {
                // Stars with an index below the rarity count are shown; Rare (2) shows stars 0 and
                // 1 and hides every later one.
                Star[i].SetActive(i < rarity);
            }
            hasEffect = rarity >= 2;
            this.Effect.SetActive(hasEffect);
            // Starting from the tweens' "from" values lets the scale and alpha tweens animate in
            // without a jump; alpha is only set when a UIWidget sits on the same object.
            transform.localScale = TwScale.from;
            UIWidget widget = this.GetComponent<UIWidget>();
            if (widget != null) {
                widget.alpha = TwAlpha.from;
            }
            BgEffect.SetActive(false);
            EffectPoint.SetActive(false);
        }

        public void ShowBgEffect() {
            BgEffect.SetActive(true);
            // Each tween is reset before PlayForward so a repeated call restarts the animation
            // instead of leaving it at its finished state.
            BgEffectTwScale.ResetToBeginning();
            BgEffectTwAlpha.ResetToBeginning();
            BgEffectTwScale.PlayForward();
            BgEffectTwAlpha.PlayForward();

            EffectPoint.SetActive(true);
            EffectPointTwScale.ResetToBeginning();
            EffectPointTwAlpha.ResetToBeginning();
            EffectPointTwScale.PlayForward();
            EffectPointTwAlpha.PlayForward();
        }
    }
}
