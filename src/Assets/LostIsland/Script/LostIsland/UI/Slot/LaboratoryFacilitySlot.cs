/*
 * Draws one laboratory facility row in a scroll list: level, name, icon, the jewel cost of the
 * next upgrade, and the current upgrade effects. It also animates the change after an upgrade.
 * Init is the entry point and stores the slot index, the facility model and the pre-upgrade info.
 * The static FacilityUpgrade event handler reuses these to redraw the slot with the event's
 * before-info. When the event's facility matches and its total level rose, Init only starts the
 * level label tweens. OnLevelUpStarEffectEnded must then run to rebuild the effect grid through
 * one of three coroutines. Price and effect items are cloned from prefabs into grids, and grid
 * layout is deferred a frame by coroutines.
 */
#region using

using System.Linq;
using System.Collections;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.GameEvent;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Middle;

#endregion

namespace Melvator.UI.Slot
{
    /// <summary>
    /// The index field starts at -1 and stays there until Init runs, which keeps the upgrade event
    /// handler from redrawing a slot that was never set up.
    /// </summary>
    public class LaboratoryFacilitySlot : ScrollListItem
    {
        #region Attribute

        // 연구소 레벨
        public UILabel LabelLevel;

        // 레벨업 이펙트 Sprite
        public UISprite SpriteLevelUpEffect;

        // 레벨업 이펙트 배경 Sprite
        public UISprite SpriteLevelUpBackground;

        // 효과 값 Grid
        public UIGrid EffectGrid;

        // 효과 값 Prefab
        public GameObject EffectPrefab;

        // 연구소 아이콘
        public UISprite SpriteIcon;

        // 시설 이름
        public UILabel LabelName;

        // 효과 표시 텍스트
        public UILabel LabelDescription;

        public UIButton BtnUpgrade;

        public UILabel LabelUpgrade;

        // 보석 Grid
        public UIGrid PriceGrid;

        // 보석 Prefab
        public GameObject PricePrefab;

        /// <summary>
        /// Optional sub-grids that live as children of PriceGrid. When both are assigned,
        /// RepositionPriceGrid splits four or more jewel items between them as two rows.
        /// </summary>
        public UIGrid PriceGridTop;
        public UIGrid PriceGridBottom;

        public UISprite Bg;

        public UIWidget Widget;

        /// <summary>
        /// Optional container, shown only when no cost row exists for the current total level.
        /// </summary>
        public GameObject MaxLevelContainer;

        // 레벨업 효과를 받은 연구소
        private FacilityModel facility;

        // 레벨업 전 레벨 정보
        private FacilityUpgradeInfo beforeUpgrade;

        // Scroll slot index
        private int index = -1;

        #endregion

        /// <summary>
        /// Subscribing in Start and unsubscribing in OnDestroy keeps a destroyed slot out of the
        /// static event's handler list.
        /// </summary>
        private void Start()
        {
            GameEvent.GameEvent.FacilityUpgrade += OnFacilityUpgraded;
        }

        private void OnDestroy()
        {
            GameEvent.GameEvent.FacilityUpgrade -= OnFacilityUpgraded;
        }

        /// <summary>
        /// Redraws with the event's pre-upgrade info and upgraded facility id, so only the slot
        /// whose DataId matches plays the level-up animation. The stored facility model is reused
        /// rather than looked up again.
        /// </summary>
        private void OnFacilityUpgraded(object sender, FacilityUpgradeEventArgs args)
        {
            // Slots that never received Init still have index -1 and are skipped.
            if (index != -1)
            {
                Init(index, facility, args.UpgradeBefore, args.DataId);
            }
        }

