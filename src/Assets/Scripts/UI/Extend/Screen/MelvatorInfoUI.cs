/*
 * Shows and drives the detail screen for one Melvator, the entry in User.Instance.Qltons keyed by
 * objectId. It covers the level and exp/energy gauges, the skill, the countdown until the skill
 * can run, and two feeding tabs. Show loads the current-level and next-level QltonsData through
 * FetchData, fills the header and gauges, and opens the normal feed tab. Each player action
 * (buying full exp or energy, running the skill, finishing the wait instantly, feeding) goes
 * through an ActionHelper request, whose success callback redraws from the updated User.Instance
 * model. The shared isDoingAction flag is raised before a request and cleared on failure or when
 * the follow-up animation ends, and it blocks overlapping actions, tab switches and closing.
 */
namespace Melvator.UI.Screen {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Melvator;
    using Melvator.Action;
    using Melvator.Data;
    using Melvator.Farm;
    using Melvator.Farm.Gacha;
    using Melvator.GameAction.ShopMelvator;
    using Melvator.Model;
    using Melvator.Response;
    using Melvator.Sound;
    using Melvator.Struct;
    using Melvator.Types;
    using Melvator.UI.Medium;
    using Melvator.UI.Slot;
    using Melvator.UI.Large;
    using Melvator.UI.small;
    using Melvator.UnityUtils;
    using Melvator.Util;
    using UnityEngine;

    /// <summary>
    /// Most widget fields below are used without null checks and so must be wired up. The earn
    /// labels, tab labels, toggles and the LightEffect/LightEffectBar templates are checked before
    /// use and may be left empty.
    /// </summary>
    public class MelvatorInfoUI : UIBase {
        public UISprite IconMelvator;
        public UILabel LabelMelvatorLevelName;
        public UILabel LabelSkillName;
        public Transform IconSkill;
        public UILabel LabelSkillProb;
        public UILabel LabelLevelCommon;

        /// <summary>
        /// Exp gauge and its "current/needed" text. At the top level (no dataNext) the bar is
        /// pinned to 1 and the text reads "MAX".
        /// </summary>
        public UIProgressBar ProgressExp;
        public UILabel LabelExp;

        public UIProgressBar ProgressEnergy;
        public UILabel LabelEnergy;

        /// <summary>
        /// Each buy-full button is visible only while its gauge is below the level cap. The
        /// matching LabelFull object takes its place once the cap is reached. The cash labels hold
        /// the prices computed in SetBasicLevelEnergy and SetExpEnergyAnim.
        /// </summary>
        public GameObject BtnFullExp;
        public GameObject BtnFullEnergy;
        public UILabel LabelCashFullExp;
        public UILabel LabelCashFullEnergy;
        public GameObject LabelFullExp;
        public GameObject LabelFullEnergy;

        /// <summary>
        /// Preview bars drawn behind the real gauges to show where a pending feed would bring
        /// exp/energy. They are hidden on Show and on every tab switch, and turned on by
        /// SetFeedNormalInfo or SetFakeIncreaseExpEnergy.
        /// </summary>
        public UIProgressBar ProgressExpFake;
        public UIProgressBar ProgressEnergyFake;

        /// <summary>
        /// Shown whenever exp has reached the current level's requirement, independent of whether a
        /// next level exists.
        /// </summary>
        public GameObject IndicatorFullExp;
        /// <summary>
        /// Inactive templates that are cloned with Instantiate: the floating "+N" text, the flash
        /// placed on a gauge, and the flash placed at the icon.
        /// </summary>
        public GameObject EarnedPointAnim;
        public GameObject LightEffectBar;
        public GameObject LightEffect;

        /// <summary>
        /// Parent for the cloned flying item and floating label, so their local positions are
        /// relative to this container.
        /// </summary>
        public GameObject ContainerFeed;

        /// <summary>
        /// Normal feed tab. Its activeSelf is also how other methods tell which tab is open
        /// (OnFeedCoroutine, GaugeAnim).
        /// </summary>
        public GameObject ContainerFeedNormal;
        public UILabel LabelEarnExpNormal;
        public UILabel LabelEarnEnergyNormal;
        /// <summary>
        /// Bound to SetSlotNormal and sized to at most MAX_QUEUE_COUNT entries from the model's
        /// Queue.
        /// </summary>
        public ScrollList ListNormal;

        /// <summary>
        /// Special feed tab, listing items the player picks and feeds in a chosen quantity.
        /// </summary>
        public GameObject ContainerFeedSpecial;
        public UILabel LabelEarnExpSpecial;
        public UILabel LabelEarnEnergySpecial;
        public ScrollList ListSpecial;
        /// <summary>
        /// Prompt shown until an item is picked; OnClickSlotSpecial swaps it for the name label and
        /// feed button.
        /// </summary>
        public GameObject LabelSelectItem;
        public GameObject LabelNoSpecialStorage;
        public UISprite IconSelected;
        public UILabel LabelNameSelected;
        public UILabel LabelCountSelected;
        public GameObject LabelNormal;
        public GameObject LabelSpecial;

        /// <summary>
        /// Tab toggles kept in step with the visible container by OnToggle. The special toggle's
        /// object is hidden unless SystemOption.OpenMelvatorFeedSpecial is set.
        /// </summary>
        public UIToggle normal;
        public UIToggle special;
        [Obsolete("Deprecated. DO NOT Remove this.")]
        public UILabel LabelEnergySpecial;
        [Obsolete("Deprecated. DO NOT Remove this.")]
        public UILabel LabelExpSpecial;

        /// <summary>
        /// Enabled or disabled by SetBtnState against the 1..itemSelectedMaxCount range.
        /// </summary>
        public UIButton BtnPlus;
        public UIButton BtnMinus;
        public GameObject BtnFeed;
        public GameObject BtnFeedDisabled;

        /// <summary>
        /// Skill area: the action button, or the energy-needed label when energy is short, plus the
        /// countdown and skip price while the skill is still cooling down.
        /// </summary>
        public GameObject BtnAction;
        public UILabel LabelAction;
        public UILabel LabelNeedEnergy;
        /// <summary>
        /// Filled in about 30 frames by ActionCallbackCoroutine before the work result opens.
        /// </summary>
        public UIProgressBar ProgressActionEffect;
        public UILabel LabelTimeWait;
        public UILabel LabelCashWait;
        public GameObject LabelCashInstantWait;

        /// <summary>
        /// Coroutine names passed to the string overloads of StartCoroutine/StopCoroutine. Only
        /// coroutines started by name can be stopped this way, so these must match the method names
        /// Minus, Plus and ActionWaitCoroutine.
        /// </summary>
        private const string CoroutineMinus = "Minus";
        private const string CoroutinePlus = "Plus";
        private readonly string ActionWaitCoroutineStr = "ActionWaitCoroutine";

        /// <summary>
        /// Key of the shown Melvator. The same key is used in User.Instance.Qltons,
        /// User.Instance.Facility, Farm terrain facilities and the manager's RewardRemainTimes.
        /// </summary>
        private string objectId;

        /// <summary>
        /// Each ScrollList is initialised with its slot callback once, on first use; later calls
        /// only resize it with UpdateData.
        /// </summary>
        private bool isListNormalInitialized;
        private bool isListSpecialInitialized;
        /// <summary>
        /// Candidate items for the special tab, built once and then reused; indexes into it are the
        /// slot indexes.
        /// </summary>
        private List<ItemData> itemDataSpecial;

        /// <summary>
        /// callback runs when the screen closes. queueCallback is handed over by OnFeedNormal and
        /// run once, then cleared, as the feed animation starts in MoveEarn.
        /// </summary>
        private EventDelegate callback;
        private EventDelegate queueCallback;
        /// <summary>
        /// Cap on how many queue entries the normal tab shows.
        /// </summary>
        private readonly int MAX_QUEUE_COUNT = 4;

        /// <summary>
        /// Cash prices for filling exp/energy, recalculated whenever the gauges are redrawn and
        /// passed to the confirmation dialog.
        /// </summary>
        private int cashAmountFullExp;
        private int cashAmountFullEnergy;
        /// <summary>
        /// Level data matching the model's DataId: dataNow for its current level, dataNext for the
        /// level above. dataNext is null at the top level.
        /// </summary>
        private QltonsData dataNow;
        private QltonsData dataNext;
        /// <summary>
        /// Special slot instances seen so far, so a new selection can update the check mark on each
        /// of them.
        /// </summary>
        private List<MelvatorInfoSpecialSlot> specialSlot;

