/*
 * Runs one fixed farm facility: a Gacha, Trophy, Mine, Laboratory, Melvator home or Market, chosen
 * by DataId. Start creates a matching BasicObjHelper, and from then on BasicObj sends unlock
 * checks, clicks, menu drops and indicator handling to that helper. BasicObj itself handles the
 * repair cycle that the facility model encodes. Level <= 0 means not yet repaired, and ProducingAt
 * > 0 holds the timestamp at which a started repair finishes. The cycle runs from repair popup, to
 * repair action, to a once-a-second countdown, to the completion action, after which
 * helper.SetInfo runs again. A facility still locked by user level subscribes to level events so
 * the camera can focus on it once it unlocks.
 */
using Melvator.Action;
using Melvator.Data;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UI;
using Melvator.GameAction.Facility;
using Melvator.GameAction.Mine;
using Melvator.Effect;
using Melvator.Sound;
using Melvator.Util;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Melvator.Farm.Npc;
using Melvator.Farm.Gacha;
using Melvator.UnityUtils;
using Melvator.GameEvent;

namespace Melvator.Farm
{
    public class BasicObj : Facility
    {
        /// <summary>
        /// Base for the per-kind behaviour objects. basicObj is the owning component, whose Data
        /// and Model the helpers read. indicator is an optional floating marker that a subclass may
        /// create, follow and destroy.
        /// </summary>
        public abstract class BasicObjHelper
        {
            protected BasicObj basicObj;
            protected FacilityIndicator indicator;

            public abstract void SetInfo();
            /// <summary>
            /// Subclasses return the user level the facility needs. IsUnlocked compares that level
            /// with the player's level and, when showMsg is true, shows a kind-specific hint on
            /// failure.
            /// </summary>
            public abstract int GetUnlockLevel();
            public abstract bool IsUnlocked(bool showMsg = false);
            public abstract void OnClick();
            public abstract string GetRepairMsgKey();
            public abstract EventDelegate GetRepairInfoDelegate();
            public abstract void OnMenuDragOver(string itemId);
            public abstract void CreateIndicator();
            public abstract void DestroyIndicator();

            public BasicObjHelper(BasicObj obj)
            {
                basicObj = obj;
            }
        }

        /// <summary>
        /// Gacha kind: a click opens GachaUI. SetInfo detects gachas that are open now and not yet
        /// seen by this user, and shows the indicator and tells the NPC when it finds any.
        /// </summary>
        public class BasicGacha : BasicObjHelper
        {
            /// <summary>
            /// Taken from the child GachaManager in SetInfo. It stays null if there is none, or if
            /// SetInfo returned early because the user was visiting or the gacha was locked.
            /// </summary>
            private GachaNpcAniController npc;

            private int unlockLevel;

            public BasicGacha(BasicObj obj) : base(obj) { }

            public override string GetRepairMsgKey()
            {
                return string.Empty;
            }

            public override EventDelegate GetRepairInfoDelegate()
            {
                return null;
            }

