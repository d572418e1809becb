/*
 * Drives the farm's bottom bar. It slides a panel up or down that holds either the shop list or
 * the deco list. It also keeps the unseen-item badges on the two buttons and shows installed
 * counts against configured limits, plus a green point figure. ShowShop and ShowDeco pick the
 * panel and call SlideUp, and SlideDown plays the tweens in reverse; IsActive and the
 * prevShopActive/prevDecoActive pair carry which panel is shown between calls. Badge counts,
 * installed counts and point totals come in through the SetNewCount/ChangeNewCount,
 * UpdateInstalled and UpdateDP methods, and each rewrites its labels at once.
 */
using Melvator.UI.FloatingUI;
using UnityEngine;
using Melvator.Types;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Util;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Melvator.Sound;
using Melvator.Tutorial;
using System.Collections.Generic;


namespace Melvator.UI.Screen
{
    public class FarmBottomUI : MonoBehaviour
    {
        public GameObject btnShop;
		public UILabel labelNewShop;
		public UILabel labelNewShop2;
		public UISprite newShop;
		public UISprite newShop2;
        public GameObject btnDeco;
        public UILabel labelNewDeco;
        public UILabel labelNewDeco2;
        public UISprite newDeco;
        public UISprite newDeco2;

        public GameObject NewEdit;

        public FarmShopUI shop;
        public FarmDecoUI deco;
        public FarmShopBalloon balloon;
        public FarmShopFacilitySpecialTooltip FacilitySpecialTooltip;

        public GameObject ContainerDecoCount;
        public GameObject DecoLimitSprite;
        public GameObject DecoFenceRoadSprite;
        public GameObject DecoFloorSprite;
        public UILabel LabelDecoCount;
        public UILabel LabelFenceRoadCount;
        public UILabel LabelFloorCount;

        public GameObject ContainerMelvatorCount;
        public UILabel LabelMelvatorCount;

        public GameObject DPContainer;
        public UILabel LabelDP;

        /// <summary>
        /// 設置済みのデコの個数.
        /// </summary>
        private int installedDeco;

        /// <summary>
        /// 設置済みの柵・道の個数.
        /// </summary>
        private int installedFenceRoad;

        /// <summary>
        /// 設置済みの犬小屋の個数.
        /// </summary>
        private int installedMelvator;

        /// <summary>
        /// 設置済みの床の個数.
        /// </summary>
        private int installedFloor;

        /// <summary>
        /// Limits are read once in Start from SettingData. They only serve as the denominators of
        /// the count labels, and nothing here compares the installed counts against them.
        /// </summary>
        private int decoLandLimit;
        private int fenceLandLimit;
        private int floorLandLimit;
        private int melvatorMaxCount;

        /// <summary>
        /// Unseen-item totals behind the shop and deco button badges; a value of zero or below
        /// hides the badge.
        /// </summary>
        private int newCountShop = 0;
        private int newCountDeco = 0;

        /// <summary>
        /// Records which panel was last shown. SlideUp reactivates the panels from these flags, so
        /// they must be set before it runs, as ShowShop, ShowDeco and ActivateTabs do.
        /// </summary>
        private bool prevShopActive = false;
        private bool prevDecoActive = false;

        /// <summary>
        /// Badge background widths, indexed by digit count minus one: one digit gives 30, two give
        /// 40, three give 50.
        /// </summary>
        private readonly List<int> newCountBgSize = new List<int>() { 30, 40, 50 };
        /// <summary>
        /// True while the bar is slid up; SlideUp and SlideDown use it to skip repeated calls.
        /// </summary>
        public bool IsActive{get; set;}
        

        /// <summary>
        /// Reopens the shop on the tab it last had, casting that tab index to ShopType.
        /// </summary>
        public void ShowShop()
        {
            ShowShop((ShopType)shop.CurrentTab);
        }