        /// <summary>
        /// Index into itemDataSpecial of the picked item; -1 means nothing has been picked and
        /// disables the preview in SetFakeIncreaseExpEnergy.
        /// </summary>
        private int itemSelectedIndex = -1;
        /// <summary>
        /// Feed quantity for the special tab. Writing it clamps the value and redraws the count
        /// text, the +/- buttons and the preview bars.
        /// </summary>
        private int itemSelectedCount {
            get {
                return this.count;
            }

            // Clamps to 1..itemSelectedMaxCount, so the stepping coroutines can overshoot freely.
            // For example, with a max of 12, setting 17 stores 12 and disables plus.
            set {
                int min = 1;
                int max = this.itemSelectedMaxCount;
                this.count = Mathf.Clamp(value, min, max);
                this.LabelCountSelected.text = string.Format("x {0}{1}", this.count, L.Get ("Unit.Count", true));
                this.SetBtnState (min, max);
                this.SetFakeIncreaseExpEnergy();
            }
        }
        /// <summary>
        /// Largest quantity that still makes sense to feed. It must be set before itemSelectedCount
        /// is written, as OnClickSlotSpecial does.
        /// </summary>
        private int itemSelectedMaxCount;
        private string itemSelectedDataId;

        private int count;

        /// <summary>
        /// Linear price coefficients read from settings in Show: price = A × missing points + B.
        /// SetExpEnergyAnim uses these cached values.
        /// </summary>
        private float fullExpA;
        private float fullExpB;
        private float fullEnergyA;
        private float fullEnergyB;

        /// <summary>
        /// Set after the first tap of an instant-complete that costs cash, when double-tap
        /// confirmation is on, so the next tap goes through. It is cleared after the request
        /// succeeds or fails.
        /// </summary>
        private bool isCashUsageAlerted;
        /// <summary>
        /// True while a server action or its animation is running. It blocks closing, tab switches,
        /// selection and further actions.
        /// </summary>
        private bool isDoingAction;

        /// <summary>
        /// Closing is refused mid-action. Otherwise the caller's callback runs before the UIManager
        /// closes this screen.
        /// </summary>
        public void OnClose() {
            if (this.isDoingAction) {
                return;
            }

            if (this.callback != null) {
                this.callback.Execute();
            }

            UIManager.Instance.Close (this, string.Empty);
        }

        /// <summary>
        /// Entry point after opening. It reads the price coefficients (defaults 10 and 20), fills
        /// the screen and opens the normal tab. If the model or its level data can't be found, the
        /// screen closes itself right away.
        /// </summary>
        public void Show(string objectId) {
            this.objectId = objectId;
            this.fullExpA = SettingData.GetSettingValueAsFloat("MelvatorFullExpA", 10f);
            this.fullExpB = SettingData.GetSettingValueAsFloat("MelvatorFullExpB", 20f);
            this.fullEnergyA = SettingData.GetSettingValueAsFloat("MelvatorFullEnergyA", 10f);
            this.fullEnergyB = SettingData.GetSettingValueAsFloat("MelvatorFullEnergyB", 20f);

            if (!SetInfo()) {
                OnClose();
                return;
            }

            this.SetFeedInfo (false);
        }

        /// <summary>
        /// Loads the level data, then draws the header and gauges; it returns false and draws
        /// nothing if the loading fails.
        /// </summary>
        private bool SetInfo() {
            if (!this.FetchData()) {
                return false;
            }

            this.SetBasicInfo();
            this.SetBasicLevelEnergy();
            return true;
        }

        public void SetCallback (EventDelegate callback) {
            this.callback = callback;
        }