            /// <summary>
            /// The unlock level is IntParams[1], the second entry. It is 0 when the list is missing
            /// or has fewer than two entries; for example, IntParams {500, 10} gives 10.
            /// </summary>
            public override int GetUnlockLevel()
            {
                FacilityData intParams = basicObj.Data;

                if (intParams.IntParams == null || intParams.IntParams.Count < 2) { return 0; }
                return intParams.IntParams[1];
            }
            public override bool IsUnlocked(bool showMsg = false)
            {
                int unlockLevel = GetUnlockLevel();
                // A zero or negative level counts as locked, whatever the player's level, so a
                // facility with no level parameter never unlocks.
                if (unlockLevel <= 0) { return false; }

                // For example, unlockLevel 10 with player level 9 returns false and shows the
                // tooltip only if showMsg is set; at level 10 or above it returns true.
                if (User.Instance.Info.Level < unlockLevel)
                {
                    if (showMsg) { FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", new object[] { unlockLevel })); }
                    return false;
                }
                return true;
            }
            public override void OnClick()
            {
                UIManager.Instance.Open<GachaUI>();
            }
            public override void OnMenuDragOver(string itemId)
            {
                FloatingMenu menu = FloatingUI.Instance.menu;
                if (!menu.IsTarget(basicObj.ObjectId)) { return; }
            }

            public override void SetInfo()
            {
                // Fills the farm-wide GachaManager slot from this object only when the slot is
                // empty, so the first gacha facility to run SetInfo wins.
                if (Farm.Instance.GachaManager == null) { Farm.Instance.GachaManager = basicObj.GetComponent<GachaManager>(); }
                // An existing indicator is hidden while visiting another farm and shown again on
                // the player's own farm.
                if (indicator != null) { indicator.gameObject.SetActive(!User.Instance.IsVisiting); }
                // When visiting or locked, no NPC setup or first-show detection takes place.
                if (User.Instance.IsVisiting || !IsUnlocked()) { return; }

                GachaManager manager = basicObj.GetComponentInChildren<GachaManager>();
                if (manager != null) { npc = manager.Npc; }

                bool firstShow = false;
                DateTime now = Timer.UtcNow();
                // Checks every gacha definition. A gacha counts as open when now lies strictly
                // between its parsed OpenDate and CloseDate.
                foreach (KeyValuePair<string, GachaData> pair in ConstData.Instance.Gacha)
                {
                    GachaData gachaData = pair.Value;

                    DateTime startDate = DateTime.Parse(gachaData.OpenDate);
                    DateTime endDate = DateTime.Parse(gachaData.CloseDate);

                    if (startDate < now && now < endDate)
                    {
                        // The PlayerPrefs key combines user id and gacha id, so each user keeps a
                        // separate seen flag for each gacha.
                        string key = string.Format("{0}.Gacha.{1}", User.Instance.UserId, gachaData.Id);
                        // Gachas already flagged are skipped. firstShow becomes true only if at
                        // least one open gacha had no flag, and the flag is saved right away, so
                        // the next SetInfo gives false for that gacha.
                        if (PlayerPrefs.GetInt(key, 0) == 1) { continue; }

                        PlayerPrefs.SetInt(key, 1);
                        PlayerPrefs.Save();

                        firstShow = true;
                    }
                }
                // The indicator, the NPC and the GachaManager all receive the same firstShow
                // result.
                if (firstShow) { CreateIndicator(); }

                if (npc != null) { npc.Init(firstShow); }
                if (Farm.Instance.GachaManager != null) { Farm.Instance.GachaManager.IsFirstShow = firstShow; }
            }
            public override void CreateIndicator()
            {
                // At most one indicator: while one exists, repeated calls do nothing.
                if (indicator != null) { return; }

                GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/GachaIndicator.prefab");
                if (prefab == null) { return; }

                GameObject obj = GameObject.Instantiate(prefab) as GameObject;
                if (obj == null) { return; }

                indicator = obj.GetComponent<FacilityIndicator>();
                // Target makes the indicator follow this facility's GameObject.
                indicator.Target = basicObj.gameObject;
                indicator.Icon.SetActive(true);
            }
            public override void DestroyIndicator()
            {
                if (indicator != null) { GameObject.Destroy(indicator.gameObject); }
            }
        }
        /// <summary>
        /// Mine kind: shows the queued ores in a floating list over the plate, offers a produce
        /// menu of logging items, starts mining through a server action and collects finished ore.
        /// </summary>
        public class BasicMine : BasicObjHelper
        {
            /// <summary>
            /// Ids of Logging-type items with Worth &gt; 0, offered in the produce menu. Filled in
            /// SetInfo only while unlocked.
            /// </summary>
            private List<string> itemIds;
            /// <summary>
            /// Floating list showing Model.Producing. It is created only by an unlocked SetInfo,
            /// and RefreshOre depends on it.
            /// </summary>
            private FloatingProductList listUI;
            private Transform plate = null;

            /// <summary>
            /// True for one second after a full-storage message, so repeated taps do not stack
            /// messages.
            /// </summary>
            private bool isFloatingMessage = false;
            private Mine mineComponent;

            public BasicMine(BasicObj obj) : base(obj) { }

            public override string GetRepairMsgKey()
            {
                return "RepairBasic.Mine";
            }
            public override EventDelegate GetRepairInfoDelegate()
            {
                return new EventDelegate(() =>
                {
                    UIManager.Instance.Open<MineInfoUI>();
                });
            }