        /// <summary>
        /// <para>연구소 슬롯을 초기화 한다.</para>
        /// <para id="facility">연구소 모델</para>
        /// <para id="beforeUpgrade">레벨업 전 레벨</para>
        /// </summary>
        public void Init(int index, FacilityModel facility, FacilityUpgradeInfo beforeUpgrade, string selectedFacilityDataId)
        {
            // Kept for OnFacilityUpgraded and OnLevelUpStarEffectEnded, which read these fields
            // later.
            this.index = index;
            this.facility = facility;
            this.beforeUpgrade = beforeUpgrade;

            // Ensures every UpgradeInfo read below has an object to dereference.
            if (facility.UpgradeInfo == null)
            {
                facility.UpgradeInfo = new FacilityUpgradeInfo();
            }

            var state = facility.GetBuildState();
            // Built-ness is decided by Level, while the displayed level and the cost lookup use
            // UpgradeInfo.TotalLevel.
            var isBuild = facility.Level > 0;

            // 연구소 레벨 표시
            LabelLevel.text = facility.UpgradeInfo.TotalLevel.ToString();

            // 연구소 이름 표시
            LabelName.text = L.Facility(facility.DataId);

            // Effect off
            SpriteLevelUpEffect.gameObject.SetActive(false);
            // Both effect sprites start hidden and are re-enabled only on the animated level-up
            // path below.
            SpriteLevelUpBackground.gameObject.SetActive(false);

            // 연구소 아이콘 표시
            UIHelper.SetFacilityIcon(SpriteIcon, facility.DataId, 0.9f);

            // 건설 되 있을때
            if (isBuild)
            {
                BtnUpgrade.gameObject.SetActive(true);
                if(MaxLevelContainer != null)
                    MaxLevelContainer.SetActive(false);

                // 레벨업 비용 표시

                if(PriceGridTop != null && PriceGridBottom != null)
                {
                    // PriceGridTop and PriceGridBottom are themselves children of PriceGrid, so
                    // they are skipped while loose price items are destroyed. They are then
                    // emptied of items moved into them on the previous draw.
                    var children = PriceGrid.GetChildList();

                    foreach(var invoke in children)
                    {
                        if (!PriceGridTop.transform.Equals(invoke) && !PriceGridBottom.transform.Equals(invoke))
                            Destroy(invoke.gameObject);
                    }

                    NGUITools.DestroyChildren(PriceGridTop.transform);
                    NGUITools.DestroyChildren(PriceGridBottom.transform);
                }
                else
                {
                    NGUITools.DestroyChildren(PriceGrid.transform);
                }

                // Linear scan for the cost row whose Level equals the current TotalLevel for this
                // facility. With no match, the else branch hides the button and shows
                // MaxLevelContainer.
                FacilityUpgradeCostData cost = ConstData.Instance.FacilityUpgradeCost
                    .Where(x => x.Value.DataId == facility.DataId && x.Value.Level == facility.UpgradeInfo.TotalLevel)
                    .Select(x => x.Value)
                    .FirstOrDefault();

                if (cost != null)
                {
                    // Five jewel kinds in fixed order. AddPrice skips amounts below 1, so only the
                    // jewels this row actually requires get an item.
                    AddPrice("20602000", cost.Jewel1);
                    AddPrice("20602010", cost.Jewel2);
                    AddPrice("20602020", cost.Jewel3);
                    AddPrice("20602030", cost.Jewel4);
                    AddPrice("20602040", cost.Jewel5);

                    // Deferred one frame so the items just added are in place before the grid is
                    // split and laid out.
                    StartCoroutine(RepositionPriceGrid());

                    BtnUpgrade.isEnabled = true;

                    LabelUpgrade.text = L.Get("Laboratory.Upgrade", true);
                }
                else
                {
                    BtnUpgrade.gameObject.SetActive(false);

                    if (MaxLevelContainer != null)
                        MaxLevelContainer.SetActive(true);
                }

                // 연구소 효과 표시
                LabelLevel.gameObject.SetActive(true);

                if(Widget != null)
                    Widget.alpha = 1;

                // At TotalLevel 1 or below, the upgrade hint text is shown in place of any
                // effects.
                if (facility.UpgradeInfo.TotalLevel > 1)
                {
                    // 레벨업 애니메이션 재생된 후 연구소 효과 표시해야 한다.
                    if (beforeUpgrade != null && beforeUpgrade.TotalLevel < facility.UpgradeInfo.TotalLevel && selectedFacilityDataId == facility.DataId)
                    {
                        // Effect on
                        SpriteLevelUpEffect.gameObject.SetActive(true);
                        SpriteLevelUpBackground.gameObject.SetActive(true);

                        // Plays only when beforeUpgrade exists, its total level is lower, and the
                        // event's facility id is this slot's. Only the level label tweens start
                        // here, and they start only if both tween components exist. The effect
                        // grid is left as it was until OnLevelUpStarEffectEnded rebuilds it.
                        var scale = LabelLevel.GetComponent<TweenScale>();
                        var alpha = LabelLevel.GetComponent<TweenAlpha>();

                        if (scale != null && alpha != null)
                        {
                            scale.ResetToBeginning();
                            alpha.ResetToBeginning();

                            scale.PlayForward();
                            alpha.PlayForward();
                        }
                    }
                    else
                    {
                        // Non-animated path: build every item from current values and show the
                        // grid at once.
                        AddEffect();
                        OnEffectEnded();
                    }
                }
                else
                {
                    // The hint text names this facility, and the effect grid is hidden.
                    LabelDescription.gameObject.SetActive(true);
                    LabelDescription.text = string.Format(L.Get("Laboratory.Upgrade.Description", true), L.Facility(facility.DataId));
                    EffectGrid.gameObject.SetActive(false);
                }
                if (Bg != null)
                {
                    Bg.color = Color.white;
                }
            }
            // 아직 건설되지 않았을 때
            else
            {
                // Not built: hint text only, no level, effects or button, and the row is dimmed to
                // alpha 0.3 with a tinted background.
                LabelDescription.gameObject.SetActive(true);
                LabelDescription.text = L.Get("Laboratory.NotBuilt", true);
                LabelLevel.gameObject.SetActive(false);
                EffectGrid.gameObject.SetActive(false);
                BtnUpgrade.gameObject.SetActive(false);
                if (MaxLevelContainer != null)
                    MaxLevelContainer.SetActive(false);

                if(Widget != null)
                    Widget.alpha = 0.3f;

                if (Bg != null)
                {
                    Bg.color = new Color(180f / 255f, 133f / 255f, 0f);
                }
            }

        }