        public void ShowShop(ShopType shopType)
        {
            FloatingUI.FloatingUI.Instance.HideAll();

            // The flags are set before SlideUp so that, if the bar was hidden, SlideUp activates
            // the shop and keeps the deco panel off.
            prevShopActive = true;
            prevDecoActive = false;
            shop.gameObject.SetActive(true);
            deco.gameObject.SetActive(false);

            // Tab selection and item focus happen while the shop object is already active, before
            // the slide starts.
            shop.SelectShopType(shopType);
            shop.FocusItem();
            SlideUp();
        }

        public void ShowDeco()
        {
            ShowDeco(deco.CurrentTab);
        }

        public void ShowDeco(int tabIndex)
        {
            // The deco panel always opens with the farm in edit mode: if edit mode is off,
            // FarmUI's toggle is called first. The shop path does not do this.
            if(!Farm.Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                FarmUI.Instance.OnToggleEditMode();
            }

            FloatingUI.FloatingUI.Instance.HideAll();

            prevShopActive = false;
            prevDecoActive = true;
            shop.gameObject.SetActive(false);
            deco.gameObject.SetActive(true);

            deco.HideNewCountAll();
            deco.SelectTabIndex(tabIndex);
            SlideUp();
        }

        public void Hide()
        {
            SlideDown();
        }

        public void SlideUp()
        {
            //床確認対応
            if(prevShopActive)
            {
                // Item lists are rechecked on every call, even when the bar is already up and the
                // method returns just below. The call goes through FarmUI.Instance.bottom rather
                // than this object's own fields.
                FarmUI.Instance.bottom.shop.CheckItemList (false);
            }
            if(prevDecoActive)
            {
                FarmUI.Instance.bottom.deco.CheckItemList (false);
            }

            // A second call while the bar is open stops here, so the tweens and the edit-mode
            // notice run once per opening.
            if(IsActive)
                return;
            IsActive = true;
            
            // Turns on only the panel recorded in the prev flags, which undoes ActivateTabs having
            // turned both on.
            shop.gameObject.SetActive(prevShopActive);
            deco.gameObject.SetActive(prevDecoActive);
            FarmUI.Instance.questListTween.PlayForward();
            GetComponent<TweenTransform>().PlayForward();
            // The edit mode manager is told the shop is open only when edit mode is already on;
            // SlideDown sends the matching close under the same condition.
            if(Farm.Farm.Instance.EditModeMgr.IsOnEditMode()) {
                Farm.Farm.Instance.EditModeMgr.OnShopOpen(true);
            }
            // SlideDown passes true here, so the two calls bracket the period while the bar is up.
            FarmUI.Instance.SetBtnsOnBack(false);
        }

        public void SlideDown()
        {
            //does nothing while the tutorial disables this or when already hidden
            if(!Tutorial.Tutorial.Instance.IsEnable(this) || !IsActive)
                return;
            IsActive = false;
            // Reverses SlideUp: the quest list and bar tweens play back, the buttons are restored,
            // and the edit mode manager is told the shop closed.
            FarmUI.Instance.questListTween.PlayReverse();
            GetComponent<TweenTransform>().PlayReverse();
            FarmUI.Instance.SetBtnsOnBack(true);
            if(Farm.Farm.Instance.EditModeMgr.IsOnEditMode()) {
                Farm.Farm.Instance.EditModeMgr.OnShopOpen(false);
            }

            shop.FocusItemId = null;
        }