            public override void SetInfo()
            {
                // A locked mine creates no list, plate or item list. These fields stay null until
                // SetInfo runs again after unlock.
                if (!IsUnlocked()) { return; }

                GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/FloatingLivestockProductList.prefab");
                if (prefab == null) { return; }

                GameObject obj = GameObject.Instantiate(prefab) as GameObject;
                if (obj == null) { return; }

                // The list is anchored to a child named Plate, or to the facility itself when
                // there is no such child.
                plate = basicObj.transform.FindChild("Plate");
                if (plate == null) { plate = basicObj.transform; }

                listUI = obj.GetComponent<FloatingProductList>();
                listUI.Show(plate.gameObject);
                // Must come after listUI is assigned, since RefreshOre calls listUI.Refresh.
                RefreshOre();

                itemIds = ConstData.Instance.Item.FindAll(x => { return x.Type == ItemType.Logging && x.Worth > 0; }).Select(x => x.Id).ToList();

                mineComponent = basicObj.GetComponentInChildren<Mine>();
                // Both arguments are passed by ref, so Mine can replace the basicObj and listUI
                // fields of this helper.
                if (mineComponent != null) { mineComponent.Init(ref basicObj, ref listUI); }
            }
            public override int GetUnlockLevel()
            {
                FacilityData intParams = basicObj.Data;

                if (intParams.IntParams == null || intParams.IntParams.Count < 2) { return 0; }
                return intParams.IntParams[1];
            }
            public override bool IsUnlocked(bool showMsg = false)
            {
                int unlockLevel = GetUnlockLevel();
                if (unlockLevel <= 0) { return false; }

                if (User.Instance.Info.Level < unlockLevel)
                {
                    if (showMsg) { CommonHelper.ShowObjectTeaser(Define.MineId, unlockLevel, "illust_mine"); }
                    return false;
                }
                return true;
            }
            /// <summary>
            /// While mining, a tap first cuts the animation short and gathers only if ore is queued
            /// and shown. When idle, an empty queue opens the produce menu; otherwise the first
            /// queued ore is gathered.
            /// </summary>
            public override void OnClick()
            {
                if (mineComponent != null && mineComponent.IsMining)
                {
                    PassMiningAni();
                    if (basicObj.Model.Producing.Count > 0 && mineComponent.IsShowOre) { Gather(); }
                }
                else if (basicObj.Model.Producing.Count <= 0)
                {
                    ShowProduceMenu();
                }
                else
                {
                    Gather();
                }
            }
            /// <summary>
            /// Puts every mine animator back into Wait, clears IsMining and redraws the ore list.
            /// </summary>
            private void PassMiningAni()
            {
                if (mineComponent != null)
                {
                    if (mineComponent.Anim != null)
                    {
                        foreach (Animator anim in mineComponent.Anim) { anim.Play("Wait"); }
                    }
                    mineComponent.IsMining = false;
                }
                RefreshOre();
            }
            private void ShowProduceMenu()
            {
                // Opens the shared floating menu for this object with the logging item list, then
                // plays the mine tap sound.
                FloatingUI.Instance.menu.NoneFacilityShow(basicObj.ObjectId, basicObj.gameObject, itemIds, L.Facility(basicObj.DataId), false);
                SoundManager.Instance.PlaySound("tap_mine.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
            }

            /// <summary>
            /// Collects Producing[0]. CheckEarnItem tests for storage room, and on failure
            /// fullItemId names the storage item that is full.
            /// </summary>
            private void Gather()
            {
                if (basicObj.Model.Producing.Count <= 0) { return; }

                string itemId = basicObj.Model.Producing[0];

                string fullItemId = string.Empty;
                if (!User.Instance.CheckEarnItem(itemId, 1, out fullItemId, true))
                {
                    // For example, with the setting missing the limit is 2: a full warehouse at
                    // level 2 opens the expansion popup, while one at level 3 gets the
                    // full-storage message instead.
                    int expandPopupLimitLevel = SettingData.GetSettingValueAsInteger("ExpandPopupWarehouseMaxLevel", 2);
                    if (!string.IsNullOrEmpty(fullItemId) && User.Instance.Warehouse.ContainsKey(fullItemId) && User.Instance.Warehouse[fullItemId].Level <= expandPopupLimitLevel)
                    {
                        CommonHelper.ShowStorageExpansion(fullItemId);
                    }
                    else
                    {
                        // The message is throttled to one per second by FloatingMessageTimer, but
                        // the produce menu reopens on every failed gather.
                        if (!isFloatingMessage) { FloatingMessage.Create(ResultType.FullStorage, basicObj.gameObject); basicObj.StartCoroutine(FloatingMessageTimer()); }
                        ShowProduceMenu();
                    }
                    return;
                }

                MineGatherAction action = new MineGatherAction(User.Instance.Context, basicObj.ObjectId);
                action.GameObject = basicObj.gameObject;

                ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(action);
                // On success the local model is reloaded from User.Instance.Facility, so the
                // gathered ore leaves the list, and the gather effect plays on the plate.
                helper.StartCoroutine((response) =>
                {
                    basicObj.Model = User.Instance.Facility[basicObj.ObjectId];
                    RefreshOre();

                    if (plate != null) { UIEffect.Create("FactoryGather", plate.gameObject); }
                    return true;
                });
            }

            /// <summary>
            /// Started with basicObj.StartCoroutine because the helper is not a MonoBehaviour and
            /// cannot run coroutines itself.
            /// </summary>
            private IEnumerator FloatingMessageTimer()
            {
                isFloatingMessage = true;
                yield return new WaitForSeconds(1f);
                isFloatingMessage = false;
            }

            /// <summary>
            /// Redraws the list from the current Model.Producing. SetInfo must have created listUI
            /// first.
            /// </summary>
            private void RefreshOre()
            {
                listUI.Refresh(basicObj.Model.Producing);
            }
            /// <summary>
            /// Called when an item from the produce menu is dropped on this mine. If the player
            /// cannot spend one of it, BuyResourceUI opens with Produce as its callback, so a
            /// purchase continues straight into mining.
            /// </summary>
            public override void OnMenuDragOver(string itemId)
            {
                FloatingMenu menu = FloatingUI.Instance.menu;
                if (!menu.IsTarget(basicObj.ObjectId)) { return; }

                if (!User.Instance.CheckSpendItem(itemId, 1))
                {
                    BuyResourceUI buyResourceUI = UIManager.Instance.Open<BuyResourceUI>();
                    if (buyResourceUI != null)
                    {
                        buyResourceUI.SetInfo(itemId, Produce);
                        buyResourceUI.Show(itemId, 1, "Mine.MiningCash");
                    }
                    return;
                }

                Produce(itemId);
            }
            /// <summary>
            /// Hides all floating UI and sends the mining action. On success the spent item drops,
            /// IsMining is set, every animator plays Produce and the model is reloaded. On failure
            /// IsMining is cleared and false is returned to ActionHelper.
            /// </summary>
            private void Produce(string itemId)
            {
                FloatingUI.Instance.HideAll();
                MineMiningAction action = new MineMiningAction(User.Instance.Context, basicObj.ObjectId, itemId);
                action.GameObject = basicObj.gameObject;

                ActionHelper<ResponseMineMining> helper = new ActionHelper<ResponseMineMining>(action);
                helper.StartCoroutine((response) =>
                {
                    DropItem.SpendItem(itemId, basicObj.gameObject, 1, 0f);
                    if (mineComponent != null)
                    {
                        mineComponent.IsMining = true;
                        if (mineComponent.Anim != null)
                        {
                            foreach (Animator anim in mineComponent.Anim) { anim.Play("Produce"); }
                        }
                    }
                    basicObj.Model = User.Instance.Facility[basicObj.ObjectId];
                    return true;
                }, (response) =>
                {
                    if (mineComponent != null) { mineComponent.IsMining = false; }
                    return false;
                });
            }

            /// <summary>
            /// The mine uses no indicator, so both indicator calls do nothing.
            /// </summary>
            public override void CreateIndicator() { }
            public override void DestroyIndicator() { }
        }
        /// <summary>
        /// Laboratory kind: a click opens LaboratoryUI. Its repair is paid in materials instead of
        /// currency, which ShowRepairPopup handles separately.
        /// </summary>
        public class BasicLaboratory : BasicObjHelper
        {
            public BasicLaboratory(BasicObj obj) : base(obj) { }

