/*
 * Runs a production facility on the farm. On start it collects its animators and a display anchor,
 * and spawns a floating list of finished goods. On a visited farm it sets a fixed state once;
 * otherwise it starts a coroutine that polls the queue every second. Clicks lead to edit mode,
 * construction progress, gathering a finished item, or the produce menu and slot. Produce, gather
 * and instant-complete each send a server action, then reload Model from User.Instance.Facility
 * and refresh the UI and local push notifications.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Melvator.GameEvent;
using Melvator.GameAction.Facility;
using Melvator.GameAction.GameUnit;
using Melvator.GameAction.Factory;
using Melvator.Sound;
using Melvator.Action;
using Melvator.Effect;
using Melvator.Schema;
using Melvator.Protocol;
using Melvator.Schema;
using Melvator.Response;
using Melvator.Data;
using Melvator.Model;
using Melvator.Module.BalanceChecker;
using Melvator.UI.FloatingUI;
using Melvator.UI.Tooltip;
using Melvator.Types;
using Melvator.Util;
using Melvator.UI.Screen;
using Melvator.UI.Large;
using Melvator.UI.Map;
using Melvator.UI.Medium;
using Melvator.UI.small;
using Melvator.Log;
using Melvator.UnityUtils;
using Melvator.Analytics;
using Melvator.Tutorial;
using Melvator.Schema.Common;

namespace Melvator.Farm
{
    /// <summary>
    /// 제조업 관련 시설물의 기본 동작을 구현한다.
    /// </summary>
    public class Factory : Facility
    {
        /// <summary>
        /// Name handed to StartCoroutine. It must match the Producing method's name, because the
        /// string overload finds the coroutine by name on this MonoBehaviour.
        /// </summary>
        private const string CoroutineProducing = "Producing";

        /// <summary>
        /// Filled in Start from every child animator, but the State setter only drives those whose
        /// names start with the two prefixes it checks.
        /// </summary>
        private Animator[] animators;
        private UI.FloatingUI.FloatingProductList listUI;
        /// <summary>
        /// Item id hovered in the produce menu, passed to slot.Refresh as a preview. It is cleared
        /// on drag out and drag end.
        /// </summary>
        private string previewId = null;
        /// <summary>
        /// Set by CheckAndShowPopup so that OnLastUseOk can start the same item once the user
        /// confirms.
        /// </summary>
        private string produceItemId = default(string);
        /// <summary>
        /// Filled by CheckWillRemain with the material that would run out, then shown by
        /// ShowLastUse.
        /// </summary>
        private string vegetableIdNoRemain;
        /// <summary>
        /// Anchor for the floating list and the gather effect: a child named Plate, or this
        /// transform when there is none.
        /// </summary>
        private UnityEngine.Transform plate;
        /// <summary>
        /// Raised for one second by FloatingMessageTimer so that repeated failed gathers don't
        /// stack storage-full messages.
        /// </summary>
        bool isFloatingMessage = false;
        /// <summary>
        /// Last state applied to the animators. The setter compares against this field, not the
        /// model-derived getter, so clips restart only on a change.
        /// </summary>
        private FacilityState state;


        /// <summary>
        /// Reading gives the state the model computes for the current user. Writing only changes
        /// which animation plays.
        /// </summary>
        public new FacilityState State
        {
            get => Model.GetFactoryState(User.Instance);
            set
            {
                // SetInfo resets the field to Disabled, so the next InProgress or Complete
                // assignment after it always replays a clip.
                if (state == value)
                    return;

                state = value;
                if (animators == null || animators.Length == 0)
                    return;

                // The clip name is built from DataId: Produce_ plus the id while producing, and
                // Wait_ plus the id for every other state.
                string anim = string.Empty;
                switch (value)
                {
                    case FacilityState.InProgress:
                        anim = string.Format("Produce_{0}", DataId);
                        break;
                    default:
                        anim = string.Format("Wait_{0}", DataId);
                        break;
                }

                foreach (Animator a in animators)
                {
                    if (a != null)
                    {
                        if (a.name.StartsWith("Facilities") || a.name.StartsWith("melvator"))
                        {
                            // Layer -1 lets the animator find the state's layer, and a fixed time
                            // of 0 restarts the clip from its beginning.
                            a.PlayInFixedTime(anim, -1, 0f);
                        }
                    }
                }
            }
        }

        void Start()
        {
            animators = gameObject.GetComponentsInChildren<Animator>();

            plate = transform.FindChild("Plate");
            if (plate == null)
                plate = transform;

            // One list copy is created per facility; OnDestroy destroys it along with the
            // facility.
            UnityEngine.GameObject product = Assets.Load<UnityEngine.GameObject>("UI/Prefab/UI/FloatingProductList.prefab");
            UnityEngine.GameObject obj = UnityEngine.Object.Instantiate(product) as UnityEngine.GameObject;
            listUI = obj.GetComponent<UI.FloatingUI.FloatingProductList>();
            listUI.Show(plate.gameObject);

            // Must come after listUI is assigned, because the Producing coroutine started by
            // SetInfo refreshes listUI straight away.
            SetInfo();
        }

        /// <summary>
        /// 정보 표시
        /// </summary>
        public void SetInfo()
        {
            // Resets the cached animation state and the message throttle so the state assignments
            // that follow replay their clip.
            state = FacilityState.Disabled;
            isFloatingMessage = false;

            // When construction is idle, drops any working box and mirrors the idle build state.
            if (Model.GetBuildState() == FacilityState.Idle)
            {
                if (workingBox != null)
                    workingBox = null;
                BuildState = FacilityState.Idle;
            }

            // On a visited farm nothing polls. The state is derived once from how many queued
            // items are done, and the indicator is removed.
            if (User.Instance.IsVisiting)
            {
                StopAllCoroutines();
                int remains;
                int completeCount = Model.GetCompletedCount(User.Instance, out remains);
                int totalCount = Model.Producing.Count;
                // Example: 2 of 3 done gives InProgress; 3 of 3, or 0 of 0 for an empty queue,
                // gives Complete.
                State = completeCount < totalCount ? FacilityState.InProgress : FacilityState.Complete;

                if (null != Indicator)
                    Destroy(Indicator.gameObject);
            }
            else
            {
                // Producing then updates the slot, the list and State every second until the whole
                // queue is complete.
                StartCoroutine(CoroutineProducing);
            }
        }

        void OnDestroy()
        {
            if (null != listUI)
                Destroy(listUI.gameObject);
        }

        /// <summary>
        /// Public entry point that runs the same click handling as a direct click.
        /// </summary>
        public void OnClickFromSRareDeco()
        {
            OnClick();
        }

        /// <summary>
        /// Checks in order: ignore while a purchase awaits the server, defer to the base class in
        /// edit mode, and ignore while floating. It then plays the click sound, and visitors stop
        /// there.
        /// </summary>
        void OnClick()
        {
            if (waitServerBuy)
            {
                return;
            }

            if (Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                base.OnClick();
                return;
            }
            else if (IsFloating)
            {
                return;
            }


            PlaySoundByClick();

            if (User.Instance.IsVisiting)
            {
                return;
            }

            // Unfinished construction takes priority over production: the camera moves, then a
            // finished build is activated or the progress is shown.
            if (BuildState != FacilityState.Idle)
            {
                MainCamera.Instance.MoveCamera(gameObject.transform.position, FloatingType.Menu);

                if (BuildState == FacilityState.Complete)
                {
                    Activate();
                }
                else if (BuildState == FacilityState.InProgress)
                {
                    ShowProgress();
                }
                return;
            }

            // This local shadows the field of the same name and is read fresh from the model, not
            // from the animation cache.
            FacilityState state = Model.GetFactoryState(User.Instance);

            switch (state)
            {
            // 생산품 수령
            case FacilityState.Complete:
                MainCamera.Instance.IsGather = true;
                Gather();
                break;

            // 생산메뉴 표시
            default:
                // Any state other than Complete opens the produce menu and slot, and refreshes the
                // finished-goods list.
                MainCamera.Instance.IsGather = false;
                ShowProduceMenu();
                ShowSlot();

                if (null != listUI)
                    listUI.Refresh();

                break;
            }
        }

        /// <summary>
        /// 메뉴에 마우스가 생산 항목 위로 들어오는 이벤트
        /// </summary>
        private void OnMenuDragOver(string itemId)
        {
            // The floating menu is a shared singleton, so hover events only count when the menu is
            // currently targeting this facility.
            UI.FloatingUI.FloatingMenu menu = UI.FloatingUI.FloatingUI.Instance.menu;
            if (!menu.IsTarget(ObjectId))
                return;

            previewId = itemId;

            if (HasFloatingUI)
                UI.FloatingUI.FloatingUI.Instance.slot.Refresh(previewId);
        }

        /// <summary>
        /// 메뉴를 떠난 경우
        /// </summary>
        private void OnMenuDragOut(string itemId)
        {
            UI.FloatingUI.FloatingMenu menu = UI.FloatingUI.FloatingUI.Instance.menu;
            if (!menu.IsTarget(ObjectId))
                return;

            previewId = null;

            if (HasFloatingUI)
                UI.FloatingUI.FloatingUI.Instance.slot.Refresh(previewId);
        }

        /// <summary>
        /// 메뉴 드래그가 끝난 경우
        /// </summary>
        /// <remarks>
        /// 메뉴 갱신 -> 생산 시작 -> 슬롯 갱신
        /// </remarks>
        private void OnMenuDragEnd(string itemId)
        {
            // Drops are ignored unless this facility owns the slot and the shared menu targets it.
            if (!HasFloatingUI)
                return;

            UI.FloatingUI.FloatingMenu menu = UI.FloatingUI.FloatingUI.Instance.menu;
            if (!menu.IsTarget(ObjectId))
                return;

            previewId = null;

            // Production starts at once only if every check passes. Otherwise a purchase or
            // last-use popup may start it later through Produce or OnLastUseOk.
            if (CheckAndShowPopup(itemId))
                StartCoroutine(StartProduce(itemId));
        }

        /// <summary>
        /// 생산 메뉴를 표시한다.
        /// </summary>
        private void ShowProduceMenu()
        {
            // Lists items whose FacilityId index matches this facility, sorted by unlock level and
            // then by id. For example, levels 3, 1 and 1 with ids B, C and A end up as A, C, B.
            var store = ConstData.Instance.Item;
            List<string> items = store.FindIndex("FacilityId", DataId);
            items.Sort((x, y) => store[x].UnlockLevel == store[y].UnlockLevel ? store[x].Id.CompareTo(store[y].Id) : store[x].UnlockLevel.CompareTo(store[y].UnlockLevel));

            UI.FloatingUI.FloatingUI.Instance.menu.Show(this, ObjectId, items);
        }

        /// <summary>
        /// 슬롯을 표시한다.
        /// </summary>
        private void ShowSlot()
        {
            // Marks the shared slot as owned by this facility; HideSlot and the Producing loop
            // read this flag.
            HasFloatingUI = true;

            FloatingSlot slot = UI.FloatingUI.FloatingUI.Instance.slot;
            slot.Show(gameObject, ObjectId);

            // Instant complete is wired only when no first-item produce request is pending;
            // ServerReadyCallback wires it once the server answers.
            if (!waitServerProduce)
                slot.OnInstantComplete = new EventDelegate(OnInstantComplete);

            // An empty queue shows zero time and an empty bar; otherwise the current item's
            // remaining time drives both.
            if (Model.Producing.Count == 0)
            {
                slot.Time = 0;
                slot.progressbar.value = 0;
            }
            else
            {
                ItemData data;
                if (ConstData.Instance.Item.TryGetValue(Model.Producing[0], out data))
                {
                    int remains = 0;
                    Model.GetCompletedCount(User.Instance, out remains);
                    slot.Time = remains;
                    SlotItemProgressBarUpdate(remains);
                }
            }

            // When the slot is interrupted, HideSlot runs and releases ownership.
            slot.SetInterruptCallback(HideSlot);
        }

        /// <summary>
        /// 슬롯을 숨긴다.
        /// </summary>
        private void HideSlot()
        {
            // Returns early when this facility doesn't own the slot, so the shared slot isn't
            // hidden from another facility.
            if (!HasFloatingUI)
                return;
            HasFloatingUI = false;
            UI.FloatingUI.FloatingUI.Instance.slot.Hide();
        }

        // 실제 생산 가능여부를 확인하고, 불가능시 팝업 표시
        /// <summary>
        /// 생산가능여부 확인 및 팝업 표시
        /// </summary>
        private bool CheckAndShowPopup(string itemId)
        {

            // Returns true only when production can start now. Busy construction, a full queue or
            // an unknown item return false, and so do missing materials and a last-use warning
            // after opening their popup.
            if (BuildState != FacilityState.Idle)
            {
                return false;
            }

            int count = Model.GetCompletedCount(User.Instance);
            // Example: 5 queued with 2 completed leaves 3 that occupy slots.
            int producingTotalCount = Model.Producing.Count - count; // 이전 아이템이 완료되었는지 여부를 제외하기 위해 총 완료된 아이템 수를 빼줌.

            // Upgrades can add slots: a base of 3 plus an IncreaseSlot effect of 1 allows 4 items
            // in production.
            int slotCount = Model.SlotCount;
            if (Model.UpgradeInfo != null)
                slotCount += Model.UpgradeInfo.GetUpgradeEffect(FacilityUpgradeType.IncreaseSlot);

            // The queue counts as full only when the occupied slots reach capacity and no
            // disposable slot is left.
            if (producingTotalCount >= slotCount && Model.DisposableSlotCount <= 0)
            {
                UI.Screen.FloatingMessage.Create(ResultType.NotEnoughCapacity);
                return false;
            }

            ItemData data;
            if (!ConstData.Instance.Item.TryGetValue(itemId, out data))
            {
                UI.Screen.FloatingMessage.Create(ResultType.NotExistsData);
                return false;
            }

            if (!User.Instance.CheckMaterials(data.Materials))
            {
                // Records the shortfall per material, looking in the currency table first and in
                // item counts otherwise. Needing 5 while holding 2 records 3.
                Dictionary<string, int> missing = new Dictionary<string, int>();
                foreach (var m in data.Materials)
                {
                    if (ConstData.Instance.Currency.ContainsKey(m.DataId))
                    {
                        int amount = User.Instance.GetCurrency(m.DataId);
                        if (amount < m.Count)
                            missing.Add(m.DataId, m.Count - amount);
                    }
                    else
                    {
                        int amount = User.Instance.GetItemCount(m.DataId);
                        if (amount < m.Count)
                            missing.Add(m.DataId, m.Count - amount);
                    }
                }
                // A shortfall in exactly this one id opens the money purchase UI, and any other
                // mix opens the resource purchase UI. Both are handed Produce and the item id as
                // their success callback.
                if (missing.Count == 1 && missing.ContainsKey("10100000"))
                {
                    UI.Medium.BuyGameMoneyUI buyGameMoneyUI = UI.UIManager.Instance.Open<UI.Medium.BuyGameMoneyUI>();
                    if (buyGameMoneyUI != null)
                    {
                        buyGameMoneyUI.SetSuccessCallback(new BuyGameMoneyUI.DelegateCallbackStrParam(Produce), itemId);
                        buyGameMoneyUI.Show(missing, string.Format("Produce.{0}", itemId));
                    }
                }
                else
                {
                    UI.small.BuyResourceUI buyResourceUI = UI.UIManager.Instance.Open<UI.small.BuyResourceUI>();
                    if (buyResourceUI != null)
                    {
                        buyResourceUI.SetInfo(itemId, Produce);
                        buyResourceUI.Show(missing);
                    }
                }
                return false;
            }
            // Saved before the last-use check so the confirmation can resume with this item.
            produceItemId = itemId;
            vegetableIdNoRemain = string.Empty;

            // If a material would be used up, asks for confirmation first; OnLastUseOk then starts
            // production.
            if (!User.Instance.CheckWillRemain(data.Materials, true, out vegetableIdNoRemain))
            {
                CommonHelper.ShowLastUse(vegetableIdNoRemain, new EventDelegate(OnLastUseOk));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Callback target for the purchase popups; it starts production without running
        /// CheckAndShowPopup again.
        /// </summary>
        public void Produce(string itemId)
        {
            StartCoroutine(StartProduce(itemId));
        }

        /// <summary>
        /// Runs after the last-use confirmation and produces the item saved in produceItemId.
        /// </summary>
        public void OnLastUseOk()
        {
            StartCoroutine(StartProduce(produceItemId));
        }

        /// <summary>
        /// True while the produce request for a previously empty queue awaits the server; while it
        /// is set, ShowSlot doesn't attach instant complete.
        /// </summary>
        private bool waitServerProduce = false;

        /// <summary>
        /// 생산을 시작한다.
        /// </summary>
        private IEnumerator StartProduce(string itemId)
        {
            var data = ConstData.Instance.Item[itemId];
            // Material spending is triggered at this object before the produce request is sent.
            UI.Screen.DropItem.SpendMaterials(data.Materials, gameObject);
            // 슬롯이 비어있었으면 서버 응답을 기다린 뒤 즉시완료를 활성화한다.
            if (Model.Producing.Count == 0)
            {
                waitServerProduce = true;
            }

            // Wraps the produce action; the third argument is true only when the tutorial is not
            // enabled.
            Melvator.Action.ActionHelper<ResponseBase> helper = new Melvator.Action.ActionHelper<ResponseBase>(new FactoryProduceAction(User.Instance.Context, ObjectId, itemId) { GameObject = gameObject }, false, !Melvator.Tutorial.Tutorial.Instance.IsEnable());

            if (waitServerProduce)
            {
                helper.ServerCallback = ServerReadyCallback;
            }

            // On success, reloads the model, redraws the menu and slot, schedules a completion
            // push and restarts polling.
            yield return helper.StartCoroutine((response) =>
            {
                Model = User.Instance.Facility[ObjectId];
                ShowProduceMenu();
                ShowSlot();

                int maxRemains = 0;
                int remains = 0;
                int completeCount = Model.GetCompletedCount(User.Instance, out remains);
                // With more than one item pending, maxRemains is the current item's remaining time
                // plus the items after it, leaving out the last one. With 4 queued, 1 done and 30
                // s left, Skip(2).Take(1) adds index 2's time to 30.
                if (Model.Producing.Count - completeCount > 1)
                {
                    maxRemains = remains + Model.Producing.Skip(completeCount + 1).Take(Model.Producing.Count - completeCount - 2).Sum(x => Model.CalcProductionTime(User.Instance, x));
                }
                // 푸쉬 알림 등록
                if (GameSettings.IsNoticeFactoryItem && Data.Track != FactoryTrackType.Second)
                    LocalPushNotification.ScheduleProductionComplete(itemId, ObjectId, maxRemains);

                // Restarts polling so the slot and list follow the new item.
                StartCoroutine(CoroutineProducing);
                return true;
            }, (response) =>
            {
                UI.Screen.FloatingMessage.Create(helper.Response.Result, gameObject);
                return false;
            });
        }
        /// <summary>
        /// Runs when the server answers a produce or instant-complete request. On success it clears
        /// the pending flag and, if this facility still owns the slot and has items queued,
        /// attaches instant complete.
        /// </summary>
        private void ServerReadyCallback(ResponseBase response)
        {
            if (response.IsError())
            {
                return;
            }

            waitServerProduce = false;

            if (HasFloatingUI && Model.Producing.Count > 0)
            {
                var slot = UI.FloatingUI.FloatingUI.Instance.slot;
                slot.OnInstantComplete = new EventDelegate(OnInstantComplete);
            }
        }

        /// <summary>
        /// 생산에 알맞게 슬롯, 아이템을 갱신한다.
        /// </summary>
        private IEnumerator Producing()
        {
            // Polls once per second, pushing the remaining time to the owned slot and redrawing
            // slot and list when the completed count changes. It stops after setting Complete.
            listUI.Refresh(Model.GetCompletedItems(User.Instance));

            // Starts at 0, so nothing is redrawn on the first pass unless at least one item is
            // already done.
            int prevCompletedCount = 0;
            while (true)
            {
                int remains = 0;
                int completedCount = Model.GetCompletedCount(User.Instance, out remains);

                if (HasFloatingUI)
                {
                    UI.FloatingUI.FloatingUI.Instance.slot.Time = remains;
                    SlotItemProgressBarUpdate(remains);

                    if (prevCompletedCount != completedCount)
                        UI.FloatingUI.FloatingUI.Instance.slot.Refresh(previewId);
                }

                if (prevCompletedCount != completedCount)
                    listUI.Refresh(Model.GetCompletedItems(User.Instance));

                prevCompletedCount = completedCount;

                int totalCount = Model.Producing.Count;
                // The loop ends once every queued item is complete, an empty queue included.
                if (completedCount < totalCount)
                {
                    State = FacilityState.InProgress;
                    yield return new WaitForSeconds(1.0f);
                }
                else
                {
                    State = FacilityState.Complete;
                    break;
                }
            }
        }

        /// <summary>
        /// 제조업 시설물의 생산물을 수령한다.
        /// </summary>
        private void Gather()
        {
            // Gathering runs as a coroutine because it waits for the server reply.
            StartCoroutine(OnGather());
        }

        private IEnumerator OnGather()
        {
            if (Model.Producing.Count == 0)
                yield break;

            string itemId = Model.Producing[0];
            if (string.IsNullOrEmpty(itemId))
                yield break;

            ItemData itemData = ConstData.Instance.Item[itemId];
            if (itemData == null)
            {
                Melvator.Log.Logger.Instance.LogErrorFormat("OnGather ItemData is Null itemId:{0} producing:{1}", itemId, Model.Producing.Count);
                yield break;
            }

            // Livestock feed yields 3 per gather and anything else 1; the storage check uses this
            // count.
            int earnCount = itemData.Type == ItemType.LivestockFeed ? 3 : 1;
            string capacityFullWarehouseId = string.Empty;
            if (!User.Instance.CheckEarnItem(itemId, earnCount, out capacityFullWarehouseId, true))
            {
                // Storage full: a warehouse at or below the configured level (default 2), other
                // than the special storage, gets the expansion popup. Otherwise a throttled
                // message shows and the produce menu and slot open.
                int expandPopupWarehouseMaxLevel = SettingData.GetSettingValueAsInteger("ExpandPopupWarehouseMaxLevel", 2);
                if (!string.IsNullOrEmpty(capacityFullWarehouseId) && User.Instance.Warehouse.ContainsKey(capacityFullWarehouseId) && User.Instance.Warehouse[capacityFullWarehouseId].Level <= expandPopupWarehouseMaxLevel && capacityFullWarehouseId != Define.SpecialStorageId)
                    CommonHelper.ShowStorageExpansion(capacityFullWarehouseId);
                else
                {
                    if (!isFloatingMessage)
                    {
                        if (!string.IsNullOrEmpty(capacityFullWarehouseId) && capacityFullWarehouseId == Define.SpecialStorageId)
                            UI.Screen.FloatingMessage.Create(L.Get("FloatingMsg.SpecialStorageFull"), gameObject);
                        else
                            UI.Screen.FloatingMessage.Create(ResultType.FullStorage, gameObject);
                        StartCoroutine(FloatingMessageTimer());
                    }

                    ShowProduceMenu();
                    ShowSlot();
                }

                yield break;
            }

            // Only the first finished item is gathered per call; the success callback refreshes
            // the list, plays the effect and reschedules pushes.
            Melvator.Action.ActionHelper<ResponseObjectId> helper = new Melvator.Action.ActionHelper<ResponseObjectId>(new FactoryGatherAction(User.Instance.Context, ObjectId) { GameObject = gameObject }, false, false);
            yield return helper.StartCoroutine((response) =>
            {
                Model = User.Instance.Facility[ObjectId];
                GameEvent.GameEvent.OnFacilityGather(gameObject, new FacilityEventArgs(DataId, Col, Row, IsRotate));
                listUI.Refresh(Model.GetCompletedItems(User.Instance));

                Melvator.Effect.UIEffect.Create("FactoryGather", plate.gameObject);
                RemovePush();
                return true;
            }, (response) =>
            {
                // A storage-full reply shows the throttled message and is reported as handled. If
                // a message is already showing, the menu and slot open instead and the failure
                // stands.
                if (helper.Response.Result == ResultType.FullStorage)
                {
                    if (!isFloatingMessage)
                    {
                        if (!string.IsNullOrEmpty(response.CapacityFullWarehouseId) && response.CapacityFullWarehouseId == Define.SpecialStorageId)
                            UI.Screen.FloatingMessage.Create(L.Get("FloatingMsg.SpecialStorageFull"), gameObject);
                        else
                            UI.Screen.FloatingMessage.Create(ResultType.FullStorage, gameObject);
                        StartCoroutine(FloatingMessageTimer());
                        return true;
                    }
                    ShowProduceMenu();
                    ShowSlot();
                }
                return false;
            });
        }
        IEnumerator FloatingMessageTimer()
        {
            // Blocks further storage-full messages for one second.
            isFloatingMessage = true;
            yield return new WaitForSeconds(1.0f);
            isFloatingMessage = false;
        }

        /// <summary>
        /// 골드로 즉시완료 시도시 호출됨.
        /// </summary>
        private void OnInstantComplete()
        {
            // The price comes from the current item's remaining time. Elapsed time is now minus
            // its start stamp, so a 600 s item started 200 s ago leaves 400 s for TimeToCashValue.
            long curTime = Util.Timer.GetTimestamp();
            FacilityModel model = User.Instance.Facility[ObjectId];
            int completedCount = Model.GetCompletedCount(User.Instance);
            // Nothing to finish when no item with a start stamp is left incomplete.
            if (model.ProducingFactoryAt.Count <= completedCount)
                return;
            int requiredTime = (int)(curTime - model.ProducingFactoryAt[completedCount]);
            string itemId = model.Producing[completedCount];
            ItemData data = ConstData.Instance.Item[itemId];
            int remainTime = model.CalcProductionTime(User.Instance, itemId) - requiredTime;
            int producingPrice = Util.Calculator.TimeToCashValue(remainTime);

            // With double-click confirmation on, the first paid attempt only shows an alert and
            // sets the flag; the next attempt goes ahead.
            if (producingPrice > 0 && GameSettings.IsDoubleClickToUseCash && !FarmUI.Instance.IsCashUsageAlerted)
            {
                UI.Screen.FloatingMessage.Create(L.Get("BuyAlert"), FloatingUI.Instance.slot.slots[0].gameObject);
                FarmUI.Instance.IsCashUsageAlerted = true;
                return;
            }

            // If the balance in this currency is too low, opens the cash shop and clears the alert
            // flag.
            if (!User.Instance.CheckCurrency("10200000", producingPrice))
            {
                CashShopUI.OpenCashShop(null, "factory_instant_complete");
                FarmUI.Instance.IsCashUsageAlerted = false;
                return;
            }

            // Hides the complete button while the request is in flight; ServerReadyCallback wires
            // the handler again afterwards.
            FloatingUI.Instance.slot.btnComplete.gameObject.SetActive(false);

            StartCoroutine(InstantComplete());
        }

        /// <summary>
        /// 즉시완료를 시도한다.
        /// </summary>
        private IEnumerator InstantComplete()
        {
            if (Model.Producing.Count == 0)
                yield break;

            // Used only for the analytics record after success.
            string itemId = Model.Producing[0];

            int remains = 0;
            Model.GetCompletedCount(User.Instance, out remains);
            // Sends the remaining time of the current item, as computed locally, with the request.
            Melvator.Action.ActionHelper<ResponseBase> helper = new Melvator.Action.ActionHelper<ResponseBase>(new FactoryInstanceCompleteAction(User.Instance.Context, ObjectId, remains) { GameObject = gameObject }, false, false);
            helper.ServerCallback = ServerReadyCallback;
            yield return helper.StartCoroutine((response) =>
            {
                FarmUI.Instance.IsCashUsageAlerted = false;
                Model = User.Instance.Facility[ObjectId];
                listUI.Refresh(Model.GetCompletedItems(User.Instance));
                Melvator.Effect.UIEffect.Create("FactoryGather", gameObject);
                FloatingUI.Instance.slot.Refresh(previewId);

                // 기존의 푸쉬 알림을 취소하고, 새로 배치
                RemovePush();
                Analytics.Logger.CashUsage.Common("instant_complete", itemId, response.SpendCash);

                SoundManager.Instance.PlaySound("spend_currency.ogg", Sound.SoundType.E_EFFECT_TYPE);

                return true;
            }, (response) =>
            {
                // Clears the alert flag on failure too, so the next attempt shows the alert again.
                FarmUI.Instance.IsCashUsageAlerted = false;
                return false;
            });
        }

        /// <summary>
        /// 생산중이 아닌 시설물의 상태를 체크한다.
        /// </summary>
        private IEnumerator CheckRest()
        {
            // Every 30 seconds raises the facility rest event while the queue is empty, until the
            // coroutine is stopped.
            const float TimeInterval = 30.0f;
            while (true)
            {
                yield return new WaitForSeconds(TimeInterval);
                if (Model.Producing.Count == 0)
                    GameEvent.GameEvent.OnFacilityRest(gameObject, new FacilityEventArgs(DataId, Col, Row, IsRotate));
            }
        }

        /// <summary>
        /// Sets the bar to the share of the current item's time already spent: 30 s left of 120 s
        /// gives 0.75.
        /// </summary>
        public void SlotItemProgressBarUpdate(int remains)
        {
            int completedCount = Model.GetCompletedCount(User.Instance);
            // 모두 완료된 경우
            if (Model.Producing.Count <= completedCount)
                return;

            UIProgressBar progressBar = UI.FloatingUI.FloatingUI.Instance.slot.progressbar;
            string id = Model.Producing[completedCount];
            int total = Model.CalcProductionTime(User.Instance, id);
            progressBar.value = 1.0f - ((float)remains / (float)total);
        }

        /// <summary>
        /// Clears this facility's completion pushes and schedules one per pending item, returning
        /// early when all are done. remains starts as the current item's remaining time minus its
        /// full time, and each item's time is added after it is scheduled.
        /// </summary>
        private void RemovePush()
        {
            LocalPushNotification.RemoveProductionComplete(ObjectId);
            int remains = 0;
            int completedCount = 0;

            if (Model.Producing.Count > 0)
            {
                int onlyRemainsCount = 0;
                completedCount = Model.GetCompletedCount(User.Instance, out onlyRemainsCount);

                if (completedCount >= Model.Producing.Count)
                    return;

                string id = Model.Producing[completedCount];
                int total = Model.CalcProductionTime(User.Instance, id);
                remains = onlyRemainsCount - total;
            }

            // Example: the current item lasts 100 s with 40 s left, and the next lasts 60 s. The
            // current item is scheduled at -60 and the next at 40.
            foreach (string itemId in Model.Producing.Skip(completedCount))
            {
                LocalPushNotification.ScheduleProductionComplete(itemId, ObjectId, remains);
                remains += Model.CalcProductionTime(User.Instance, itemId);
            }
        }
    }
}