        /// <summary>
        /// 레벨업된 레벨을 별 이펙트 끝난 후 표시한다.
        /// </summary>
        public void OnLevelUpStarEffectEnded()
        {
            // Gets the upgraded type from UpgradeInfo relative to beforeUpgrade, which must still
            // hold what the preceding Init stored. A previous total of 1 means the description
            // gives way to effects. A previous level of 0 for that type means a new item fades in.
            // Otherwise the item's number counts up.
            var upgradeType = facility.UpgradeInfo.GetUpgradedType(beforeUpgrade);

            if (beforeUpgrade.TotalLevel == 1)
            {
                StartCoroutine(ShowFirstLevelupEffect(upgradeType));
            }
            else
            {
                var beforeValue = beforeUpgrade.GetUpgradeLevel(upgradeType);
                if (beforeValue == 0)
                {
                    StartCoroutine(ShowNewResearchEffect(upgradeType));
                }
                else
                {
                    StartCoroutine(ShowLabelChangeEffect(beforeUpgrade, upgradeType));
                }
            }
        }

        #region Private Method

        /// <summary>
        /// Rebuilds the effect grid from scratch with one item per upgrade type whose effect is
        /// positive, in Enum.GetValues order, then lays it out a frame later.
        /// </summary>
        private void AddEffect()
        {
            NGUITools.DestroyChildren(EffectGrid.transform);

            foreach (FacilityUpgradeType type in System.Enum.GetValues(typeof(FacilityUpgradeType)))
            {
                AddEffect(type, facility.UpgradeInfo.GetUpgradeEffect(type));
            }
            StartCoroutine(DelayedReposition(EffectGrid));
        }

        /// <summary>
        /// End state shared by the static path and all three animations: description hidden, effect
        /// grid visible.
        /// </summary>
        private void OnEffectEnded()
        {
            LabelDescription.gameObject.SetActive(false);
            EffectGrid.gameObject.SetActive(true);
        }