            public override string GetRepairMsgKey()
            {
                return "RepairBasic.Laboratory";
            }
            public override EventDelegate GetRepairInfoDelegate()
            {
                return new EventDelegate(() =>
                {
                    UIManager.Instance.Open<LaboratoryGuideUI>();
                });
            }

            public override void SetInfo()
            {

            }
            public override int GetUnlockLevel()
            {
                FacilityData intParams = basicObj.Data;

                if (intParams.IntParams == null || intParams.IntParams.Count < 2) { return 0; }
                return intParams.IntParams[1];
            }
            public override bool IsUnlocked(bool showMsg = false)
            {
                int unlockLevel = GetUnlockLevel();
                if (unlockLevel <= 0) { return false; }

                if (User.Instance.Info.Level < unlockLevel)
                {
                    if (showMsg) { CommonHelper.ShowObjectTeaser(Define.LaboratoryId, unlockLevel, "illust_laboratory"); }
                    return false;
                }
                return true;
            }
            public override void OnClick()
            {
                UIManager.Instance.Open<LaboratoryUI>();
            }
            public override void OnMenuDragOver(string itemId)
            {
                FloatingMenu menu = FloatingUI.Instance.menu;
                if (!menu.IsTarget(basicObj.ObjectId)) { return; }
            }

            public override void CreateIndicator() { }
            public override void DestroyIndicator() { }
        }
        /// <summary>
        /// Market kind: a click opens MarketUI, and the info button of the repair popup opens
        /// MarketGuideUI.
        /// </summary>
        public class BasicMarket : BasicObjHelper
        {
            public BasicMarket(BasicObj obj) : base(obj) { }

            public override string GetRepairMsgKey()
            {
                return "RepairBasic.Market";
            }
            public override EventDelegate GetRepairInfoDelegate()
            {
                return new EventDelegate(() =>
                {
                    UIManager.Instance.Open<MarketGuideUI>();
                });
            }

            public override void SetInfo()
            {

            }
            public override int GetUnlockLevel()
            {
                FacilityData intParams = basicObj.Data;

                if (intParams.IntParams == null || intParams.IntParams.Count < 2) { return 0; }
                return intParams.IntParams[1];
            }
            public override bool IsUnlocked(bool showMsg = false)
            {
                int unlockLevel = GetUnlockLevel();
                if (unlockLevel <= 0) { return false; }

                if (User.Instance.Info.Level < unlockLevel)
                {
                    if (showMsg) { CommonHelper.ShowObjectTeaser(Define.MarketId, unlockLevel, "illust_market"); }
                    return false;
                }
                return true;
            }
            public override void OnClick()
            {
                UIManager.Instance.Open<MarketUI>();
            }
            public override void OnMenuDragOver(string itemId)
            {
                FloatingMenu menu = FloatingUI.Instance.menu;
                if (!menu.IsTarget(basicObj.ObjectId)) { return; }
            }

            public override void CreateIndicator() { }
            public override void DestroyIndicator() { }
        }
        /// <summary>
        /// Melvator home kind: a click opens and shows MelvatorListUI. Once the facility is
        /// repaired, it can carry an indicator offset from the facility.
        /// </summary>
        public class BasicMelvatorHome : BasicObjHelper
        {
            public BasicMelvatorHome(BasicObj obj) : base(obj) { }