        /// <summary>
        /// FocusItemBtnForTutorial後に呼んでタブの再表示時に開かれていない方のタブも表示する。
        /// </summary>
        public void ActivateTabs() {
            // Acts only while the bar is hidden. The current active states are saved into the prev
            // flags before both panels are switched on, so the next SlideUp restores only the
            // panel that was showing.
            if (!IsActive) {
                prevShopActive = shop.gameObject.activeSelf;
                prevDecoActive = deco.gameObject.activeSelf;
                shop.gameObject.SetActive(true);
                deco.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 「売店ボタン」が押されたとき、呼ばれます。
        /// </summary>
        public void OnClickShop()
        {
            // The toggle is forced on rather than flipped, and the menu toggle is switched off,
            // whichever branch follows.
            var toggle = btnShop.GetComponent<UIToggle>();
            if (null != toggle)
            {
                toggle.value = true;
            }
            FarmUI.Instance.menu.value = false;

            // Opens when the shop panel is off or the bar is down; a press while the shop is
            // showing hides the bar. The sound plays in both cases.
            if (!shop.gameObject.activeSelf || !IsActive)
            {
                ShowShop();
            }
            else
            {
                Hide();
            }

            //Play SE
            SoundManager.Instance.PlaySound(
                    "tab_locker_shop.ogg"
                    , Melvator.Sound.SoundType.E_EFFECT_TYPE
                    , null
                    , 1.0f
                    , false
                    , false
                    , true
                );
        }

        /// <summary>
        /// 「デコボタン」が押されたとき、呼ばれます。
        /// </summary>
        public void OnClickDeco()
        {
            var toggle = btnDeco.GetComponent<UIToggle>();
            if (null != toggle)
            {
                toggle.value = true;
            }
            FarmUI.Instance.menu.value = false;

            // Uses the same open-or-hide rule as OnClickShop, applied to the deco panel.
            if (!deco.gameObject.activeSelf || !IsActive)
            {
                ShowDeco();
            }
            else
            {
                Hide();
            }

            //Play SE
            SoundManager.Instance.PlaySound(
                    "tab_locker_shop.ogg"
                    , Melvator.Sound.SoundType.E_EFFECT_TYPE
                    , null
                    , 1.0f
                    , false
                    , false
                    , true
                );
        }

        // Use this for initialization
        void Start()
        {
            // All badge labels start hidden; ShowNewCountShopLabel and ShowNewCountDecoLabel turn
            // them on once a positive count arrives.
            labelNewShop.gameObject.SetActive(false);
			labelNewShop2.gameObject.SetActive(false);
            labelNewDeco.gameObject.SetActive(false);
            labelNewDeco2.gameObject.SetActive(false);

            if (null != NewEdit)
            {
                NewEdit.SetActive(false);
            }

            UIHelper.ChangeFont(gameObject);

            //設置済みの個数および上限値をラベルに表示する
            decoLandLimit = SettingData.GetSettingValueAsInteger("DecoLandLimit", 100);
            fenceLandLimit = SettingData.GetSettingValueAsInteger("FenceLandLimit", 200);
            floorLandLimit = SettingData.GetSettingValueAsInteger("FloorLandLimit", 150);
            melvatorMaxCount = SettingData.GetSettingValueAsInteger("MelvatorMaxCount", 10);

            if ((null != LabelMelvatorCount))
            {
                // The melvator label starts at zero installed and is rewritten later only by
                // UpdateInstalledMelvator.
                LabelMelvatorCount.text = string.Format("0/{0}", melvatorMaxCount);
            }

            // The deco labels show each installed counter against its limit, normally 0 at this
            // point because the counters start at zero.
            UpdateInstalledDecoLabel();
            UpdateLabelDP();
        }

        /// <summary>
        /// 未確認アイテム数(売店パネル)を更新.
        /// </summary>
        /// <param name="value">変更後の未確認アイテム数.</param>
        public void SetNewCountShop(int value)
        {
            newCountShop = value;
            ShowNewCountShopLabel();
        }

        /// <summary>
        /// 未確認アイテム数(売店パネル)を変化差分値で更新.
        /// </summary>
        /// <param name="delta">変化差分値.</param>
        public void ChangeNewCountShop(int delta)
        {
            // The delta may be negative; for example, a count of 3 with delta -3 gives 0 and hides
            // the badge.
            newCountShop += delta;
            ShowNewCountShopLabel();
        }

        /// <summary>
        /// 未確認アイテム数(デコパネル)を更新.
        /// </summary>
        /// <param name="value">変更後の未確認アイテム数.</param>
        public void SetNewCountDeco(int value)
        {
            newCountDeco = value;
            ShowNewCountDecoLabel();
        }

        /// <summary>
        /// 未確認アイテム数(デコパネル)を変化差分値で更新.
        /// </summary>
        /// <param name="delta">変化差分値.</param>
        public void ChangeNewCountDeco(int delta)
        {
            newCountDeco += delta;
            ShowNewCountDecoLabel();
        }

        /// <summary>
        /// 売店ボタンの未確認アイテム数ラベルを表示用に更新.
        /// </summary>
        private void ShowNewCountShopLabel()
        {
            // Both copies of each badge are kept in step. Text and width are rewritten only for a
            // positive count, so a hidden badge keeps its old text.
            labelNewShop.gameObject.SetActive(newCountShop > 0);
            labelNewShop2.gameObject.SetActive(newCountShop > 0);
            if (newCountShop > 0)
            {
                labelNewShop.text = newCountShop.ToString();
                labelNewShop2.text = newCountShop.ToString();
                // Width follows the digit count: a count of 12 becomes "12", length 2, index 1, so
                // the width is 40.
                newShop.width = newCountBgSize[labelNewShop.text.Length - 1];
                newShop2.width = newCountBgSize[labelNewShop2.text.Length - 1];
            }
        }

        /// <summary>
        /// デコボタンの未確認アイテム数ラベルを表示用に更新.
        /// </summary>
        private void ShowNewCountDecoLabel()
        {
            labelNewDeco.gameObject.SetActive(newCountDeco > 0);
            labelNewDeco2.gameObject.SetActive(newCountDeco > 0);

            if (null != NewEdit)
            {
                // NewEdit is an extra marker shown together with the deco badge whenever the deco
                // count is positive.
                NewEdit.SetActive(newCountDeco > 0);
            }

            if (newCountDeco > 0)
            {
                labelNewDeco.text = newCountDeco.ToString();
                labelNewDeco2.text = newCountDeco.ToString();
                newDeco.width = newCountBgSize[labelNewDeco.text.Length - 1];
                newDeco2.width = newCountBgSize[labelNewDeco2.text.Length - 1];
            }
        }

        /// <summary>
        /// デコ関連の設置済み個数表示の表示/非表示を切り替え
        /// </summary>
        public void EnableDecoInstalledCount(bool value, bool isFloorTab)
        {
            if (null != ContainerDecoCount)
            {
                ContainerDecoCount.SetActive(value);
            }

            //表示上限設定のSprite・・・床タブ以外で表示
            if (null != DecoLimitSprite)
            {
                // On the floor tab, the floor icon replaces both the limit sprite and the
                // fence/road icon.
                DecoLimitSprite.SetActive(!isFloorTab);
            }

            //フェンス・ロードアイコン表示
            if (null != DecoFenceRoadSprite)
            {
                DecoFenceRoadSprite.SetActive(!isFloorTab);
            }

            //床アイコン表示
            if (null != DecoFloorSprite)
            {
                DecoFloorSprite.SetActive(isFloorTab);
            }
        }

        /// <summary>
        /// 設置済みデコの個数を更新
        /// </summary>
        /// <param name="deltaVal">Delta value.</param>
        /// <param name="decoType">Deco type.</param>
        public void UpdateInstalledDeco(int deltaVal, DecoType decoType)
        {
            // DecoType.None changes no counter and leaves the labels untouched.
            if (DecoType.None == decoType)
            {
                return;
            }

            //フェンスと道は通常デコと数え方が異なる
            if(DecoType.Fence == decoType || DecoType.Road == decoType)
            {
                // Fences and roads share one counter, shown against FenceLandLimit. Floors are
                // shown against FloorLandLimit, and every other type against DecoLandLimit.
                installedFenceRoad += deltaVal;
            }
            else if(DecoType.Floor == decoType)
            {
                installedFloor += deltaVal;
            }
            else
            {
                installedDeco += deltaVal;
            }

            UpdateInstalledDecoLabel();
        }

        /// <summary>
        /// 設置済みデコ個数表示を更新
        /// </summary>
        private void UpdateInstalledDecoLabel()
        {
            if (null != LabelDecoCount)
            {
                // The format is installed/limit; for example, 42 installed against a limit of 100
                // reads 42/100.
                LabelDecoCount.text = string.Format("{0}/{1}", installedDeco, decoLandLimit);
            }

            if (null != LabelFenceRoadCount)
            {
                LabelFenceRoadCount.text = string.Format("{0}/{1}", installedFenceRoad, fenceLandLimit);
            }

            if (null != LabelFloorCount)
            {
                LabelFloorCount.text = string.Format("{0}/{1}", installedFloor, floorLandLimit);
            }
        }

        /// <summary>
        /// 犬小屋関連の表示状態を変更
        /// </summary>
        public void EnableMelvatorInstalledCount(bool value)
        {
            if (null != ContainerMelvatorCount)
            {
                ContainerMelvatorCount.SetActive(value);
            }
        }

        /// <summary>
        /// 犬小屋の設置数を更新
        /// </summary>
        public void UpdateInstalledMelvator(int deltaVal)
        {
            // The label shows the count and the maximum side by side; for example, three +1 calls
            // from zero with a maximum of 10 read 3/10.
            installedMelvator += deltaVal;

            if(null != LabelMelvatorCount)
            {
                LabelMelvatorCount.text = string.Format("{0}/{1}", installedMelvator, melvatorMaxCount);
            }
        }

        /// <summary>
         /// グリーンポイントコンテナーの表示状態を切り替える
        /// </summary>
        /// <param name="active">lansortが表示されているかどうか</param>
        public void SetActiveDPContainer(bool active)
        {
            // The caller's flag is ANDed with a level gate read from settings, with 7 as the
            // second argument. Below that level the container stays hidden whatever the caller
            // asks.
            active = active && (User.Instance.Info.Level >= SettingData.GetSettingValueAsInteger("ShowGreenPointContainerLevel", 7));

            if (null != DPContainer)
            {
                DPContainer.SetActive(active);
            }
        }

        /// <summary>
        /// グリーンポイントラベルを更新
        /// </summary>
        private void UpdateLabelDP()
        {
            if (null == LabelDP)
            {
                return;
            }

            var s = StaticObjects.Instance;
            // The values are NGUI colour tags. The used amount takes the second colour when it
            // exceeds the total, while the slash and the total always use the normal colour.
            var normalCol = "59382BFF";
            var displayCol = s.UsingDP > s.TotalDP ? "E20000FF" : normalCol;

            // Example: UsingDP 12 and TotalDP 10 give [E20000FF]12[-][59382BFF]/10.
            LabelDP.text = string.Format("[{0}]{1}[-][{2}]/{3}", displayCol, s.UsingDP, normalCol, s.TotalDP);
        }

        /// <summary>
        /// グリーンポイントを変更し、ラベルの表示を更新
        /// </summary>
        /// <param name="multiplier">増減を行う倍率</param>
        /// <param name="deltaDP">増減量</param>
        public void UpdateDP(int multiplier, int deltaDP)
        {
            // The sign of deltaDP only picks the target: positive adds to TotalDP, negative adds
            // to UsingDP, and zero changes nothing. The multiplier alone sets the direction; for
            // example, multiplier -1 with deltaDP -5 lowers UsingDP by 5.
            int val = multiplier * Mathf.Abs(deltaDP);

            if (0 < deltaDP)
            {
                StaticObjects.Instance.TotalDP += val;
            }
            else if (0 > deltaDP)
            {
                StaticObjects.Instance.UsingDP += val;
            }

            UpdateLabelDP();
        }

        public void ShowDPInfo()
        {
            UIManager.Instance.Open<DPGreenPointInfoUI>();
        }
    }
}