        // 레벨 1일때 효과 적용
        private IEnumerator ShowFirstLevelupEffect(FacilityUpgradeType upgradeType)
        {
            // Cross-fade over 1.2 s: the description fades out while rising 90 units, and the
            // first effect item fades in. For example, at 0.6 s the rate is 0.5, so the
            // description has alpha 0.5 and is raised 45.
            AddEffect();

            const float animationTime = 1.2f;
            float elapsedTime = 0;

            float movingDistance = 90f;
            Vector3 originalPos = LabelDescription.transform.localPosition;
            
            // Activated before the lookups below, since GetComponentInChildren skips inactive
            // objects by default.
            EffectGrid.gameObject.SetActive(true);

            // GetComponentInChildren returns the first match, so only the first effect item's
            // sprite and label are faded.
            UISprite effectSprite = EffectGrid.GetComponentInChildren<UISprite>();
            UILabel effectLabel = EffectGrid.GetComponentInChildren<UILabel>();

            effectSprite.alpha = 0f;
            effectLabel.alpha = 0f;

            while (animationTime > elapsedTime)
            {
                float rate = elapsedTime / animationTime;

                LabelDescription.alpha = 1f - rate;

                LabelDescription.transform.localPosition = originalPos + new Vector3(0f, movingDistance * rate, 0f);

                effectSprite.alpha = rate;
                effectLabel.alpha = rate;

                elapsedTime += Time.deltaTime;
                yield return null;
            }

            // The description is restored to alpha 1 and its original position after being hidden,
            // so the next time it is shown it looks normal.
            OnEffectEnded();

            LabelDescription.alpha = 1f;

            LabelDescription.transform.localPosition = originalPos;
        }

        // 레벨업 효과가 추가됐을 때(연구->개방으로 바뀔 때)
        private IEnumerator ShowNewResearchEffect(FacilityUpgradeType upgradeType)
        {
            // Builds all items from current values, keeps the one for the upgraded type, and fades
            // only that item in over 1.2 s.
            NGUITools.DestroyChildren(EffectGrid.transform);

            GameObject newResearchObject = null;

            foreach (FacilityUpgradeType type in System.Enum.GetValues(typeof(FacilityUpgradeType)))
            {
                var obj = AddEffect(type, facility.UpgradeInfo.GetUpgradeEffect(type));
                if (type == upgradeType)
                {
                    newResearchObject = obj;
                }
            }

            StartCoroutine(DelayedReposition(EffectGrid));

            const float animationTime = 1.2f;
            float elapsedTime = 0;

            UISprite effectSprite = newResearchObject.GetComponentInChildren<UISprite>();
            UILabel effectLabel = newResearchObject.GetComponentInChildren<UILabel>();

            effectSprite.alpha = 0f;
            effectLabel.alpha = 0f;
            
            EffectGrid.gameObject.SetActive(true);


            while (animationTime > elapsedTime)
            {
                float rate = elapsedTime / animationTime;

                effectSprite.alpha = rate;
                effectLabel.alpha = rate;

                elapsedTime += Time.deltaTime;
                yield return null;
            }

            OnEffectEnded();
        }