            public override string GetRepairMsgKey()
            {
                return "RepairBasic.MelvatorHouse";
            }
            public override EventDelegate GetRepairInfoDelegate()
            {
                return new EventDelegate(() =>
                {
                    MelvatorGuideUI ui = UIManager.Instance.Open<MelvatorGuideUI>();
                    // Opens the guide with tab index 3 selected.
                    if (ui != null) { ui.SelectTab(3); }
                });
            }

            public override void SetInfo()
            {
                // Removes the indicator while visiting. Nothing here re-creates it on the player's
                // own farm; only a call to CreateIndicator does.
                if (User.Instance.IsVisiting) { DestroyIndicator(); }
            }
            public override int GetUnlockLevel()
            {
                FacilityData intParams = basicObj.Data;

                if (intParams.IntParams == null || intParams.IntParams.Count < 2) { return 0; }
                return intParams.IntParams[1];
            }
            public override bool IsUnlocked(bool showMsg = false)
            {
                int unlockLevel = GetUnlockLevel();
                if (unlockLevel <= 0) { return false; }

                if (User.Instance.Info.Level < unlockLevel)
                {
                    if (showMsg) { CommonHelper.ShowObjectTeaser(Define.MelvatorFactoryId, unlockLevel, "illust_qltonhouse"); }
                    return false;
                }
                return true;
            }
            public override void OnClick()
            {
                MelvatorListUI ui = UIManager.Instance.Open<MelvatorListUI>();
                if (ui != null) { ui.Show(); }
            }
            public override void OnMenuDragOver(string itemId)
            {
                FloatingMenu menu = FloatingUI.Instance.menu;
                if (!menu.IsTarget(basicObj.ObjectId)) { return; }
            }
            public override void CreateIndicator()
            {
                // No indicator for an unrepaired home (Level <= 0).
                if (basicObj.Model.Level <= 0) { return; }
                if (indicator != null) { return; }

                GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/GachaIndicator.prefab");
                if (prefab == null) { return; }

                GameObject obj = GameObject.Instantiate(prefab) as GameObject;
                if (obj == null) { return; }

                indicator = obj.GetComponent<FacilityIndicator>();
                indicator.Target = basicObj.gameObject;
                // Uses the gacha indicator prefab with a fixed offset from the target.
                indicator.PositionOffset = new Vector3(0.2f, 0.7f, 0f);
                indicator.Icon.SetActive(true);
            }
            public override void DestroyIndicator()
            {
                if (indicator != null) { GameObject.Destroy(indicator.gameObject); }
                // Clearing the field lets a later CreateIndicator build a new indicator.
                indicator = null;
            }
        }
        /// <summary>
        /// Trophy kind: a click opens SeveralRankUI. Its indicator icon shows whether rank rewards
        /// are waiting.
        /// </summary>
        public class BasicTrophy : BasicObjHelper
        {
            public BasicTrophy(BasicObj obj) : base(obj) { }

            public override string GetRepairMsgKey()
            {
                return string.Empty;
            }
            public override EventDelegate GetRepairInfoDelegate()
            {
                return null;
            }

            public override void SetInfo()
            {
                if (!IsUnlocked()) { return; }

                if (!User.Instance.IsVisiting)
                {
                    // When the result list exists, the flag is true if any entry is not Received;
                    // otherwise it falls back to SeveralRankHasNewSticker.
                    bool flag = User.Instance.SeveralRankResultInfoList != null ? User.Instance.SeveralRankResultInfoList.Count((x) => { return !x.Received; }) > 0 : User.Instance.SeveralRankHasNewSticker;
                    SetIndicator(flag);
                }
                else
                {
                    // While visiting, the indicator is still created but its icon stays hidden.
                    SetIndicator(false);
                }
            }
            public override int GetUnlockLevel()
            {
                FacilityData intParams = basicObj.Data;

                if (intParams.IntParams == null || intParams.IntParams.Count < 2) { return 0; }
                return intParams.IntParams[1];
            }
            public override bool IsUnlocked(bool showMsg = false)
            {
                int unlockLevel = GetUnlockLevel();
                if (unlockLevel <= 0) { return false; }

                if (User.Instance.Info.Level < unlockLevel)
                {
                    if (showMsg) { FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", new object[] { unlockLevel })); }
                    return false;
                }
                return true;
            }
            public override void OnClick()
            {
                UIManager.Instance.Open<SeveralRankUI>();
            }

            /// <summary>
            /// Creates the indicator on first use, then turns its icon on or off to match flag.
            /// </summary>
            private void SetIndicator(bool flag)
            {
                if (indicator == null) { CreateIndicator(); }
                if (indicator != null && indicator.Icon != null) { indicator.Icon.SetActive(flag); }
            }
            public override void CreateIndicator()
            {
                if (indicator != null) { return; }

                GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/TrophyIndicator.prefab");
                if (prefab == null) { return; }

                GameObject obj = GameObject.Instantiate(prefab) as GameObject;
                if (obj == null) { return; }

                indicator = obj.GetComponent<FacilityIndicator>();
                indicator.Target = basicObj.gameObject;
                // Starts hidden; SetIndicator decides whether the icon shows.
                indicator.Icon.SetActive(false);
            }
            public override void DestroyIndicator()
            {

            }
            public override void OnMenuDragOver(string itemId)
            {
                FloatingMenu menu = FloatingUI.Instance.menu;
                if (!menu.IsTarget(basicObj.ObjectId)) { return; }
            }
        }

