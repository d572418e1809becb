/*
 * Draws one gacha banner in a list and forwards taps to the owning GachaUI by index. Init picks
 * one of three looks. A disappeared slot gets the "GachaNone" placeholder resized, dimmed
 * backgrounds, a hidden preview and no price. A closed slot gets the real image, a dimmed banner
 * and the close label. An open slot gets the real image and its cash price. On the GLOBAL SDK both
 * theme-name labels also get the localized name and outline colours from the data. Init must run
 * before any tap, since the handlers use the stored UI and index.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.Util;
using Melvator.UI.Large;
using Melvator.Struct;

namespace Melvator.UI.Slot {
    public class GachaSlot : MonoBehaviour {
        public UISprite BgBanner;
        public UISprite BgPreview;
        public GameObject LabelNoTheme;
        public GameObject BannerImage;
        public UILabel LabelThemeName1;
        public UILabel LabelThemeName2;
        public UILabel LabelPriceCash;
        public UILabel LabelClose;
        public GameObject DeadLine;

        private int index;
        public int Index { get { return index; } }

        private GachaUI gachaUI;
        private bool isDisappeared;

        public void Init(GachaUI gachaUI, GachaData data, int index, bool isClosed, bool isDisappeared, bool showDeadLine) {
            this.gachaUI = gachaUI;
            this.index = index;
            this.isDisappeared = isDisappeared;
            // The price label shows only when the slot is neither disappeared nor closed.
            LabelNoTheme.SetActive(isDisappeared);
            LabelPriceCash.gameObject.SetActive(!isDisappeared && !isClosed);
            // LabelClose and DeadLine may be left unassigned, so both are null-checked.
            if (LabelClose != null) {
                LabelClose.gameObject.SetActive(isClosed);
            }
            if (DeadLine != null) {
                DeadLine.SetActive(showDeadLine);
            }

            if (isDisappeared) {
                UISprite sprite = BannerImage.GetComponent<UISprite>();
                if (sprite != null) {
                    // The placeholder image gets fixed position and size values, independent of
                    // the data.
                    sprite.transform.localPosition = new Vector3(0f, 23f, 0f);
                    sprite.width = 186;
                    sprite.height = 230;
                }
                Profile.SetImageByMapping(this, BannerImage, "GachaNone", null);
                BgBanner.alpha = 0.4f;
                BgPreview.alpha = 0.4f;
                // Backgrounds drop to 0.4 alpha and the preview background is turned off for a
                // disappeared slot.
                BgPreview.gameObject.SetActive(false);
            } else {
                Profile.SetImageByMapping(this, BannerImage, data.MainImgFilename, null);
                if (isClosed) {
                    BgBanner.alpha = 0.4f;
                } else {
                    LabelPriceCash.text = data.Cash.ToString();
                }

                // The theme labels are only touched on GLOBAL and only when both are assigned;
                // otherwise they keep their prefab state.
                if (Struct.SDKTypeUtil.GetSdkType() == Struct.SDKType.GLOBAL && LabelThemeName1 != null && LabelThemeName2 != null) {
                    LabelThemeName1.gameObject.SetActive(true);
                    LabelThemeName2.gameObject.SetActive(true);
                    LabelThemeName1.text = L.Get(string.Format("GachaId.Colored.{0}", data.Id), true);
                    LabelThemeName2.text = L.Get(string.Format("GachaId.Colored.{0}", data.Id), true);
                    Color color;
                    // The data colours are stored without a leading "#", so one is added; if
                    // parsing fails, that label keeps its current effect colour.
                    if (ColorUtility.TryParseHtmlString("#" + data.EffectColor1, out color)) {
                        LabelThemeName1.effectColor = color;
                    }
                    if (ColorUtility.TryParseHtmlString("#" + data.EffectColor2, out color)) {
                        LabelThemeName2.effectColor = color;
                    }
                }
            }
        }

        public void OnShowDetail() {
            // A disappeared slot ignores taps, so GachaUI never gets its index.
            if (isDisappeared) {
                return;
            }
            gachaUI.OnShowDetail(index);
        }

        public void OnShowPreview() {
            if (isDisappeared) {
                return;
            }
            gachaUI.OnShowPreview(index);
        }
    }
}