        // 레벨업 효과 값이 변했을 때
        private IEnumerator ShowLabelChangeEffect(FacilityUpgradeInfo beforeUpgrade, FacilityUpgradeType upgradeType)
        {
            // Items are built from the pre-upgrade values, so the changed number starts at its old
            // value. The animation runs in three phases: grow the changed item from scale 1 to 1.2
            // over 0.4 s, count its label up, then shrink it back.
            NGUITools.DestroyChildren(EffectGrid.transform);

            GameObject changedObject = null;

            foreach (FacilityUpgradeType type in System.Enum.GetValues(typeof(FacilityUpgradeType)))
            {
                var obj = AddEffect(type, beforeUpgrade.GetUpgradeEffect(type));
                if (type == upgradeType)
                {
                    changedObject = obj;
                }
            }

            StartCoroutine(DelayedReposition(EffectGrid));

            float scaleAnimationTime = 0.4f;
            float scaleTo = 1.2f;

            float elapsedTime = 0f;

            UILabel effectLabel = changedObject.GetComponentInChildren<UILabel>();

            EffectGrid.gameObject.SetActive(true);

            while (scaleAnimationTime > elapsedTime)
            {
                float rate = elapsedTime / scaleAnimationTime;

                changedObject.transform.localScale = new Vector3(1f + (scaleTo - 1f) * rate, 1f + (scaleTo - 1f) * rate, 1f);

                elapsedTime += Time.deltaTime;
                yield return null;
            }

            elapsedTime = 0;

            // Counting spreads 1 s over the difference. For example, before 10 and after 15 gives
            // step 5 and stepPerSec 0.2, so a new label appears every 0.2 s showing 11 through 15.
            int before = beforeUpgrade.GetUpgradeEffect(upgradeType);
            int after = facility.UpgradeInfo.GetUpgradeEffect(upgradeType);

            int step = after - before;
            float labelAnimationTime = 1f;
            float stepPerSec = labelAnimationTime / step;

            int currentStep = 0;
            Vector3 labelOriginPos = effectLabel.transform.localPosition;

            while (step > currentStep)
            {
                // Each step clones the current label at its original position. The clone rises in
                // while the old label rises out and is destroyed, and the clone becomes the label
                // for the next step. A percent sign is kept only if the cloned text had one.
                GameObject labelObject = Object.Instantiate(effectLabel.gameObject, effectLabel.transform.localPosition, effectLabel.transform.localRotation) as GameObject;
                labelObject.transform.parent = effectLabel.transform.parent;
                labelObject.transform.localPosition = labelOriginPos;
                labelObject.transform.localScale = effectLabel.transform.localScale;
                UILabel newLabel = labelObject.GetComponent<UILabel>();

                newLabel.alpha = 0f;

                if(newLabel.text.Contains("%"))
                    newLabel.text = string.Format("{0}%", before + currentStep + 1);
                else
                    newLabel.text = (before + currentStep + 1).ToString();


                StartCoroutine(LabelAppear(newLabel));
                StartCoroutine(LabelDisappear(effectLabel));

                yield return new WaitForSeconds(stepPerSec);

                effectLabel = newLabel;

                currentStep++;
            }

            // The shrink phase reuses scaleAnimationTime after elapsedTime was reset. The
            // assignment after the loop snaps the scale to exactly 1, since the loop stops before
            // rate reaches 1.
            while (scaleAnimationTime > elapsedTime)
            {
                float rate = elapsedTime / scaleAnimationTime;

                changedObject.transform.localScale = new Vector3(scaleTo + (1f - scaleTo) * rate, scaleTo + (1f - scaleTo) * rate, 1f);

                elapsedTime += Time.deltaTime;
                yield return null;
            }

            changedObject.transform.localScale = new Vector3(1f, 1f, 1f);

            OnEffectEnded();
        }