        /// <summary>
        /// Set in Start from DataId; every per-kind call on this component goes through it.
        /// </summary>
        private BasicObjHelper helper;
        private Animator[] animators;

        /// <summary>
        /// True while the shared floating progress bar is showing this facility's repair, so
        /// countdown ticks update the bar only then.
        /// </summary>
        private bool isProgressShown = false;
        /// <summary>
        /// The shared FloatingUI progress bar, stored when ShowProgress opens it.
        /// </summary>
        private FloatingProgress progress;

        /// <summary>
        /// Repair animation instance, parented to this facility. Kept so it is created once and can
        /// be destroyed later.
        /// </summary>
        private GameObject repairObj = null;

        /// <summary>
        /// Child named HelpMelvator, looked up once and then cached.
        /// </summary>
        private Transform HelpMelvator;

        // Use this for initialization
        void Start()
        {
            // Chooses the helper by comparing DataId with the six facility ids in Define.
            if (DataId == Define.GachaId)
            {
                helper = new BasicGacha(this);
            }
            else if (DataId == Define.TrophyId)
            {
                helper = new BasicTrophy(this);
            }
            else if (DataId == Define.MineId)
            {
                helper = new BasicMine(this);
            }
            else if (DataId == Define.LaboratoryId)
            {
                helper = new BasicLaboratory(this);
            }
            else if (DataId == Define.MelvatorFactoryId)
            {
                helper = new BasicMelvatorHome(this);
            }
            else if (DataId == Define.MarketId)
            {
                helper = new BasicMarket(this);
            }

            // Runs as soon as the helper exists, because SetInfo calls into the helper.
            SetInfo();

            // Subscribes only when the facility is locked by level and unrepaired, with no repair
            // started. For example, unlock level 10, player level 8, Level 0 and ProducingAt 0
            // subscribe TryToFocus.
            if (User.Instance.Info.Level < helper.GetUnlockLevel() && Model.Level <= 0 && Model.ProducingAt <= 0L)
            {
                Melvator.GameEvent.GameEvent.Level += TryToFocus;
            }
        }

        /// <summary>
        /// Level-event handler: returns early until the facility is unlocked and still unrepaired,
        /// then starts the focus coroutine and unsubscribes.
        /// </summary>
        void TryToFocus(object sender, LevelEventArgs e)
        {
            // this == null uses Unity's overloaded comparison, which is true once the component
            // has been destroyed, so a stale subscription does nothing.
            if (this == null || Model == null || Model.Level > 0) { return; }
            if (Model.ProducingAt > 0L) { return; }
            // While still locked, the subscription stays in place for the next level event; it is
            // removed only after the focus coroutine starts.
            if (!helper.IsUnlocked(false)) { return; }

            StartCoroutine(TryToFocusCoroutine());
            Melvator.GameEvent.GameEvent.Level -= TryToFocus;
        }
        IEnumerator TryToFocusCoroutine()
        {
            // Checks every 0.5 seconds until no UI window is open, then shows the helper marker
            // and moves the main camera to this facility.
            while (UIManager.Instance.GetOpenUICount() > 0) { yield return new WaitForSeconds(0.5f); }

            SetHelpMelvator(!User.Instance.IsVisiting && helper.IsUnlocked(false) && Model.ProducingAt <= 0L);
            Melvator.UnityUtils.MainCamera.Instance.MoveTo(transform.position, 1.6f);
        }
        
        /// <summary>
        /// Refreshes the helper and the repair display. StopAllCoroutines first cancels any running
        /// countdown or focus coroutine on this component, so the countdown below is never started
        /// twice.
        /// </summary>
        public void SetInfo()
        {
            StopAllCoroutines();
            helper.SetInfo();

            // The HelpMelvator marker shows only on the player's own farm, for an unlocked
            // facility whose repair has not started.
            SetHelpMelvator(!User.Instance.IsVisiting && helper.IsUnlocked(false) && Model.ProducingAt <= 0L);

            // Level <= 0 with ProducingAt > 0 means a repair is running, so the countdown
            // restarts. At Level 0 with no repair started, any leftover repair animation is
            // removed.
            if (Model.Level <= 0 && Model.ProducingAt > 0L)
            {
                StartCoroutine(RepairProgressCoroutine());
            }
            else if (Model.Level == 0)
            {
                HideRepairAnim();
            }
        }

        public void SetHelpMelvator(bool isShow)
        {
            // Looks up the child only while it is not cached; when no such child exists the call
            // does nothing.
            if (HelpMelvator == null)
            {
                HelpMelvator = transform.FindChild("HelpMelvator");
            }

            if (HelpMelvator != null)
            {
                HelpMelvator.gameObject.SetActive(isShow);
            }
        }