        /// <summary>
        /// Scans every QltonsData entry with the model's DataId, keeping the one at the model's
        /// level and the one a level above. It fails if the model key is missing or no entry
        /// matches the current level; a missing next level is allowed.
        /// </summary>
        private bool FetchData() {
            if (!User.Instance.Qltons.ContainsKey(objectId)) {
                return false;
            }

            MelvatorModel melvatorModel = User.Instance.Qltons[objectId];
            // Both are cleared first so values from an earlier call can't survive when no entry
            // matches now.
            this.dataNow = this.dataNext = null;
            foreach (KeyValuePair<string, QltonsData> item in ConstData.Instance.Qltons) {
                if (item.Value == null || item.Value.DataId != melvatorModel.DataId) {
                    continue;
                }

                if (item.Value.Level == melvatorModel.Level)
                    this.dataNow = item.Value;
                else if (item.Value.Level == melvatorModel.Level + 1)
                    this.dataNext = item.Value;
            }

            if (this.dataNow == null) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Draws the icon, the "Lv.N name" title and the skill, and starts the countdown coroutine.
        /// </summary>
        private void SetBasicInfo() {
            // Hides the preview bars; they are only shown again by feed selection or the normal
            // queue preview.
            this.ProgressExpFake.gameObject.SetActive(false);
            this.ProgressEnergyFake.gameObject.SetActive(false);

            MelvatorModel melvatorModel = User.Instance.Qltons[this.objectId];

            UIHelper.SetFacilityIcon(this.IconMelvator, melvatorModel.DataId, 1.3f);
            this.LabelMelvatorLevelName.text = string.Format("Lv.{0} {1}", melvatorModel.Level, melvatorModel.Name);

            this.LabelSkillName.text = L.Get (string.Format ("Melvator.Skill.{0}", this.dataNow.Type),true);
            // Only the first Power entry is shown, as a percent; a null or empty list shows 0%.
            int power = this.dataNow.Power != null && this.dataNow.Power.Count > 0 ? (int)this.dataNow.Power[0] : 0;
            LabelSkillProb.text = string.Format("{0}%", power);
            // Shows only the child of IconSkill whose object name equals the skill type's enum
            // name and hides all the others.
            this.count = this.IconSkill.childCount;
            for (int i=0;i<this.count;i++) {
                GameObject go = this.IconSkill.GetChild(i).gameObject;
                go.SetActive(go.name == this.dataNow.Type.ToString());
            }

            // Started by name so ActionInstantCompleteCoroutine can stop it with StopCoroutine.
            this.StartCoroutine(ActionWaitCoroutineStr);
        }

        /// <summary>
        /// Redraws the level, both gauges, the full buttons and labels, the cash prices and the
        /// full-exp indicator from the stored model. It is called after every change that alters
        /// exp or energy.
        /// </summary>
        private void SetBasicLevelEnergy() {
            MelvatorModel melvatorModel = User.Instance.Qltons[this.objectId];
            this.LabelLevelCommon.text = melvatorModel.Level.ToString();
            // The exp ratio uses dataNow.Exp as the requirement for the next level; without a next
            // level the bar is shown full with "MAX".
            this.ProgressExp.value = this.dataNext != null ? (float)melvatorModel.Exp / (float)this.dataNow.Exp : 1f;
            this.LabelExp.text = this.dataNext != null ? string.Format ("{0}/{1}", melvatorModel.Exp, this.dataNow.Exp) : "MAX";
            this.ProgressEnergy.value = (float)melvatorModel.Energy / (float)this.dataNow.Energy;
            this.LabelEnergy.text = string.Format ("{0}/{1}", melvatorModel.Energy, this.dataNow.Energy);

            // The full-exp button needs both a next level and missing exp. At the top level
            // neither the button nor the full label shows.
            this.BtnFullExp.SetActive(this.dataNext != null && melvatorModel.Exp < this.dataNow.Exp);
            this.BtnFullEnergy.SetActive(melvatorModel.Energy < this.dataNow.Energy);
            this.LabelFullExp.SetActive(melvatorModel.Exp >= this.dataNow.Exp && this.dataNext != null);
            this.LabelFullEnergy.SetActive(melvatorModel.Energy >= this.dataNow.Energy);

            // The price grows with the missing amount. For example, missing 5 exp with A=10, B=20
            // costs (int)(10×5+20) = 70. When a gauge is full its price and label are left
            // unchanged, since the button is hidden.
            if (melvatorModel.Exp < dataNow.Exp) {
                int restExp = dataNow.Exp - melvatorModel.Exp;

                float a = SettingData.GetSettingValueAsFloat("MelvatorFullExpA", 10f);
                float b = SettingData.GetSettingValueAsFloat("MelvatorFullExpB", 20f);
                this.cashAmountFullExp = (int)( a * restExp + b );
                this.LabelCashFullExp.text = this.cashAmountFullExp.ToString();
            }
            if (melvatorModel.Energy < dataNow.Energy) {
                int restEnergy = dataNow.Energy - melvatorModel.Energy;

                float a = SettingData.GetSettingValueAsFloat("MelvatorFullEnergyA", 10f);
                float b = SettingData.GetSettingValueAsFloat("MelvatorFullEnergyB", 20f);
                this.cashAmountFullEnergy = (int)( a * restEnergy + b );
                this.LabelCashFullEnergy.text = this.cashAmountFullEnergy.ToString();
            }

            this.IndicatorFullExp.SetActive(melvatorModel.Exp >= this.dataNow.Exp);
        }

        /// <summary>
        /// Opens the skill detail screen for this Melvator, passing its key and DataId.
        /// </summary>
        public void OnShowSkill() {
            string dataId = User.Instance.Qltons[this.objectId].DataId;
            MelvatorSkillInfoUI ui = UIManager.Instance.Open<MelvatorSkillInfoUI>();
            if (ui != null) {
                ui.Init(this.objectId, dataId);
            }
        }

        /// <summary>
        /// Opens the guide screen and hands it this screen.
        /// </summary>
        public void OnShowGuide() {
            MelvatorGuideUI ui = UIManager.Instance.Open<MelvatorGuideUI>();
            if (ui != null) {
                ui.Show(this);
            }
        }

        /// <summary>
        /// Asks for cash confirmation at the current full-exp price; the request only starts from
        /// the dialog's confirm callback.
        /// </summary>
        public void OnFullExp() {
            if (this.isDoingAction) {
                return;
            }

            MelvatorCheckCashUI ui = UIManager.Instance.Open<MelvatorCheckCashUI>();
            if (ui == null) {
                return;
            }

            ui.Show(L.Get ("Label.Cash.FullExp", true), this.cashAmountFullExp, new EventDelegate(() => {
                StartCoroutine(this.OnFullExpCoroutine());
            }));
        }

        /// <summary>
        /// Sends the instant full-exp request and waits for it to finish.
        /// </summary>
        private IEnumerator OnFullExpCoroutine() {
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(
                new MelvatorInstantFullExpAction(User.Instance.Context, this.objectId) { GameObject = gameObject });
            yield return helper.StartCoroutine(ActionCallback, ActionFailCallback, false);

            // On success the gauges are redrawn from the updated model and the farm's indicator
            // for this Melvator is rechecked.
            bool ActionCallback(ResponseBase response) {
                this.SetBasicLevelEnergy();
                Farm.Instance.MelvatorManager.CheckMelvatorIndicator(this.objectId);
                return true;
            }

            // On failure only the loading indicator is hidden; the gauges keep their old values.
            bool ActionFailCallback(ResponseBase response) {
                UIManager.Instance.HideIndicator();
                return false;
            }
        }

        /// <summary>
        /// Same flow as OnFullExp, for energy.
        /// </summary>
        public void OnFullEnergy() {
            if (this.isDoingAction) {
                return;
            }

            MelvatorCheckCashUI ui = UIManager.Instance.Open<MelvatorCheckCashUI>();
            if (ui == null) {
                return;
            }

            ui.Show(L.Get ("Label.Cash.FullEnergy", true), this.cashAmountFullEnergy, new EventDelegate(() => {
                StartCoroutine(this.OnFullEnergyCoroutine());
            }));
        }

        /// <summary>
        /// Sends the instant full-energy request and waits for it to finish.
        /// </summary>
        private IEnumerator OnFullEnergyCoroutine() {
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(
                new MelvatorInstantFullEnergyAction(User.Instance.Context, this.objectId) { GameObject = gameObject });
            yield return helper.StartCoroutine(ActionCallback, ActionFailCallback, false);

            // On success the action button is also redrawn, since the extra energy may now cover
            // the skill's SpendEnergy.
            bool ActionCallback(ResponseBase response) {
                this.SetBasicLevelEnergy();
                this.SetActionBtn();
                Farm.Instance.MelvatorManager.CheckMelvatorIndicator(this.objectId);
                return true;
            }

            bool ActionFailCallback(ResponseBase response) {
                UIManager.Instance.HideIndicator();
                return false;
            }
        }

        /// <summary>
        /// Opens the level screen with the model, its key and this screen.
        /// </summary>
        public void OnLevelUp() {
            MelvatorLevelUI ui = UIManager.Instance.Open<MelvatorLevelUI>();
            if (ui != null) {
                ui.Init(User.Instance.Qltons[this.objectId], this.objectId, this);
            }
        }

        /// <summary>
        /// Runs the skill cooldown display. Once per second it shows the remaining time and the
        /// cash price to skip it. When the remaining time reaches zero it switches to the action
        /// button and ends. If the manager or its time table is missing it ends at once and leaves
        /// the widgets as they are.
        /// </summary>
        private IEnumerator ActionWaitCoroutine() {
            MelvatorManager manager = Farm.Instance.MelvatorManager;
            if (manager == null || manager.RewardRemainTimes == null) {
                yield break;
            }

            while(true) {
                // While the manager holds UpdateTimeLock (set by ActionCallback during the reward
                // animation), this tick waits one frame before reading the time.
                if (manager.UpdateTimeLock) {
                    yield return null;
                }

                // A key missing from RewardRemainTimes counts as int.MaxValue, so the skill is
                // treated as not ready.
                int remains = manager.RewardRemainTimes.ContainsKey(this.objectId) ? manager.RewardRemainTimes[this.objectId] : int.MaxValue;
                if(remains <= 0) {
                    this.SetActionBtn();
                    break;
                }

                this.LabelTimeWait.gameObject.SetActive(true);
                this.LabelTimeWait.text = Timer.ToString(remains);

                // A zero price shows the free instant-complete label instead of a cash amount.
                int cashAmount = Calculator.TimeToCashValue(remains, true);
                this.LabelCashWait.text = cashAmount.ToString();
                this.LabelCashWait.gameObject.SetActive(cashAmount > 0);
                this.LabelCashInstantWait.SetActive(cashAmount <= 0);

                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Once the cooldown is over, shows either the action button or, if the model can't pay
        /// SpendEnergy, the energy-needed label. It does nothing while time remains or if the
        /// manager data is missing.
        /// </summary>
        private void SetActionBtn() {
            MelvatorManager manager = Farm.Instance.MelvatorManager;
            if (manager == null || manager.RewardRemainTimes == null) {
                return;
            }

            int remains = manager.RewardRemainTimes.ContainsKey(this.objectId) ? manager.RewardRemainTimes[this.objectId] : int.MaxValue;
            if (remains > 0) {
                return;
            }

            MelvatorModel melvator = User.Instance.Qltons[this.objectId];
            bool isExceeded = melvator.CheckSpendEnergy(this.dataNow.SpendEnergy) == false;
            this.LabelNeedEnergy.gameObject.SetActive(isExceeded);
            this.BtnAction.SetActive(!isExceeded);

            // The Adv skill type uses the text for key "Btn.Ride"; every other type uses the key
            // "Melvator.Skill.Find.Btn".
            this.LabelAction.text = this.dataNow.Type == SkillType.Adv ? L.Get ("Btn.Ride", true) : L.Get ("Melvator.Skill.Find.Btn", true);
            this.LabelNeedEnergy.text = this.dataNow.SpendEnergy.ToString();
            this.LabelTimeWait.gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs the skill. Both the facility and the model must exist under objectId. Error checks
        /// come before the busy check, so a blocked tap still shows its reason.
        /// </summary>
        public void OnAction() {
            FacilityModel facility;
            MelvatorModel melvator;
            if (
                !User.Instance.Facility.TryGetValue(this.objectId, out facility) ||
                !User.Instance.Qltons.TryGetValue(this.objectId, out melvator)) {
                return;
            }

            string errorMsgKey = string.Empty;
            // Energy is checked first, so a stored facility that also lacks energy reports the
            // energy message.
            if (!melvator.CheckSpendEnergy(this.dataNow.SpendEnergy)) {
                errorMsgKey = "Melvator.Skill.NotAvailable";
            }
            else if (facility.IsStored) {
                errorMsgKey = "Melvator.TakeOut";
            }

            if (!string.IsNullOrEmpty(errorMsgKey)) {
                AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
                if (alertUI != null) {
                    alertUI.Show(L.Get(errorMsgKey, true));
                }
                return;
            }

            if (this.isDoingAction) {
                return;
            }

            this.isDoingAction = true;

            // The Adv branch makes no request of its own: it either alerts or hands over to the
            // Adv screen, so the busy flag is cleared at its end.
            if (this.dataNow.Type == SkillType.Adv) {
                AdvInfo advInfo = User.Instance.AdvQuest;
                bool isInProgress = advInfo != null && advInfo.IsInProgress();

                // While the airship moves, the message depends on whether a quest is in progress
                // ("Adv.Wait.Come") or not ("Adv.Wait.Leave").
                if (Farm.Instance.AdvManager.AdvAirship.IsMoving) {
                    string text = isInProgress ? "Adv.Wait.Come" : "Adv.Wait.Leave";
                    AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
                    if (alertUI != null) {
                        alertUI.Show(L.Get(text, true));
                    }
                }
                else if (isInProgress) {
                    // Every screen is closed before the Adv screen opens, this one included.
                    UIManager.Instance.CloseAll();
                    AdvMainUI ui = UIManager.Instance.Open<AdvMainUI>();
                    if (ui != null) {
                        FacilityModel melvatorFactory;
                        // This Melvator is preselected only if the factory exists above level 0,
                        // the quest reports all parts completed, and this Melvator's cooldown is
                        // at or below zero.
                        bool isExistFactory = User.Instance.IsFacilityExist(Define.MelvatorFactoryId, out melvatorFactory) && 0 < melvatorFactory.Level;
                        bool isAvailableMelvator = Farm.Instance.MelvatorManager != null &&
                            Farm.Instance.MelvatorManager.RewardRemainTimes != null &&
                            Farm.Instance.MelvatorManager.RewardRemainTimes.ContainsKey(this.objectId) &&
                            Farm.Instance.MelvatorManager.RewardRemainTimes[this.objectId] <= 0;
                        if (isExistFactory && advInfo.IsCompletedAll() && isAvailableMelvator) {
                            ui.OnSelectMelvatorCallback(this.objectId);
                        }
                    }
                }
                else {
                    AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
                    if (alertUI != null) {
                        alertUI.Show(L.Get ("Melvator.Skill.Adv.NotAvailable", true));
                    }
                }

                this.isDoingAction = false;
            }
            else {
                // Other skill types request the reward from the server; the busy flag stays set
                // until ActionCallbackCoroutine or the fail callback clears it.
                ShopMelvatorRewardAction action = new ShopMelvatorRewardAction(User.Instance.Context, this.objectId);
                action.GameObject = this.gameObject;
                ActionHelper<ResponseMelvatorReward> helper = new ActionHelper<ResponseMelvatorReward>(action);
                helper.StartCoroutine(ActionCallback, ActionFailCallback, false);
            }

            // Local function for the reward request: it lets the farm object play its own
            // reaction, then hands the response to the public ActionCallback.
            bool ActionCallback(ResponseMelvatorReward response) {
                Facility facilityObj;
                if (Farm.Instance.Terrain.Facilities.TryGetValue(this.objectId, out facilityObj)) {
                    ShopMelvator melvatorObj = facilityObj.GetComponent<ShopMelvator>();
                    if (melvatorObj != null) {
                        melvatorObj.ActionCallback();
                    }
                }

                this.ActionCallback(response.Exp, response.Energy, response.EarnedLevel, response.Reward);
                return true;
            }

            // An Invalid result shows the item-needed alert and returns true; other failures
            // return false. Both paths clear the busy flag.
            bool ActionFailCallback(ResponseMelvatorReward response) {
                if (response.Result == ResultType.Invalid) {
                    AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
                    if (alertUI != null) {
                        alertUI.Show(L.Get("Melvator.Skill.ItemNeed.NotAvailable", true));
                    }

                    this.isDoingAction = false;
                    return true;
                }
                this.isDoingAction = false;
                return false;
            }
        }

        /// <summary>
        /// Starts the post-reward sequence. It can also be called from outside with the exp,
        /// energy, levels gained and reward to show.
        /// </summary>
        public void ActionCallback(int exp, int energy, int earnedLevel, DataInfo reward) {
            // Locks the manager's timer updates until ActionCallbackCoroutine finishes and unlocks
            // it.
            Farm.Instance.MelvatorManager.UpdateTimeLock = true;

            this.BtnAction.SetActive(false);
            this.LabelNeedEnergy.gameObject.SetActive(false);
            this.StartCoroutine(this.ActionCallbackCoroutine(exp, energy, earnedLevel, reward));
        }

        /// <summary>
        /// Plays the work bar, opens the result screen, then redraws everything and restarts the
        /// cooldown display.
        /// </summary>
        private IEnumerator ActionCallbackCoroutine(int exp, int energy, int earnedLevel, DataInfo reward) {
            this.ProgressActionEffect.gameObject.SetActive(true);
            this.ProgressActionEffect.value = 0f;
            // Adds 1/30 per frame, so the bar fills in about 30 frames no matter the frame rate.
            while (this.ProgressActionEffect.value < 1f) {
                this.ProgressActionEffect.value += 0.1f / 3f;
                yield return null;
            }

            this.ProgressActionEffect.gameObject.SetActive(false);

            MelvatorModel melvator = User.Instance.Qltons[this.objectId];
            MelvatorWorkResultUI ui = UIManager.Instance.Open<MelvatorWorkResultUI>();
            if (ui != null) {
                ui.Init(melvator.DataId, exp, energy, earnedLevel, reward);
            }

            this.SetBasicLevelEnergy();
            this.SetFeedNormalInfo();
            // Unlocks the timer before asking the manager to refresh it at once, so the restarted
            // countdown reads the new cooldown.
            Farm.Instance.MelvatorManager.UpdateTimeLock = false;
            Farm.Instance.MelvatorManager.RewardTimerRefreshNow();
            this.StartCoroutine(ActionWaitCoroutineStr);

            this.isDoingAction = false;
        }

        /// <summary>
        /// Starts the instant-complete flow. obj is only used to anchor the first-tap cash alert.
        /// </summary>
        public void OnActionInstantComplete(GameObject obj) {
            this.StartCoroutine(ActionInstantCompleteCoroutine(obj));
        }

        /// <summary>
        /// Skips the remaining cooldown. The price comes from the model's FinishAt minus the
        /// current timestamp. With double-tap confirmation on, the first paid tap only shows a
        /// floating alert.
        /// </summary>
        private IEnumerator ActionInstantCompleteCoroutine(GameObject obj) {
            MelvatorModel melvator;
            if (!User.Instance.Qltons.TryGetValue(this.objectId, out melvator)) {
                yield break;
            }

            if (this.isDoingAction) {
                yield break;
            }

            this.isDoingAction = true;

            long now = Timer.GetTimestamp();
            int remains = (int)(melvator.FinishAt - now);
            int cashPrice = Calculator.TimeToCashValue(remains);
            // A free skip, or double-tap confirmation turned off, goes straight to the request.
            // The alert flag makes the second tap proceed.
            if (cashPrice > 0 && GameSettings.IsDoubleClickToUseCash && !this.isCashUsageAlerted) {
                FloatingMessage.Create(L.Get ("BuyAlert", true), obj);
                this.isDoingAction = false;
                this.isCashUsageAlerted = true;
                yield break;
            }

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(
                new MelvatorActionInstantCompleteAction(User.Instance.Context, this.objectId, remains) { GameObject = gameObject });
            yield return helper.StartCoroutine(ActionCallback, ActionFailCallback, false);

            // On success the per-second countdown is stopped and the timer refreshed, then
            // SetActionBtn swaps in the action button.
            bool ActionCallback(ResponseBase response) {
                this.StopCoroutine(ActionWaitCoroutineStr);
                this.isCashUsageAlerted = false;
                Farm.Instance.MelvatorManager.RewardTimerRefreshNow();
                this.SetActionBtn();
                return true;
            }
            bool ActionFailCallback(ResponseBase response) {
                this.isCashUsageAlerted = false;
                return false;
            }

            // Reached after the request finishes, whatever its result, so busy is cleared either
            // way.
            this.isDoingAction = false;
        }

        /// <summary>
        /// Shows or hides the special tab toggle by SystemOption, then opens the normal tab unless
        /// told otherwise.
        /// </summary>
        public void SetFeedInfo(bool isSpecialToggle = false) {
            if (this.special != null) {
                this.special.gameObject.SetActive(SystemOption.OpenMelvatorFeedSpecial);
            }

            if (isSpecialToggle) {
                this.OnToggle(this.ContainerFeedSpecial);
            }
            else {
                this.OnToggle(this.ContainerFeedNormal);
            }
        }

        /// <summary>
        /// Switches feed tabs. obj is the container to open, and the tab is chosen by whether its
        /// name contains "Normal".
        /// </summary>
        public void OnToggle(GameObject obj) {
            // Does nothing while busy or if that container is already active, so re-selecting the
            // open tab doesn't reset it.
            if (this.isDoingAction || obj.activeSelf) {
                return;
            }

            // Clears the preview bars and special earn labels left over from the tab being left.
            this.ProgressExpFake.gameObject.SetActive(false);
            this.ProgressEnergyFake.gameObject.SetActive(false);
            if (this.LabelEarnExpSpecial != null) {
                this.LabelEarnExpSpecial.text = string.Empty;
            }
            if (this.LabelEarnEnergySpecial != null) {
                this.LabelEarnEnergySpecial.text = string.Empty;
            }

            SoundManager.Instance.PlaySound("tab_change.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);

            bool isNormal = obj.name.Contains("Normal");
            this.ContainerFeedNormal.SetActive(isNormal);
            this.ContainerFeedSpecial.SetActive(!isNormal);
            if (this.LabelNormal != null) {
                this.LabelNormal.SetActive(isNormal);
            }
            if (this.LabelSpecial != null) {
                this.LabelSpecial.SetActive(!isNormal);
            }

            if (this.normal != null) {
                this.normal.value = isNormal;
            }
            if (this.special != null) {
                this.special.value = !isNormal;
            }

            if (isNormal) {
                this.SetFeedNormalInfo();
            }
            else {
                this.SetFeedSpecialInfo();
            }
        }

        /// <summary>
        /// Redraws the normal queue list and, when the first queued item gives energy, previews its
        /// total effect on the energy bar.
        /// </summary>
        private void SetFeedNormalInfo() {
            if (!this.isListNormalInitialized) {
                this.ListNormal.Init(0, this.SetSlotNormal);
            }

            this.isListNormalInitialized = true;

            MelvatorModel melvator = User.Instance.Qltons[this.objectId];
            // Lists at most MAX_QUEUE_COUNT entries, e.g. 6 queued items show 4 slots.
            this.ListNormal.UpdateData(Mathf.Min(melvator.Queue.Count, this.MAX_QUEUE_COUNT));

            ItemData refData;
            if (melvator.Queue.Count > 0 &&
                ConstData.Instance.Item.TryGetValue(melvator.Queue[0].DataId, out refData) &&
                refData.MelvatorEnergy > 0) {
                int restEnergy = refData.MelvatorEnergy * melvator.Queue[0].Count;
                this.ProgressEnergyFake.gameObject.SetActive(true);
                // The preview is capped at the level's energy. For example, energy 70/100 with 3
                // items of 15 each gives min(100, 115) = 100, bar at 1.0 and label "+30". Queued
                // items without energy leave the preview hidden.
                int energy = Mathf.Min(this.dataNow.Energy, melvator.Energy + restEnergy);
                this.ProgressEnergyFake.value = (float)energy / this.dataNow.Energy;

                if (this.LabelEarnEnergyNormal != null) {
                    this.LabelEarnEnergyNormal.text = string.Format("+{0}", energy - melvator.Energy);
                }
            }
        }

        /// <summary>
        /// Opens the special tab with nothing selected: it fills the item list if needed, resizes
        /// the scroll list and clears the feed button and earn labels.
        /// </summary>
        private void SetFeedSpecialInfo() {
            if (!this.isListSpecialInitialized) {
                this.ListSpecial.Init(0, this.SetSlotSpecial);
            }

            this.isListSpecialInitialized = true;

            if (this.itemDataSpecial == null) {
                this.itemDataSpecial = new List<ItemData>();
            }

            // Candidates are the Product-type items without an ItemMapping entry; the list is
            // built only while empty.
            if (this.itemDataSpecial.Count <= 0) {
                foreach (KeyValuePair<string, ItemData> item in ConstData.Instance.Item) {
                    if (item.Value.Type != ItemType.Product || ConstData.Instance.ItemMapping.ContainsKey(item.Key)) {
                        continue;
                    }

                    this.itemDataSpecial.Add(item.Value);
                }
            }

            // The selected id is cleared before UpdateData so the slots redraw without a selection
            // mark.
            this.itemSelectedDataId = string.Empty;
            this.ListSpecial.UpdateData(this.itemDataSpecial.Count);
            this.LabelNameSelected.gameObject.SetActive(false);
            this.BtnFeed.SetActive(false);
            this.LabelSelectItem.SetActive(true);

            if (this.LabelEarnExpSpecial != null) {
                this.LabelEarnExpSpecial.text = string.Empty;
            }
            if (this.LabelEarnEnergySpecial != null) {
                this.LabelEarnEnergySpecial.text = string.Empty;
            }
        }

        /// <summary>
        /// Fills normal slot index from the model's Queue. It skips items of the wrong slot type
        /// and indexes beyond the shown cap.
        /// </summary>
        private void SetSlotNormal(ScrollListItem item, int index) {
            MelvatorInfoNormalSlot slot = item as MelvatorInfoNormalSlot;
            if (null == slot) {
                return;
            }

            MelvatorModel melvator = User.Instance.Qltons[this.objectId];
            int max = Mathf.Min(melvator.Queue.Count, this.MAX_QUEUE_COUNT);
            if (index >= max) {
                return;
            }

            // The last shown slot is flagged; e.g. with 6 queued and a cap of 4, index 3 is last.
            var isLast = index+1 >= max;
            slot.SetSlot (this, index, melvator.Queue[index], isLast);
        }

        /// <summary>
        /// Fills special slot index with its item id and the current selection. It records the slot
        /// instance for later selection updates.
        /// </summary>
        private void SetSlotSpecial(ScrollListItem item, int index) {
            MelvatorInfoSpecialSlot slot = item as MelvatorInfoSpecialSlot;
            if (null == slot) {
                return;
            }

            if (this.itemDataSpecial == null || index >= this.itemDataSpecial.Count) {
                return;
            }

            if (this.specialSlot == null) {
                this.specialSlot = new List<MelvatorInfoSpecialSlot>();
            }

            // A slot is recorded only when its index is past the recorded count, so the list grows
            // with the highest index seen.
            if (index >= this.specialSlot.Count) {
                this.specialSlot.Add(slot);
            }

            slot.SetSlot (this, index, this.itemDataSpecial[index].Id, this.itemSelectedDataId);
        }

        /// <summary>
        /// Selects a special item. ownCount is the amount the player holds. Clicks with none held,
        /// on the already-selected item, or while busy are ignored.
        /// </summary>
        public void OnClickSlotSpecial(int index, int ownCount) {
            if (this.isDoingAction) {
                return;
            }

            ItemData itemData = this.itemDataSpecial[index];
            if (ownCount <= 0 || itemData.Id == this.itemSelectedDataId) {
                return;
            }

            ItemData refData;
            if (!ConstData.Instance.Item.TryGetValue(itemData.Id, out refData)) {
                return;
            }

            MelvatorModel melvator = User.Instance.Qltons[this.objectId];
            // Level data is looked up again for this model's current level; without it nothing is
            // selected.
            QltonsData melvatorRefData = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level);
            if (melvatorRefData == null) {
                return;
            }

            this.LabelSelectItem.SetActive(false);
            this.LabelNameSelected.gameObject.SetActive(true);
            this.BtnFeed.SetActive(true);
            this.BtnFeedDisabled.SetActive(false);

            UIHelper.SetItemIcon(this.IconSelected, itemData.Id, 1f, false);
            this.LabelNameSelected.text = L.Item(itemData.Id);
            this.itemSelectedIndex = index;

            // Finds how many items are worth feeding. Item i is counted only if, before it is fed,
            // energy and exp are not both at the cap. For example, energy 0 of 30, exp already
            // full, and an item giving 10 energy: i = 1, 2, 3 pass (0, 10, 20) and i = 4 sees 30,
            // so i becomes 3.
            int i;
            for (i = 1; i <= ownCount; ++i) {
                int energy = melvator.Energy + (refData.MelvatorEnergy * (i - 1));
                int exp = melvator.Exp + (refData.MelvatorExp * (i - 1));
                if (energy >= melvatorRefData.Energy && exp >= melvatorRefData.Exp) {
                    --i;
                    break;
                }
            }

            // If the loop never breaks, i ends at ownCount + 1 and the min brings it back to
            // ownCount. The lower bound of 1 keeps the range valid.
            this.itemSelectedMaxCount = Mathf.Max(1, Mathf.Min(i, ownCount));
            this.itemSelectedDataId = itemData.Id;
            // Writing 1 through the property redraws the count, buttons and preview for the new
            // item.
            this.itemSelectedCount = 1;

            for (int j=0;j<this.specialSlot.Count;j++) {
                this.specialSlot[j].Check(this.itemSelectedDataId);
            }
        }

        /// <summary>
        /// Shows on the preview bars what feeding itemSelectedCount of the picked item would give,
        /// capped at the level's exp and energy. The earn labels show the uncapped item total, e.g.
        /// 3 × 40 exp shows "120" even if only 50 fits.
        /// </summary>
        public void SetFakeIncreaseExpEnergy() {
            if (this.itemSelectedIndex < 0) {
                return;
            }

            ItemData refData = this.itemDataSpecial[this.itemSelectedIndex];
            MelvatorModel melvator = User.Instance.Qltons[this.objectId];
            if (refData.MelvatorExp > 0) {
                this.ProgressExpFake.gameObject.SetActive(true);
                int exp = Mathf.Min(this.dataNow.Exp, melvator.Exp + (refData.MelvatorExp * this.itemSelectedCount));
                this.ProgressExpFake.value = (float)exp / (float)this.dataNow.Exp;

                if (this.LabelEarnExpSpecial != null) {
                    this.LabelEarnExpSpecial.text = (refData.MelvatorExp * this.itemSelectedCount).ToString();
                }
            }

            if (refData.MelvatorEnergy > 0) {
                this.ProgressEnergyFake.gameObject.SetActive(true);
                int energy = Mathf.Min(this.dataNow.Energy, melvator.Energy + (refData.MelvatorEnergy * this.itemSelectedCount));
                this.ProgressEnergyFake.value = (float)energy / (float)this.dataNow.Energy;

                if (this.LabelEarnEnergySpecial != null) {
                    this.LabelEarnEnergySpecial.text = (refData.MelvatorEnergy * this.itemSelectedCount).ToString();
                }
            }
        }

        /// <summary>
        /// Feeds the head of the model's Queue. callback is kept and run when the item starts
        /// flying. Feeding is refused if the queue is empty, the screen is busy, or energy is
        /// already at the level cap.
        /// </summary>
        public void OnFeedNormal(EventDelegate callback) {
            if (!User.Instance.Qltons.ContainsKey(this.objectId)) {
                return;
            }

            MelvatorModel melvator = User.Instance.Qltons[this.objectId];
            if (melvator.Queue == null || melvator.Queue.Count <= 0) {
                return;
            }

            if (this.isDoingAction) {
                return;
            }

            this.isDoingAction = true;

            QltonsData melvatorRefData = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level);
            if (melvatorRefData != null && melvator.Energy >= melvatorRefData.Energy) {
                AlertUI alert = UIManager.Instance.Open<AlertUI>();
                if (alert != null) {
                    alert.Show(L.Get("Melvator.Energy.Full.Msg", true));
                }

                this.isDoingAction = false;
                return;
            }

            // Stored before the item check, so a later purchase-and-feed still runs it from
            // MoveEarn.
            this.queueCallback = callback;

            DataInfo data = melvator.Queue[0];
            // With too few items, the purchase screen opens for the shortfall (needed minus
            // owned). Its continuation raises the busy flag again and feeds.
            if (!User.Instance.CheckSpendItem(data.DataId, data.Count)) {
                BuyResourceUI ui = UIManager.Instance.Open<BuyResourceUI>();
                if (ui != null) {
                    ui.Show(data.DataId, data.Count - User.Instance.GetItemCount(data.DataId), "Melvator.Feed.Normal");
                    ui.SetInfo(() => {
                        this.isDoingAction = true;
                        this.StartCoroutine(this.OnFeedCoroutine(string.Empty, -1));
                    });
                }

                // Busy is cleared while the purchase screen is open so this screen isn't locked if
                // the purchase is abandoned.
                this.isDoingAction = false;
                return;
            }

            // An empty id with count -1 tells OnFeedCoroutine to use the queue head.
            this.StartCoroutine(this.OnFeedCoroutine(string.Empty, -1));
        }

        /// <summary>
        /// Feeds itemSelectedCount of the selected special item after checking it isn't wasted and
        /// the player holds enough.
        /// </summary>
        public void OnFeedSpecial() {
            ItemData itemData;
            if (string.IsNullOrEmpty(this.itemSelectedDataId) ||
                !ConstData.Instance.Item.TryGetValue(this.itemSelectedDataId, out itemData)) {
                return;
            }

            if (this.isDoingAction) {
                return;
            }

            this.isDoingAction = true;

            MelvatorModel melvator = User.Instance.Qltons[this.objectId];
            // Uses count - 1, matching the rule in OnClickSlotSpecial: the feed is refused only if
            // both gauges would be full before the last item.
            int restEnergy = melvator.Energy + (itemData.MelvatorEnergy * (this.itemSelectedCount - 1));
            int restExp = melvator.Exp + (itemData.MelvatorExp * (this.itemSelectedCount - 1));
            if (restEnergy >= this.dataNow.Energy && restExp >= this.dataNow.Exp) {
                AlertUI alert = UIManager.Instance.Open<AlertUI>();
                if (alert != null) {
                    alert.Show(L.Get("Melvator.EnergyExp.Full.Msg", true));
                }

                this.isDoingAction = false;
                return;
            }

            if (!User.Instance.CheckSpendItem(this.itemSelectedDataId, this.itemSelectedCount)) {
                AlertUI alert = UIManager.Instance.Open<AlertUI>();
                if (alert != null) {
                    alert.Show(L.Get("ResultType.NotEnoughItem", true));
                }

                this.isDoingAction = false;
                return;
            }

            this.StartCoroutine(this.OnFeedCoroutine(this.itemSelectedDataId, this.itemSelectedCount));
        }

        /// <summary>
        /// Sends the feed request and, on success, starts the flying-item animation with the actual
        /// exp/energy gained.
        /// </summary>
        private IEnumerator OnFeedCoroutine(string dataId, int count) {
            MelvatorModel melvator = User.Instance.Qltons[this.objectId];
            int prevExp = melvator.Exp;
            int prevEnergy = melvator.Energy;
            // The item and count are captured before the request because a normal feed consumes
            // the queue head. For a normal feed, dataId is empty and these come from Queue[0].
            string prevDataId = string.IsNullOrEmpty (dataId) ? melvator.Queue [0].DataId : dataId;
            int prevCount = string.IsNullOrEmpty (dataId) ? melvator.Queue [0].Count : count;

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase> (
				new MelvatorFeedItemAction (User.Instance.Context, this.objectId, dataId, count){ GameObject = gameObject });
			yield return helper.StartCoroutine(ActionCallback, ActionFailCallback, false);

			// Gains are measured as the model's new values minus the captured ones, so capped
			// feeds animate only what was added.
			bool ActionCallback(ResponseBase response){
                MelvatorModel melvator2 = User.Instance.Qltons[this.objectId];
                int deltaExp = melvator2.Exp - prevExp;
                int deltaEnergy = melvator2.Energy - prevEnergy;

                // The start point of the flying item follows the open tab.
                this.DropItem(prevDataId, prevCount, deltaExp, deltaEnergy, this.ContainerFeedNormal.activeSelf);

                // After a special feed the special tab is reset, dropping the selection.
                if (this.ContainerFeedSpecial.activeSelf) {
                    this.SetFeedSpecialInfo();
                }

                Farm.Instance.MelvatorManager.CheckMelvatorIndicator(this.objectId);
                return true;
			}

            // Only failure clears busy here; after success GaugeAnim clears it once the gauges
            // finish.
            bool ActionFailCallback(ResponseBase response) {
                this.isDoingAction = false;
                return false;
            }
        }

        /// <summary>
        /// Minus is enabled above min and plus below max.
        /// </summary>
        private void SetBtnState(int min, int max) {
            this.BtnMinus.isEnabled = this.itemSelectedCount > min;
            this.BtnPlus.isEnabled = this.itemSelectedCount < max;
        }

        /// <summary>
        /// Closes every screen and opens the shop on the special facility tab.
        /// </summary>
        public void OnMoveShop() {
            UIManager.Instance.CloseAll();
            FarmUI.Instance.bottom.ShowShop(ShopType.FacilitySpecial);
        }

        /// <summary>
        /// Renames the Melvator. Below the level from setting "MelvatorChangeNameMinLevel" (default
        /// 3) an alert shows instead.
        /// </summary>
        public void OnChangeName() {
            if (!User.Instance.Qltons.ContainsKey(this.objectId)) {
                return;
            }

            MelvatorModel melvator = User.Instance.Qltons[this.objectId];
            int minLevelForChangeName = SettingData.GetSettingValueAsInteger("MelvatorChangeNameMinLevel", 3);
            if (melvator.Level < minLevelForChangeName) {
                string alertString = L.Format("Limit.Change.Name", minLevelForChangeName);
                UIManager.Instance.Open<AlertUI>().Show(alertString);
                return;
            }

            MelvatorChangeNameUI ui = UIManager.Instance.Open<MelvatorChangeNameUI>();
            if (ui == null) {
                return;
            }

            // After renaming, only the title label is redrawn from the model.
            ui.Init(this.objectId, new EventDelegate(() => {
                MelvatorModel melvatorModel = User.Instance.Qltons[this.objectId];
                this.LabelMelvatorLevelName.text = string.Format("Lv.{0} {1}", melvatorModel.Level, melvatorModel.Name);
            }));
        }

        /// <summary>
        /// Steps the special quantity down while the button is held; the release handler stops it
        /// by name.
        /// </summary>
        public void OnPressMinus() {
            if (this.itemSelectedCount <= 0) {
                return;
            }

            this.StartCoroutine(CoroutineMinus);
        }

        /// <summary>
        /// Steps down once, waits 0.2s, then steps by 1 every 0.1s. After more than 6 such steps it
        /// switches to steps of 5 at the next multiple of 5. For example, from 20: 19, then 18…10,
        /// then 5, then 0, which the setter clamps to 1.
        /// </summary>
        private IEnumerator Minus () {
            --this.itemSelectedCount;

            yield return new WaitForSeconds(0.2f);
            int count = 0;
            // Stops at 1; the setter keeps the value from going lower.
            while(this.itemSelectedCount > 1) {
                if(count > 6 && this.itemSelectedCount % 5 == 0)
                    break;
                --this.itemSelectedCount;
                ++count;
                yield return new WaitForSeconds(0.1f);
            }

            // Five-at-a-time phase; the setter's clamp keeps it at 1 and ends the loop.
            while(this.itemSelectedCount > 1) {
                this.itemSelectedCount -= 5;
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Ends the hold stepping started by OnPressMinus.
        /// </summary>
        public void OnReleaseMinus() {
            this.StopCoroutine(CoroutineMinus);
        }

        /// <summary>
        /// Steps the special quantity up while held; already at the max it does nothing.
        /// </summary>
        public void OnPressPlus() {
            if (this.itemSelectedCount >= this.itemSelectedMaxCount) {
                return;
            }

            this.StartCoroutine(CoroutinePlus);
        }

        /// <summary>
        /// Mirror of Minus going up. The setter clamps the five-step phase to itemSelectedMaxCount,
        /// which ends the loop.
        /// </summary>
        private IEnumerator Plus () {
            ++this.itemSelectedCount;

            yield return new WaitForSeconds(0.2f);
            int count = 0;
            while(this.itemSelectedCount < this.itemSelectedMaxCount) {
                if(count > 6 && this.itemSelectedCount % 5 == 0)
                    break;
                ++this.itemSelectedCount;
                ++count;
                yield return new WaitForSeconds(0.1f);
            }

            while(this.itemSelectedCount < this.itemSelectedMaxCount) {
                this.itemSelectedCount += 5;
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Ends the hold stepping started by OnPressPlus.
        /// </summary>
        public void OnReleasePlus() {
            this.StopCoroutine(CoroutinePlus);
        }

        /// <summary>
        /// Local start positions, under ContainerFeed, of the flying item for the normal and
        /// special tabs.
        /// </summary>
        public Vector3 FeedAnimFromNormal;
        public Vector3 FeedAnimFromSpecial;
        /// <summary>
        /// Clones FeedAnim, shows the fed item's icon (and "xN" when more than one) and sends it to
        /// the Melvator icon. Gauge animation follows on arrival.
        /// </summary>
        public void DropItem(string dataId, int count, int deltaExp, int deltaEnergy, bool isNormal) {
            GameObject obj = (GameObject)Instantiate(this.FeedAnim);
            if (obj == null) {
                return;
            }

            obj.SetActive(true);
            UISprite sprItem = obj.GetComponentInChildren<UISprite>();
            UILabel lblCount = obj.GetComponentInChildren<UILabel>();
            // The clone needs both a sprite and a label among its children; otherwise it is
            // destroyed and no animation plays.
            if (sprItem == null || lblCount == null) {
                Destroy(obj);
                return;
            }

            obj.transform.parent = this.ContainerFeed.transform;
            obj.transform.localPosition = isNormal ? this.FeedAnimFromNormal : this.FeedAnimFromSpecial;
            obj.transform.localScale = new Vector3(1f, 1f, 1f);

            UIHelper.SetItemIcon(sprItem, dataId, 1f, false);
            if (count > 1) {
                lblCount.text = string.Format("x{0}", count);
            }

            this.StartCoroutine(this.MoveEarn(obj, this.IconMelvatorPos.transform.position, dataId, count, deltaExp, deltaEnergy));
        }

        /// <summary>
        /// Moves obj to toPosition over 1.1 seconds, then destroys it, flashes the icon and starts
        /// the gauge and text animations. The first thing it does is run the pending queue callback
        /// once.
        /// </summary>
        private IEnumerator MoveEarn(GameObject obj, Vector3 toPosition, string dataId, int count, int deltaExp, int deltaEnergy) {
            if (this.queueCallback != null) {
                this.queueCallback.Execute();
                this.queueCallback = null;
            }

            Vector3 p1 = obj.transform.position;
            Vector3 dist = toPosition - p1;
            Vector3 pos = obj.transform.position;
            float time = 0f;
            float duration = 1.1f;

            // Weight1 ends as t^5 and Weight2 as t^4, so y = p1.y + dist.y·t^5 and x = p1.x +
            // dist.x·t^4·(2 − t). Both terms are 0 at t = 0 and the full offset at t = 1: the item
            // drifts sideways first and drops late.
            while(true) {
                float t = time / duration;
                float Weight1 = 1f;
                float Weight2 = 1f;
                const int WeightLoopCount = 5;
                for(int i = 0; i < WeightLoopCount; i++) {
                    Weight1 *= t;
                    if(i != WeightLoopCount - 1)
                        Weight2 *= t;
                }
                pos.y = dist.y * Weight1 + p1.y;
                pos.x = -dist.x * Weight2 * (t - 2f) + p1.x;

                obj.transform.position = pos;

                time += Time.deltaTime;
                // Time is advanced after the move, so the last frame drawn is just before t = 1
                // and the object is destroyed instead of being snapped to the target.
                if (time >= duration) {
                    break;
                }
                
                yield return null;
            }

            if (obj != null) {
                Destroy(obj);
            }

            obj = null;

            // The icon flash is cloned under this screen and left there.
            if (this.LightEffect != null) {
                GameObject effect = (GameObject)Instantiate(this.LightEffect);
                effect.SetActive(true);
                effect.transform.parent = this.transform;
                effect.transform.position = this.IconMelvatorPos.transform.position;
                effect.transform.localScale = new Vector3(1f, 1f, 1f);
            }

            // Both run side by side; GaugeAnim is the one that ends the action.
            this.StartCoroutine(this.GaugeAnim(deltaExp, deltaEnergy));
            this.StartCoroutine(this.EarnEnergyExpAnim(dataId, count));
        }

        /// <summary>
        /// Shows "+N" texts for the item's energy and then, a second later, its exp, each as the
        /// per-item value times count.
        /// </summary>
        private IEnumerator EarnEnergyExpAnim(string dataId, int count) {
            ItemData data;
            if (!ConstData.Instance.Item.TryGetValue(dataId, out data)) {
                yield break;
            }

            if (data.MelvatorEnergy > 0) {
                this.ShowLabelAnim("Melvator.Energy", data.MelvatorEnergy * count);
            }

            yield return new WaitForSeconds(1f);

            if (data.MelvatorExp > 0) {
                this.ShowLabelAnim("Label.ExpOnly", data.MelvatorExp * count);
            }
        }

        /// <summary>
        /// Clones the floating text at a fixed spot in ContainerFeed with the text for key plus the
        /// value, and destroys it after 1.5 seconds.
        /// </summary>
        private void ShowLabelAnim(string key, int value) {
            GameObject obj = (GameObject)Instantiate(this.EarnedPointAnim);
            if (obj == null) {
                return;
            }

            UILabel lbl = obj.GetComponent<UILabel>();
            if (lbl == null) {
                return;
            }

            obj.SetActive(true);
            obj.transform.parent = this.ContainerFeed.transform;
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
            obj.transform.localPosition = new Vector3(-537f, 190f, 0f);
            lbl.text = string.Format("{0} +{1}", L.Get(key, true), value);

            Destroy(obj, 1.5f);
        }

        /// <summary>
        /// Counts the gauges up from their old values to the model's current ones over roughly 60
        /// frames. It flashes each bar as it lands, then redraws everything and ends the action.
        /// </summary>
        private IEnumerator GaugeAnim(int deltaExp, int deltaEnergy) {
            MelvatorModel melvator = User.Instance.Qltons[this.objectId];
            int currentExp = melvator.Exp - deltaExp;
            int currentEnergy = melvator.Energy - deltaEnergy;
            // The step is the gain divided by 60, truncated, with at least 1 for a positive gain.
            // For example, +150 exp steps by 2 over 75 frames, and +30 steps by 1 over 30 frames.
            int unitExp = (int)(deltaExp / 60f);
            int unitEnergy = (int)(deltaEnergy / 60f);
            if (deltaExp > 0) {
                unitExp = Mathf.Max(unitExp, 1);
            }
            if (deltaEnergy > 0) {
                unitEnergy = Mathf.Max(unitEnergy, 1);
            }

            // Bar width in local units; a flash is placed at left + width × value, e.g. a
            // half-full bar gets it at 0.
            float left = -185f;
            float right = 185f;
            float dist = right - left;

            bool isDoneExpAnim = deltaExp <= 0;
            bool isDoneEnergyAnim = deltaEnergy <= 0;
            // Each value is capped at its target, so the loop ends when both have arrived; a gauge
            // with no gain starts there and never flashes.
            while (currentExp < melvator.Exp || currentEnergy < melvator.Energy) {
                currentExp = Mathf.Min(melvator.Exp, currentExp + unitExp);
                currentEnergy = Mathf.Min(melvator.Energy, currentEnergy + unitEnergy);

                this.SetExpEnergyAnim(currentExp, currentEnergy);

                if (currentExp >= melvator.Exp && !isDoneExpAnim) {
                    isDoneExpAnim = true;
                    this.ShowLightEffect(this.ProgressExp, left, dist);
                }

                if (currentEnergy >= melvator.Energy && !isDoneEnergyAnim) {
                    isDoneEnergyAnim = true;
                    this.ShowLightEffect(this.ProgressEnergy, left, dist);
                }

                yield return null;
            }

            // The final redraw replaces the animated numbers with model values and updates the
            // action button and normal queue.
            this.SetBasicLevelEnergy();
            this.SetActionBtn();

            if (this.ContainerFeedNormal.activeSelf) {
                this.SetFeedNormalInfo();
            }

            // Both flags are released only here, after the whole feed animation.
            this.isDoingAction = false;
            this.IsTutorialWait = false;
        }

        /// <summary>
        /// Places a LightEffectBar clone on the given bar at its current fill position; nothing
        /// happens without the template.
        /// </summary>
        private void ShowLightEffect(UIProgressBar progressBar, float left, float dist) {
            if (this.LightEffectBar == null) {
                return;
            }

            GameObject obj = (GameObject)Instantiate(this.LightEffectBar);
            obj.SetActive(true);
            obj.transform.parent = progressBar.transform;
            obj.transform.localPosition = new Vector3(left + dist * progressBar.value, 0f, 0f);
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        /// <summary>
        /// Draws intermediate gauge values during GaugeAnim, using the same rules and price formula
        /// as SetBasicLevelEnergy but with the coefficients cached in Show.
        /// </summary>
        private void SetExpEnergyAnim(int exp, int energy) {
            // At the top level the exp widgets are left as SetBasicLevelEnergy drew them ("MAX").
            if (this.dataNext != null) {
                this.ProgressExp.value = (float)exp / (float)this.dataNow.Exp;
                this.LabelExp.text = string.Format ("{0}/{1}", exp, this.dataNow.Exp);
                this.BtnFullExp.SetActive(exp < this.dataNow.Exp);
                this.LabelFullExp.SetActive(exp >= this.dataNow.Exp);
            }

            this.ProgressEnergy.value = (float)energy / (float)this.dataNow.Energy;
            this.LabelEnergy.text = string.Format ("{0}/{1}", energy, this.dataNow.Energy);
            this.BtnFullEnergy.SetActive(energy < this.dataNow.Energy);
            this.LabelFullEnergy.SetActive(energy >= this.dataNow.Energy);

            // Prices follow the animated values, e.g. exp 45 of 50 with A=10, B=20 gives 70.
            if (exp < dataNow.Exp) {
                int restExp = dataNow.Exp - exp;
                this.cashAmountFullExp = (int)(this.fullExpA * restExp + this.fullExpB);
                this.LabelCashFullExp.text = this.cashAmountFullExp.ToString();
            }
            if (energy < dataNow.Energy) {
                int restEnergy = dataNow.Energy - energy;
                this.cashAmountFullEnergy = (int)(this.fullEnergyA * restEnergy + this.fullEnergyB);
                this.LabelCashFullEnergy.text = this.cashAmountFullEnergy.ToString();
            }
        }

        /// <summary>
        /// Destroys the given object when asked from outside.
        /// </summary>
        public void DestroyEffect(GameObject obj) {
            Destroy(obj);
        }

        private delegate void CallbackDelegate(int a, int b, int c, DataInfo d);
        /// <summary>
        /// Template cloned by DropItem for the flying item; it needs a UISprite and a UILabel among
        /// its children.
        /// </summary>
        public GameObject FeedAnim;
        /// <summary>
        /// Target of the flying item and spot of the icon flash.
        /// </summary>
        public GameObject IconMelvatorPos;

        /// <summary>
        /// Cleared at the end of GaugeAnim once a feed has finished animating.
        /// </summary>
        public bool IsTutorialWait = false;
    }
}