        // 글자가 등장하는 코루틴
        private IEnumerator LabelAppear(UILabel label)
        {
            // Drops the label 20 units, then over 0.4 s raises it back to its starting position
            // while fading it in. It finishes at exactly that position with alpha 1.
            float animationTime = 0.4f;
            float elapsedTime = 0f;
            float distance = 20f;

            label.transform.localPosition += new Vector3(0f, -distance, 0f);

            Vector3 originPos = label.transform.localPosition;

            while (animationTime > elapsedTime)
            {
                float rate = elapsedTime / animationTime;

                label.transform.localPosition = originPos + new Vector3(0f, distance * rate, 0f);
                label.alpha = rate;
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            label.transform.localPosition = originPos + new Vector3(0f, distance, 0f);
            label.alpha = 1f;
        }

        // 글자가 사라지는 코루틴
        private IEnumerator LabelDisappear(UILabel label)
        {
            // Rises 20 units from the current position while fading out over 0.4 s, then destroys
            // the label object. Paired with LabelAppear, the old and new numbers move in the same
            // direction.
            float animationTime = 0.4f;
            float elapsedTime = 0f;
            float distance = 20f;

            Vector3 originPos = label.transform.localPosition;

            while (animationTime > elapsedTime)
            {
                float rate = elapsedTime / animationTime;

                label.transform.localPosition = originPos + new Vector3(0f, distance * rate, 0f);
                label.alpha = 1f - rate;
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            Object.Destroy(label.gameObject);
        }

        #endregion

        #region On Event

        public void OnUpgradeClicked()
        {
            // Opens the upgrade window for this slot's facility.
            LaboratoryUpgradeUI ui = UIManager.Instance.Open<LaboratoryUpgradeUI>();
            ui.Init(facility);
        }

        #endregion

        #region Utility

        // 보석 하나 추가
        private void AddPrice(string jewelId, int amount)
        {
            // Zero or negative amounts add no item.
            if (amount < 1)
                return;

            var item = NGUITools.AddChild(PriceGrid.gameObject, PricePrefab);
            item.SetActive(true);

            UIHelper.SetItemIcon(item.GetComponentInChildren<UISprite>(), jewelId, 0.36f, false);
            UILabel label = item.GetComponentInChildren<UILabel>();
            // The amount is wrapped in an NGUI color tag whose colour depends on whether
            // User.Instance.CheckSpendItem accepts this amount.
            label.text = string.Format("[{0}]{1}[-]", User.Instance.CheckSpendItem(jewelId, amount) ? "093C51FF" : "FF0000FF", amount.ToString());
        }

        // 연구소 효과 추가
        private GameObject AddEffect(FacilityUpgradeType upgradeType, int effect)
        {
            // Without an item for non-positive effects, the method returns null, so only types
            // with a positive effect appear in the grid.
            if (effect <= 0)
                return null;

            GameObject newItem = NGUITools.AddChild(EffectGrid.gameObject, EffectPrefab);
            newItem.SetActive(true);

            var sprite = newItem.GetComponentInChildren<UISprite>();
            UILabel label = newItem.GetComponentInChildren<UILabel>();

            // Three types format as percentages and the slot count as a plain number. A type not
            // listed keeps the prefab's defaults.
            switch (upgradeType)
            {
                // 게임 재화 획득량 증가
                case FacilityUpgradeType.IncreaseGameMoneyReward:
                    UIHelper.SetIcon(sprite, "10100000", 1f, false);
                    label.text = string.Format("{0}%", effect);
                    break;

                // 경험치 획득량 증가
                case FacilityUpgradeType.IncreaseExpReward:
                    UIHelper.SetIcon(sprite, "clover", 1f, false);
                    label.text = string.Format("{0}%", effect);
                    break;

                // 패키지 제작 시간 감소
                case FacilityUpgradeType.ReduceTime:
                    UIHelper.SetIcon(sprite, "special_discount_clock", 0.7f, false);
                    label.text = string.Format("{0}%", effect);
                    break;

                // 동시생산 슬롯 증가
                case FacilityUpgradeType.IncreaseSlot:
                    UIHelper.SetIcon(sprite, "slot_plus_icon", 0.62f, false);
                    label.text = string.Format("{0}", effect);
                    break;
            }

            return newItem;
        }

        /// <summary>
        /// Waits one frame. If either sub-grid is missing, it stops without changing the layout.
        /// </summary>
        private IEnumerator RepositionPriceGrid()
        {
            yield return null;

            if (PriceGridTop == null || PriceGridBottom == null)
                yield break;

            // 보석 개수에 따라 이중 배열을 한다.
            var gridChild = PriceGrid.GetChildList();
            gridChild.Remove(PriceGridTop.transform);
            gridChild.Remove(PriceGridBottom.transform);

            var childCount = gridChild.Count;
            if (childCount >= 4)
            {

                LabelUpgrade.transform.localPosition = new Vector3(0, 28);

                PriceGrid.arrangement = UIGrid.Arrangement.Vertical;
                PriceGrid.maxPerLine = 2;

                PriceGridTop.gameObject.SetActive(true);
                PriceGridBottom.gameObject.SetActive(true);

                // The top row gets the first childCount / 2 items (integer division) and the
                // bottom row gets the rest. For example, 5 items puts 2 on top and 3 below.
                for (var i = 0; i < childCount; ++i)
                {
                    if (childCount / 2 > i)
                        PriceGridTop.AddChild(gridChild[i]);
                    else
                        PriceGridBottom.AddChild(gridChild[i]);
                }
            }
            else
            {
                // Under four items, the sub-grids are hidden and the jewels sit in a single
                // horizontal row.
                LabelUpgrade.transform.localPosition = new Vector3(0, 20);

                PriceGridTop.gameObject.SetActive(false);
                PriceGridBottom.gameObject.SetActive(false);

                PriceGrid.arrangement = UIGrid.Arrangement.Horizontal;
                PriceGrid.maxPerLine = 0;
            }

            PriceGridTop.Reposition();
            PriceGridBottom.Reposition();
            PriceGrid.Reposition();
        }

        /// <summary>
        /// Waits one frame before laying out, since Object.Destroy only takes effect at the end of
        /// the frame.
        /// </summary>
        private IEnumerator DelayedReposition(UIGrid grid)
        {
            yield return null;

            grid.Reposition();
        }

        #endregion
    }
}