        /// <summary>
        /// Public entry so other code can trigger the same handling as a tap on this facility.
        /// </summary>
        public void OnClickFromOther()
        {
            OnClick();
        }
        private void OnClick()
        {
            // Ignored while IsFloating or while visiting. In edit mode the base Facility click
            // runs instead of any facility logic.
            if (IsFloating || User.Instance.IsVisiting) { return; }

            if (Farm.Instance.EditModeMgr.IsOnEditMode()) { base.OnClick(); return; }
            PlaySoundByClick();

            // A locked facility shows its hint and stops. When unrepaired, a tap opens the repair
            // popup if no repair has started, or the progress bar if one is running; a repaired
            // facility hands the tap to its helper.
            if (!helper.IsUnlocked(true)) { return; }
            if (Model.Level <= 0)
            {
                if (Model.ProducingAt <= 0L)
                {
                    ShowRepairPopup();
                }
                else
                {
                    ShowProgress();
                }
            }
            else
            {
                helper.OnClick();
            }
        }
        /// <summary>
        /// Requires BuildTime &gt; 0 and at least one int parameter. The laboratory is paid in two
        /// materials; every other kind is paid with IntParams[0] of currency "10100000".
        /// </summary>
        private void ShowRepairPopup()
        {
            if (Data.BuildTime <= 0 || Data.IntParams == null || Data.IntParams.Count <= 0) { return; }

            string msgkey = helper.GetRepairMsgKey();
            EventDelegate infoCallback = helper.GetRepairInfoDelegate();

            if (DataId == Define.LaboratoryId)
            {
                if (Data.IntParams.Count < 4 ||
                    Data.StrParams == null || Data.StrParams.Count <= 0 ||
                    string.IsNullOrEmpty(Data.StrParams[0])) { return; }

                // StrParams[0] must hold exactly two comma-separated ids. Their counts come from
                // IntParams[2] and IntParams[3]; for example, "a, b" with IntParams {x, y, 5, 3}
                // means 5 of a and 3 of b.
                string[] ids = Data.StrParams[0].Trim().Split(',');
                if (ids.Length != 2) { return; }

                RepairUI ui = UIManager.Instance.Open<RepairUI>();
                if (ui == null) { return; }

                List<CountData> materials = new List<CountData>();
                for (int i = 0; i < ids.Length; i++)
                {
                    materials.Add(new CountData() { DataId = ids[i].Trim(), Count = Data.IntParams[i + 2] });
                }

                ui.ShowJewel(materials, Data.BuildTime, L.Get(msgkey), infoCallback != null, infoCallback);
                // The confirm button repairs directly when the player holds enough. Otherwise it
                // opens RepairByCash to buy the missing amount first.
                if (User.Instance.CheckMaterials(materials))
                {
                    ui.Callback = new EventDelegate(this.Repair);
                }
                else
                {
                    ui.Callback = new EventDelegate(this.RepairByCash);
                }
            }
            else
            {
                // A zero or negative price means no repair popup for this facility.
                if (Data.IntParams[0] <= 0) { return; }

                RepairUI ui = UIManager.Instance.Open<RepairUI>();
                if (ui == null) { return; }

                int cash = Data.IntParams[0];

                ui.Show(cash, Data.BuildTime, L.Get(msgkey), infoCallback != null, infoCallback);
                if (User.Instance.CheckCurrency("10100000", cash))
                {
                    ui.Callback = new EventDelegate(this.Repair);
                }
                else
                {
                    ui.Callback = new EventDelegate(this.RepairByCash);
                }
            }
        }
        /// <summary>
        /// Shows what is still missing and calls Repair after the purchase. For the laboratory,
        /// each material's shortfall is the required count minus the held count; for example,
        /// needing 5 and holding 2 gives 3. The laboratory branch reads the same StrParams and
        /// IntParams layout that ShowRepairPopup checks.
        /// </summary>
        private void RepairByCash()
        {
            BuyResourceUI ui = UIManager.Instance.Open<BuyResourceUI>();
            if (ui == null) { return; }

            if (DataId == Define.LaboratoryId)
            {
                Dictionary<string, int> materials = new Dictionary<string, int>();

                string[] ids = Data.StrParams[0].Trim().Split(',');
                for (int i = 0; i < ids.Length; i++)
                {
                    string id = ids[i].Trim();
                    materials[id] = Data.IntParams[i + 2] - User.Instance.GetItemCount(id);
                }

                ui.Show(materials, string.Empty, "TODO.RepairByCash");
                ui.SetInfo(Repair);
            }
            else
            {
                int cash = Data.IntParams[0];
                // For other kinds the shortfall is the price minus Info.GameMoney; for example,
                // 500 minus 320 gives 180.
                ui.Show("10100000", cash - (int)User.Instance.Info.GameMoney, "TODO.RepairByCash");
                ui.SetInfo(Repair);
            }
        }
        /// <summary>
        /// Sends the repair action. On success it reloads Model, which now carries the finish time
        /// in ProducingAt, and starts the countdown.
        /// </summary>
        private void Repair()
        {
            FacilityBasicRepairAction action = new FacilityBasicRepairAction(User.Instance.Context, ObjectId, DataId);
            action.GameObject = gameObject;

            // This local named helper is the ActionHelper and shadows the field, so the failure
            // handler reads the action's Response.
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(action);
            helper.StartCoroutine((response) =>
            {
                Model = User.Instance.Facility[ObjectId];
                StartCoroutine(RepairProgressCoroutine());
                return true;
            }, (response) =>
            {
                // A NotEnoughGameMoney result opens the purchase path and counts as handled; any
                // other failure returns false.
                if (helper.Response.Result == ResultType.NotEnoughGameMoney)
                {
                    RepairByCash();
                    return true;
                }
                return false;
            });
        }

        private void ShowRepairAnim()
        {
            if (repairObj != null) { return; }

            // The prefab path is built from DataId. The method does nothing if the prefab is
            // missing or an instance already exists.
            GameObject obj = Assets.Load<GameObject>(string.Format("facility/{0}_repair.prefab", DataId));
            if (obj == null) { return; }

            repairObj = GameObject.Instantiate(obj) as GameObject;
            if (repairObj == null) { return; }

            // Parented at local position zero, so the animation moves with the facility and is
            // destroyed with it.
            repairObj.transform.parent = transform;
            repairObj.transform.localPosition = Vector3.zero;
        }
        private void HideRepairAnim()
        {
            if (repairObj == null) { return; }

            GameObject.Destroy(repairObj);
            repairObj = null;
        }
        /// <summary>
        /// Shows the repair animation and hides the marker, then recomputes remains = ProducingAt
        /// minus now every second. For example, ProducingAt 1000 and now 940 give 60. At zero or
        /// below it calls RepairComplete(false) and exits; the loop also ends once Model.Level
        /// becomes positive.
        /// </summary>
        private IEnumerator RepairProgressCoroutine()
        {
            ShowRepairAnim();

            SetHelpMelvator(false);

            while (Model.Level <= 0)
            {
                long now = Timer.GetTimestamp();
                long remains = Model.ProducingAt - now;

                if (remains <= 0L)
                {
                    RepairComplete(false);
                    break;
                }

                ShowProgressTime((int)remains);

                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Opens the shared progress bar on this object. Instant completion leads to
        /// RepairComplete(true), and an interruption clears isProgressShown so countdown ticks stop
        /// updating the bar.
        /// </summary>
        private void ShowProgress()
        {
            progress = FloatingUI.Instance.progress;
            progress.Show(gameObject, L.Get("Repairing"));
            progress.OnInstantComplete = new EventDelegate(RepairInstantComplete);
            progress.SetInterruptCallback(HideProgress);

            isProgressShown = true;
            long now = Timer.GetTimestamp();
            ShowProgressTime((int)(Model.ProducingAt - now));
        }
        private void HideProgress()
        {
            isProgressShown = false;
        }

        private void ShowProgressTime(int remains)
        {
            if (isProgressShown)
            {
                // Value is the completed fraction; for example, BuildTime 300 with 60 seconds left
                // gives 0.8.
                progress.Value = 1f - (float)remains / (float)Data.BuildTime;
                progress.Time = remains;
            }
        }

        private void RepairInstantComplete()
        {
            RepairComplete(true);
        }

        private void RepairComplete(bool isInstant)
        {
            // Skips facilities already repaired, so the countdown and instant completion cannot
            // both complete the same repair.
            if (Model.Level >= 1) { return; }

            long remains = Model.ProducingAt - Timer.GetTimestamp();
            // Sends the remaining seconds along with the isInstant flag; remains can be zero or
            // negative when the countdown triggers the completion.
            FacilityBasicRepairCompleteAction action = new FacilityBasicRepairCompleteAction(User.Instance.Context, ObjectId, DataId, isInstant, (int)remains);
            action.GameObject = gameObject;

            ActionHelper<ResponseBase> actionHelper = new ActionHelper<ResponseBase>(action);
            // Both the success and failure handlers reset IsCashUsageAlerted. On success the model
            // is reloaded, the farm upgrades this facility, a dust effect plays and the helper
            // refreshes its state for the repaired level.
            actionHelper.StartCoroutine((response) =>
            {
                FarmUI.Instance.IsCashUsageAlerted = false;

                Model = User.Instance.Facility[ObjectId];
                Farm.Instance.UpgradeFacility(ObjectId);

                Melvator.Effect.Effect.Create("FacilityDustLarge.prefab", transform.position);

                helper.SetInfo();
                return true;
            }, (response) =>
            {
                FarmUI.Instance.IsCashUsageAlerted = false;
                return false;
            });
        }

        /// <summary>
        /// Passes the dropped menu item to the helper; only the mine acts on it.
        /// </summary>
        private void OnMenuDragOver(string itemId)
        {
            helper.OnMenuDragOver(itemId);
        }

        public void CreateIndicator()
        {
            helper.CreateIndicator();
        }
        public void DestroyIndicator()
        {
            helper.DestroyIndicator();
        }


    }
}
