/*
 * Connects one placeable farm object's server model and table data to its scene transform, and
 * runs its whole life: lifting, dragging, landing, buying, building, activating and storing. Init
 * chooses one of three starting states: an unbought preview that follows the pointer, a stored
 * item being placed again, or an object already standing at its model cell. A long press in
 * OnPress starts Floating, then Dragging, which tracks the pointer in floatingCol/floatingRow and
 * tints the object by landability. Land then starts a move (LandAsync), asks to buy (ContinueBuy →
 * FacilityBuyAsync), discards the object or sends it back to its committed cell. Server requests
 * run as ActionHelper coroutines whose success handlers reload Model from User.Instance.Facility,
 * and the edit-mode methods share the StaticObjects selection list.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Melvator.Util;
using Melvator.Data;
using Melvator.Model;
using Melvator.Types;
using System.Collections.Generic;

namespace Melvator.Farm
{
    public class Facility : MonoBehaviour
    {
        /// <summary>
        /// Seconds used twice: CheckDurationTimeForPopup waits this long, and OpenPopup refuses to
        /// open until this long has passed since startTimeOfHOTween. A quick press therefore first
        /// sets openPopupState and opens the popup on the delayed retry.
        /// </summary>
        private static readonly float intervalTimeForPopup = 0.2f;
        /// <summary>
        /// Passed to the string overload of StartCoroutine, so it must match the coroutine method
        /// name exactly; renaming OnDraggingEditCoroutine without updating this string stops edit
        /// dragging from starting.
        /// </summary>
        private readonly string OnDraggingEditCoroutineStr = "OnDraggingEditCoroutine";
        /// <summary>
        /// Name of the CheckDraggingEditState coroutine, started by string from
        /// OnDraggingEditCoroutine; it must stay in step with that method's name.
        /// </summary>
        private readonly string CheckDraggingEditStateStr = "CheckDraggingEditState";

        /// <summary>
        /// Direction the edit-mode line selection currently runs in. SelectLine switches between
        /// Row and Col, RotatePositionAll swaps them, and None means no line has been chosen yet,
        /// which makes IsLining count neighbours in any direction.
        /// </summary>
        public enum SelectType
        {
            None,
            Row,
            Col
        }
        /// <summary>
        /// Set by SelectLine, RotatePositionAll and OnDraggingFloorEditStart, and read by IsLining
        /// to choose which neighbour counts as adjacent.
        /// </summary>
        public SelectType selectType;

        //Floating pos (Col, Row) 가운데
        public int floatingCol;
        /// <summary>
        /// floatingCol and floatingRow hold the cell where the object is shown while floating,
        /// apart from Col/Row, which are the model's committed cell. During a drag loop they hold
        /// the cell under the pointer; when the loop ends the grab offset is added back, so they
        /// name the object's own anchor cell again.
        /// </summary>
        public int floatingRow;
        /// <summary>
        /// Rotation taken when the object is lifted; Land restores it when the object goes back to
        /// its committed cell.
        /// </summary>
        public bool prevRotate; //뒤집기 이전의 상태
        /// <summary>
        /// At most one construction effect lives under this transform: the BuildState setter
        /// destroys the old one before making a new one, and the Idle branch removes it after a
        /// delay.
        /// </summary>
        public GameObject workingBox; // 건설중일때 보이는 상자
        /// <summary>
        /// Stays null for Field and Melvator types that are not batched, and for a Deco that is not
        /// loaded yet; every colour method checks for null and does nothing then.
        /// </summary>
        protected ColorObject color;
        /// <summary>
        /// Time.time taken when a press begins; OpenPopup compares against it to tell a tap from a
        /// hold.
        /// </summary>
        private float startTimeOfHOTween; // HOTween 시작한 Tick 시각
        /// <summary>
        /// Set by OpenPopup when it is called too early; CheckDurationTimeForPopup opens the popup
        /// after its wait only if this is set.
        /// </summary>
        private bool openPopupState;

        // 이동 중에 클릭했는지
        public bool IsMoving = false;

        // 서버 구매 과정 대기중 여부
        protected bool waitServerBuy = false;

        /// <summary>
        /// Set by Store before the server call and cleared at the end of RemoveFacility, or just
        /// before sending a landmark back; Land returns at once while it is true, so a drag release
        /// cannot land an object that is being stored.
        /// </summary>
        public bool IsDuringstore = false; // 보관 중에 착륙 방지
        /// <summary>
        /// One-shot callback: run once after a successful store (RemoveFacility) or land
        /// (LandAsync) and then cleared, so a second SetCallback replaces any callback not yet run.
        /// </summary>
        private EventDelegate storeOrLandCallback;

        /// <summary>
        /// Set when Land sends an unbought object to the purchase dialog, and cleared after
        /// FacilityBuyAsync's request finishes, whatever its outcome.
        /// </summary>
        public bool isTryingBuy = false; // 구입 진행 중에 체크
        public bool isReuseObject;
        /// <summary>
        /// Loop flag for OnDraggingEditCoroutine; cleared by CheckDraggingEditState on mouse
        /// release.
        /// </summary>
        private bool isDraggingEdit;

        /// <summary>
        /// Server object id. It is empty for an unbought preview, and Init uses that to choose
        /// preview mode; FacilityBuyAsync sets it from the buy response.
        /// </summary>
        public string ObjectId { get; protected set; }

        /// <summary>
        /// 데이터 테이블 Id
        /// </summary>
        public string DataId { get; protected set; }

        /// <summary>
        /// facility Model 데이터
        /// </summary>
        public FacilityModel Model { get; set; }

        /// <summary>
        /// ConstData.Facility의 Data 정보
        /// </summary>
        public FacilityData Data { get; protected set; }

        /// <summary>
        /// Drag&drop 중
        /// </summary>
        public bool IsFloating { get; set; }

        /// <summary>
        /// 플로팅 상태중 드래그 중인지
        /// </summary>
        public bool IsDragging { get; set; }

        /// <summary>
        /// 플로팅(드래그) 중지 중 (드래그 중 정지상태)
        /// </summary>
        public bool IsPressed { get; set; }

        /// <summary>
        /// 헤당 시설물의 소유권 유무
        /// </summary>
        public bool HasOwnerShip { get; protected set; }

        /// <summary>
        /// True while the shared progress popup shows this object; UpdateProgress writes time and
        /// value to that popup only while this is set.
        /// </summary>
        public bool HasFloatingUI { get; protected set; }
        /// <summary>
        /// House or storage indicator shown above the object; when it is an ExpandStorageIndicator,
        /// Rotate flips it too.
        /// </summary>
        public UI.Screen.FacilityIndicator Indicator { get; set; }

        /// <summary>
        /// Col and Row read the model's committed cell, not floatingCol/floatingRow, so they change
        /// only when the model is written or replaced after a land or buy.
        /// </summary>
        public int Col { get { return Model.Col; } }
        public int Row { get { return Model.Row; } }
        /// <summary>
        /// Writes into the current Model; FacilityBuyAsync calls it before Model is replaced by the
        /// server copy.
        /// </summary>
        public void SetColRow(int col, int row) { Model.SetColRow(col, row); }

        /// <summary>
        /// IsRotate 값에 따른 col Size
        /// </summary>
        public int ColSize { get { return IsRotate ? Data.RowSize : Data.ColSize; } }

        /// <summary>
        /// IsRotate 값에 따른 row Size
        /// </summary>
        public int RowSize { get { return IsRotate ? Data.ColSize : Data.RowSize; } }

        /// <summary>
        /// 뒤집기 여부
        /// </summary>
        virtual public bool IsRotate
        {
            // Rotation lives in the model, so a replaced Model can change this value without
            // running the setter's transform changes.
            get
            {
                return Model.Rotate;
            }

            // Setting turns the object 90 degrees around Y and mirrors X scale. The sign checks
            // make repeated sets harmless: setting true twice does not flip the mirror back.
            // Footprint sizes swap, and the position is recomputed from floatingCol/floatingRow,
            // so those must hold the intended cell before this runs. It also updates edit-mode
            // marks, so Farm.Instance must exist.
            set
            {
                Model.Rotate = value;

                Vector3 temp = transform.eulerAngles;
                Vector3 scale = transform.localScale;
                int colSize, rowSize;

                // Example: data with ColSize 2 and RowSize 3, rotated, gives a footprint 3 columns
                // by 2 rows, matching the ColSize/RowSize getters.
                if (value)
                {
                    temp.y = 90;
                    if (scale.x > 0) {
                        scale.x = -scale.x;
                    }

                    colSize = Data.RowSize;
                    rowSize = Data.ColSize;
                }
                else
                {
                    temp.y = 0;
                    if (scale.x < 0) {
                        scale.x = -scale.x;
                    }

                    colSize = Data.ColSize;
                    rowSize = Data.RowSize;
                }

                transform.eulerAngles = temp;
                transform.localScale = scale;
                // Positioned with the swapped sizes so the centred footprint lines up with the new
                // orientation.
                transform.position = Coordinate.CalcStructPosition(floatingCol, floatingRow, colSize, rowSize);

                Farm.Instance.EditModeMgr.UpdateSelectedMarks(this);
            }
        }

        /// <summary>
        /// The getter comes from the model; the setter only changes visuals (construction box, sunk
        /// mesh, pop-up tween) and never writes the model's state.
        /// </summary>
        public FacilityState BuildState
        {
            get
            {
                return Model.GetBuildState();
            }

            set
            {
                // An object with no children has no visual model yet; returning here keeps the
                // GetChild(0) calls below from failing.
                if (transform.childCount == 0)
                {
                    return;
                }
                // InProgress and WaitNetwork share one look: construction box shown and the model
                // sunk 10 units below ground so only the box is seen. WaitNetwork is set by
                // FacilityBuyAsync before the server replies.
                if (value == FacilityState.InProgress || value == FacilityState.WaitNetwork)
                {
                    if (workingBox != null)
                    {
                        Destroy(workingBox);
                    }
                    // The previous box is destroyed first, so repeated state changes leave only
                    // one effect child.
                    workingBox = Instantiate(Assets.Load<GameObject>("Effect/architecture03.prefab")) as GameObject;
                    workingBox.transform.parent = this.transform;
                    workingBox.transform.localPosition = Vector3.zero;

                    // The colour component looks up its renderers again now that the box is a
                    // child.
                    if (color != null)
                    {
                        color.FindRenderers();
                    }
                    // The first child is taken to be the visual model and is moved out of sight
                    // under the box.
                    transform.GetChild(0).localPosition = new Vector3(0, -10.0f, 0);

                    // An optional child named "melvator" is sunk along with the main model.
                    Transform melvator = transform.FindChild("melvator");
                    if (null != melvator)
                    {
                        melvator.localPosition = new Vector3(0, -10.0f, 0);
                    }
                }
                else if (value == FacilityState.Complete)
                {
                    if (workingBox != null)
                    {
                        Destroy(workingBox);
                    }
                    // Complete uses a different box prefab but the same sinking, so the finished
                    // building stays hidden until activation sets Idle.
                    workingBox = Instantiate(Assets.Load<GameObject>("Effect/architecture02.prefab")) as GameObject;
                    workingBox.transform.parent = this.transform;
                    workingBox.transform.localPosition = Vector3.zero;

                    transform.GetChild(0).localPosition = new Vector3(0, -10.0f, 0);

                    Transform melvator = transform.FindChild("melvator");
                    if (null != melvator)
                    {
                        melvator.localPosition = new Vector3(0, -10.0f, 0);
                    }
                }
                else if (value == FacilityState.Idle)
                {
                    // Idle shows the object again. The box plays its Open animation, its effects
                    // are removed after 1.8 seconds, its other effects fade from 1.8 seconds on,
                    // and the box itself goes after 2.5 seconds. A box with no EffectController is
                    // removed at once.
                    if (workingBox != null)
                    {
                        Animator animator = workingBox.GetComponent<Animator>();
                        if (animator != null)
                        {
                            animator.Play("Open");
                        }
                        EffectController ec = workingBox.GetComponent<EffectController>();
                        if (ec != null)
                        {
                            GameObject[] effects = ec.effectList;
                            GameObject[] otherEffects = ec.othereffectList;

                            for (int i = 0; i < effects.Length; i++)
                            {
                                Destroy(effects[i], 1.8f);
                            }
                            for (int i = 0; i < otherEffects.Length; i++)
                            {
                                TweenAlpha ta = otherEffects[i].GetComponent<TweenAlpha>();
                                ta.delay = 1.8f;
                                ta.enabled = true;
                            }

                            Destroy(workingBox, 2.5f);
                        }
                        else
                        {
                            Destroy(workingBox, 0);
                        }
                    }

                    //완성됐으니 위로 올라옴
                    Vector3 scale = transform.localScale;
                    // Y scale drops to 0.5 and bounces back to 1 over 0.6 seconds. X keeps its
                    // current value, so the mirror sign set by rotation survives.
                    transform.localScale = new Vector3(scale.x, 0.5f, scale.z);
                    HOTween.To(transform, 0.6f, "localScale", new Vector3(scale.x, 1.0f, scale.z), false, EaseType.EaseOutBounce, 0.0f);
                    if (transform.childCount > 0)
                    {
                        transform.GetChild(0).localPosition = Vector3.zero;
                    }

                    Transform melvator = transform.FindChild("melvator");
                    if (null != melvator)
                    {
                        melvator.localPosition = Vector3.zero;
                    }
                }
            }
        }

        public virtual void Init(string objectId, FacilityModel model, FacilityData data, bool isFirstInit)
        {
            // Returns with nothing changed when either argument is null, so a caller cannot tell a
            // skipped init from a done one.
            if (model == null || data == null)
			{
                return;
            }
            // A re-init removes any construction box left from the previous state; Constructing
            // makes a new one if still needed.
            if (workingBox != null)
            {
                Destroy(workingBox);
            }

            ObjectId = objectId;
            DataId = model.DataId;

            this.Model = model;
            this.Data = data;

            // Runs the IsRotate setter while floatingCol/floatingRow still hold their old values;
            // each branch below sets the position again, so only the rotation and mirror from this
            // line last.
            IsRotate = model.Rotate;
            HasFloatingUI = false;

            // Obstacles get no WorldHitPriority component here; every other type gets its priority
            // from the current model state.
            if (data.Type != FacilityType.Obstacle)
            {
                SetPriority();
            }


            // No object id means a preview for purchase. It appears under the pointer using
            // unrotated data sizes, starts floating with no ownership, and so Land will try to buy
            // it.
            if (string.IsNullOrEmpty(objectId))
            {
                // DataId만 있을 경우, 미리보기 상태로 플로팅
                Coordinate.GetIndexByScreenPoint(Input.mousePosition, out floatingCol, out floatingRow);
                transform.position = Coordinate.CalcStructPosition(floatingCol, floatingRow, data.ColSize, data.RowSize);
                IsFloating = true;
                IsDragging = true;
                IsPressed = false;
                HasOwnerShip = false;
                IsMoving = false;

                // In floor edit mode a floor-type preview does not follow the pointer right away;
                // IsDragging is cleared and Dragging is not started until a press.
                if (Farm.Instance.EditModeMgr.CurModeState == EditModeState.Floor && EditModeBase.IsFloorType(Data))
                {
                    IsDragging = false;
                }
                else
                {
                    StartCoroutine(Dragging());
                }
            }
            else if (Model.IsStored == true)
            {
                // A stored item being placed again behaves like a preview, except that ownership
                // is true, so Land sends a land request instead of a purchase.
                Coordinate.GetIndexByScreenPoint(Input.mousePosition, out floatingCol, out floatingRow);
                transform.position = Coordinate.CalcStructPosition(floatingCol, floatingRow, data.ColSize, data.RowSize);
                IsFloating = true;
                IsDragging = true;
                IsPressed = false;
                prevRotate = model.Rotate;
                HasOwnerShip = true;
                IsMoving = false;

                if (Farm.Instance.EditModeMgr.CurModeState == EditModeState.Floor && EditModeBase.IsFloorType(Data))
                {
                    IsDragging = false;
                }
                else
                {
                    StartCoroutine(Dragging());
                }
            }
            else
            {
                // An object already placed floats at its committed cell, so a later lift starts
                // from the same cell.
                floatingCol = model.Col;
                floatingRow = model.Row;
                prevRotate = model.Rotate;
                IsFloating = false;
                IsDragging = false;
                IsPressed = false;
                HasOwnerShip = true;
                IsMoving = true; //로그인 초기 기본값 true

                // Unlike the two floating branches, this uses the rotation-aware ColSize/RowSize.
                transform.position = Coordinate.CalcStructPosition(model.Col, model.Row, ColSize, RowSize);

                // A timed build that is not Idle yet resumes its construction polling; BasicObj
                // types never do.
                if (Data.Type != FacilityType.BasicObj)
                {
                    if (Data.BuildTime > 0 && BuildState != FacilityState.Idle)
                    {
                        StartCoroutine(Constructing());
                    }
                }
                // Only placed objects mark their footprint on the walk grid; floating ones do not
                // take tiles.
                InitWalkable();

            }

            // Runs on every Init, reuse included; it returns early when an indicator already
            // exists.
            CreateExpandStorageIndicator();
            // With isFirstInit false the collider and colour component already exist, so they are
            // not added twice.
            if (isFirstInit == false)
            {
                return;
            }

            // Collider Size is same as ColSize, RowSize
            if (GetComponent<BoxCollider>() == null)
            {
                // Added only when missing. Livestock get a small fixed box; other types cover
                // their footprint with x spanning RowSize and z spanning ColSize. Example: ColSize
                // 2, RowSize 3 gives size (3, 0.2, 2).
                BoxCollider bc = gameObject.AddComponent<BoxCollider>();
                if (data.Type == FacilityType.Livestock)
                {
                    bc.size = new Vector3(0.6f, 0.4f, 0.6f);
                    bc.center = new Vector3(0, 0.2f, 0);
                }
                else
                {
                    bc.size = new Vector3(RowSize, 0.2f, ColSize);
                    bc.center = new Vector3(0, 0.1f, 0);
                }
            }

            // Batched types get a BatchedColorObject. A Deco that is not loaded returns here with
            // no colour component, which leaves color null so tints do nothing for it.
            if (UnityUtils.BatchObjectManager.Instance.IsDynamicBatchType(data.Type) == true)
            {
                if (data.Type == FacilityType.Deco)
                {
                    var deco = this as Deco;
                    if (deco == null || deco.Loaded == false)
                    {
                        return;
                    }
                }

                var colorObject = base.gameObject.AddComponent<BatchedColorObject>();
                if (colorObject != null)
                {
                    colorObject.Init(data, this);
                }
                color = colorObject;
            }
            else if (data.Type != FacilityType.Field && (data.Type != FacilityType.Melvator))
            {
                // Field and Melvator types that are not batched get no colour component at all.
                color = gameObject.AddComponent<ColorObject>();
            }
        }

        /// <summary>
        /// Marks each footprint cell on the tile grid as walkable or blocked. When no walkable list
        /// is returned nothing is marked.
        /// </summary>
        private void InitWalkable()
        {
            var walkablePositions = Farm.Instance.Terrain.Tiles.GetWalkablePos(gameObject, Data);
            if (walkablePositions == null)
            {
                return;
            }

            // n counts cells row by row inside each column. Example: footprint 2×2 at col 5, row 7
            // gives indices 0:(5,7), 1:(5,8), 2:(6,7), 3:(6,8); a cell is blocked unless its index
            // is in the walkable list.
            var n = 0;
            for (var i = Col; i < Col + ColSize; i++)
            {
                for (var j = Row; j < Row + RowSize; j++)
                {
                    var walkable = walkablePositions != null ? walkablePositions.Contains(n) : false;
                    Farm.Instance.Terrain.Tiles.MarkWorld(this, i, j, !walkable);
                    n++;
                }
            }
        }

        /// <summary>
        /// Reads back which footprint cells the tile grid reports as walkable, as (col,row) pairs;
        /// the list is empty when none are.
        /// </summary>
        public List<KeyValuePair<int,int>> GetWalkableColRow()
        {
            List<KeyValuePair<int, int>> projectionList = new List<KeyValuePair<int, int>>();
            for (var i = Col; i < Col + ColSize; i++)
            {
                for (var j = Row; j < Row + RowSize; j++)
                {
                    if (Farm.Instance.Terrain.Tiles.IsWalkable(i, j) == true)
                    {
                        projectionList.Add(new KeyValuePair<int, int>(i, j));
                    }
                }
            }
            return projectionList;
        }

        /// <summary>
        /// 시설물 정렬시 ZSorter 검사 대상 우선순위
        /// </summary>
        public void SetPriority()
        {
            // Deco priority is 10 while visiting another farm and 2 at home; a Floor deco is
            // always 1.
            int DecoPriority = User.Instance.IsVisiting ? 10 : 2;

            // Reuses an existing WorldHitPriority, so repeated calls only update the value.
            WorldHitPriority priority = NGUITools.AddMissingComponent<WorldHitPriority>(gameObject);
            // Values are fixed per type, but Livestock (6 while in progress, else 7) and Factory
            // (5 when it has completed items for the current farm user, else 4) depend on state as
            // it is now; later state changes need another call.
            switch (Data.Type)
            {
                case FacilityType.Treasure:
                    priority.value = 12;
                    break;
                case FacilityType.Field:
                    priority.value = 8;
                    break;
                case FacilityType.Livestock:
                    priority.value = Model.GetLivestockState() == FacilityState.InProgress ? 6 : 7;
                    break;
                case FacilityType.Cage:
                    priority.value = 6;
                    break;
                case FacilityType.Factory:
                    priority.value = Model.GetCompletedCount(User.Instance.CurrentFarmUser) > 0 ? 5 : 4;
                    break;
                case FacilityType.FruitTree:
                case FacilityType.FruitBush:
                case FacilityType.Melvator:
                    priority.value = 3;
                    break;
                case FacilityType.Deco:
                    priority.value = DecoPriority;
                    if (Data.DecoType == DecoType.Floor)
                    {
                        priority.value = 1;
                    }
                    break;
                case FacilityType.House:
                case FacilityType.Storage:
                    priority.value = 2;
                    break;
                case FacilityType.Obstacle:
                    priority.value = 1;
                    break;
                default:
                    priority.value = 0;
                    break;
            }
        }

        /// <summary>
        /// The tween runs as a coroutine on this behaviour, so it stops if this object is
        /// destroyed.
        /// </summary>
        protected virtual void ChangeTweenColor(Color changecolor)
        {
            if (null == color)
            {
                return;
            }
            StartCoroutine(color.Tween(changecolor));
        }

        /// <summary>
        /// 건물 색 변경
        /// </summary>
        /// <param name="newColor">바꿀 색상</param>
        public virtual void ChangeColor(Color newColor)
        {
            // Does nothing when there is no colour component.
            if (color == null)
            {
                return;
            }

            color.Set(newColor);
        }

        /// <summary>
        /// 설치중 표시 이펙트 색상 변경
        /// </summary>
        /// <param name="color">바꿀 색상</param>
        public void ChangeArchitectureColor(Color color)
        {
            // Only acts while a construction box exists and carries an Architecture component.
            if (workingBox == null)
            {
                return;
            }

            Architecture architecture = workingBox.GetComponent<Architecture>();
            if (architecture != null)
            {
                architecture.ChangeColor(color);
            }
        }

        /// <summary>
        /// 반투명 상태로 변경
        /// </summary>
        public virtual void ChangeToTranslucence()
        {
            // Does nothing when there is no colour component.
            if (null == color)
            {
                return;
            }

            // Fixed white with partial alpha. Batched types go through SetTranslucence; if such a
            // type's component is not a BatchedColorObject, nothing changes.
            Color color_translucence = new Color(1.0f, 1.0f, 1.0f, 0.37254903f);
            if (UnityUtils.BatchObjectManager.Instance.IsDynamicBatchType(Data.Type) == true)
            {
                var batchedColor = color as BatchedColorObject;
                if (null != batchedColor)
                {
                    batchedColor.SetTranslucence(color_translucence);
                }
            }
            else
            {
                color.Set(color_translucence);
            }
        }

        /// <summary>
        /// 선택했을때 발생함
        /// </summary>
        /// <param name="state">On Press true/false</param>
        protected void OnPress(bool state)
        {
            // Press handler: state is true on press and false on release. Outside edit mode only
            // the press is acted on. Checks run in order: farm loaded, not already dragging, edit
            // mode, tutorial; then press feedback, the popup timer, landing of other objects, and
            // finally lift or drag.
            if (!Farm.Instance.IsFarmLoaded)
            {
                return;
            }

            // A press during a drag is ignored, so a second press cannot start a second drag
            // coroutine.
            if (IsDragging)
            {
                return;
            }

            // 기존 편집 모드 예외처리
            if (Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                // In edit mode a BasicObj below level 1 cannot be edited.
                if (Data.Type == FacilityType.BasicObj && Model.Level < 1)
                {
                    return;
                }

                if (state == true)
                {
                    // Floor mode goes through OnDraggingFloorEditStart, which can end floor
                    // continue-placement for non-floor objects first.
                    if (Farm.Instance.EditModeMgr.CurModeState == EditModeState.Floor)
                    {
                        OnDraggingFloorEditStart();
                    }
                    else
                    {
                        OnDraggingEditStart();
                    }
                }
                return;
            }

            // When the tutorial does not allow this object, the press does nothing at all.
            if (Tutorial.Tutorial.Instance.IsEnable(this) == false)
            {
                return;
            }

            // 꾹 누르고 있었을 때
            if (state == true)
            {
                // Floating objects keep their landability tint instead of the press colour.
                if (IsFloating == false)
                {
                    ChangeTweenColor(ColorObject.PressColor);
                }

                // CheckDurationTimeForPopup and OpenPopup both compare against this to make sure
                // the popup is for the object still being touched.
                Farm.Instance.LatestTouchedObject = gameObject;

                // 팝업 체크시 데이터 유무 체크
                if (Data == null)
                {
                    Debug.LogError("Facility Data is null");
                    return;
                }

                //밭, 울타리는 예외
                if (Data.Type != FacilityType.Field && Data.DecoType != DecoType.Fence)
                {
                    // 만약 Floating 상태로 전환되지 않았다면
                    if (IsFloating == false)
                    {
                        // tick 시작값을 설정해줌
                        Vector3 scale = transform.localScale;
                        // Fields and fences skip this block. The object squashes to 0.8 height in
                        // 0.2 seconds, then a second tween, delayed 0.2 seconds, bounces it back
                        // to 1 over 0.6 seconds.
                        HOTween.To(transform, 0.2f, "localScale", new Vector3(scale.x, 0.8f, scale.z), false, EaseType.EaseOutCirc, 0.0f);
                        HOTween.To(transform, 0.6f, "localScale", new Vector3(scale.x, 1.0f, scale.z), false, EaseType.EaseOutBounce, 0.2f);
                    }

                    // State is reset and the time taken before the delayed check starts, so the
                    // check sees only this press.
                    openPopupState = false;
                    startTimeOfHOTween = Time.time;

                    StartCoroutine(CheckDurationTimeForPopup());
                }

                //농장 주인이 아니면 착륙후 아래 코드는 실행 안함
                if (User.Instance.IsVisiting == true)
                {
                    // Visitors get the press animation and popup but cannot lift or move anything.
                    return;
                }
                UI.FloatingUI.FloatingUI.Instance.HideAll();

                Farm.Instance.LandOthers(this);
                UI.Screen.FarmUI.Instance.Hide();

                // A disabled object can be pressed but not lifted.
                if (BuildState == FacilityState.Disabled)
                {
                    return;
                }

                // 레벨 조건 체크
                if (Data.Type == FacilityType.BasicObj && Model.Level < 1)
                {
                    return;
                }

                // 플로팅=드래그 가능, 그리고 power >= moveLevel일때
                if (!IsFloating && !IsPressed && Data.MoveLevel > 0 && Data.MoveLevel <= (int)User.Instance.Info.Level && Input.touchCount <= 1)
                {
                    // Reached only when not floating, not already pressed, MoveLevel positive and
                    // no higher than the user's level, with at most one touch. Example: MoveLevel
                    // 3 with user level 5 lifts; MoveLevel 0 never lifts. The popup state is
                    // cleared so a lift does not also open a popup.
                    openPopupState = false;

                    StartCoroutine(Floating());
                }
                else if (IsFloating)
                {
                    // An object already floating resumes dragging when pressed again.
                    StartCoroutine(Dragging());
                }
            }
        }

        /// <summary>
        /// 게임 오브젝를 클릭했을 때 발생한다.
        /// </summary>
        protected void OnClick()
        {
            // 다른 유저 방문시 클릭 막음
            if (User.Instance.IsVisiting == true)
            {
                return;
            }

            #region Edit Mode 예외처리
            // In edit mode a click only reaches the edit manager; a placed, non-stored object is
            // also flagged as moving.
            if (Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                // 레벨 조건 체크
                if (Data.Type == FacilityType.BasicObj && Model.Level < 1)
                {
                    return;
                }

                Farm.Instance.EditModeMgr.OnClickFacility(this);
                if (!string.IsNullOrEmpty(ObjectId) && !Model.IsStored)
                {
                    IsMoving = true;
                }
                return;
            }
            #endregion

            // 착륙 중 무시
            if (IsFloating == true)
            {
                // A floating object ignores clicks; landing comes from Land, not a click.
                return;
            }

            PlaySoundByClick();

            // Clears the first-tap cash warning so OnInstantActivate asks again for this object.
            UI.Screen.FarmUI.Instance.IsCashUsageAlerted = false;
            // Idle opens the popup (if the tutorial allows), InProgress shows the build timer and
            // Complete sends the activation request; other states only play the sound and move the
            // camera.
            switch (BuildState)
            {
                case FacilityState.Idle:
                {
                    if (Tutorial.Tutorial.Instance.IsEnable(this) == true)
                    {
                        OpenPopup();
                    }
                    break;
                }
                case FacilityState.InProgress:
                {
                    ShowProgress();
                    break;
                }
                case FacilityState.Complete:
                {
                    Activate();
                    break;
                }
            }


            // The camera moves to the object after every click that gets past the floating check,
            // whatever the build state.
            UnityUtils.MainCamera.Instance.MoveCamera(gameObject.transform.position, Types.FloatingType.Menu);
        }

        /// <summary>
        /// Delayed retry for a popup: after the wait it opens only if OpenPopup was refused
        /// earlier, the object is still not floating, it is still the last touched object and no
        /// other UI is open. Clearing LatestTouchedObject stops a second open.
        /// </summary>
        IEnumerator CheckDurationTimeForPopup()
        {
            // Same length as OpenPopup's own threshold, so the retry's OpenPopup call passes the
            // time test.
            yield return new WaitForSeconds(intervalTimeForPopup);

            // popup이 실행되었고 플로팅이 아니며 마지막으로 선택한 시설물이고 열려있는 UI가 없을 때
            if (openPopupState && !IsFloating && Farm.Instance.LatestTouchedObject == gameObject &&
                UI.UIManager.Instance.GetOpenUICount() == 0)
            {
                OpenPopup();
                Farm.Instance.LatestTouchedObject = null;
            }
        }

        /// <summary>
        /// 뒤집기
        /// </summary>
        public void Rotate()
        {
            // Flips rotation and tests landability at the current floating cell with no offset,
            // tinting the object to match; fruit tree helpers and a storage indicator are flipped
            // too.
            IsRotate = !IsRotate;
            CheckLandable(0, 0);
            CheckFruitTreeHelpMelvator();

            // indicator 뒤집기
            var flippable = Indicator as UI.Screen.ExpandStorageIndicator;
            if (flippable != null)
            {
                flippable.Flip();
            }
        }

        /// <summary>
        /// 보관/착륙 완료 시 호출할 콜백 설정
        /// </summary>
        public void SetCallback(EventDelegate callback)
        {
            // Replaces any callback that has not run yet.
            storeOrLandCallback = callback;
        }

        /// <summary>
        /// Flags are set first; only types allowed by CanStore carry on.
        /// </summary>
        public void Store()
        {
            IsMoving = false;
            IsDuringstore = true;
            if (!CanStore() == true)
            {
                return;
            }

            // 특별 꾸미기, 랜드마크 여부 체크
            if (Data.Rank == Deco_Rank.SRare || Data.DecoType == DecoType.Landmark)
            {
                // 소원 기원지 작동 중
                if (!string.IsNullOrEmpty(Model.TimeReduceFacilityObjectId))
                {
                    // 보관 불가 안내
                    var alertUI = UI.UIManager.Instance.Open<UI.small.AlertUI>();
                    if (null != alertUI)
                    {
                        alertUI.Show(L.Get("Store.No.By.Facility"));
                    }

                    // 원 자리로 돌려 보냄
                    IsDuringstore = false;
                    Land();
                    return;
                }
            }

            // Floating is cleared before the request so the object no longer takes part in
            // dragging or landing while it is stored.
            IsFloating = false;
            StartCoroutine(StoreAsync());
        }

        /// <summary>
        /// Store request. The Melvator loading indicator shown here is hidden again in
        /// RemoveFacility. The grid is hidden unless marking mode is on, and fence links are
        /// removed before the request. Only success is handled here, by starting RemoveFacility.
        /// </summary>
        public IEnumerator StoreAsync()
        {
            if (Data.Type == FacilityType.Melvator)
            {
                UI.UIManager.Instance.ShowIndicator();
            }

            if (Farm.Instance.EditModeMgr.IsOnMarkingMode() == false)
            {
                Farm.Instance.HideGrid();
            }

            // 울타리 정리
            Fence fence = GetComponent<Fence>();
            if (null != fence)
            {
                fence.Unlink();
            }

            var helper = new Action.ActionHelper<Response.ResponseBase>(
                new GameAction.Facility.FacilityStoreAction(User.Instance.Context, ObjectId) { GameObject = gameObject }, false, false);

		    yield return helper.StartCoroutine((Response.ResponseBase response) =>
                    {
                        StartCoroutine(RemoveFacility());
                        return true;
                    });
	    }

        /// <summary>
        /// Removes the stored object in a fixed order: terrain, floating menu, marks, farm lists,
        /// then the stored flag, a 0.4 second shrink, and two waits (0.25 and 0.15 seconds) that
        /// let the shrink and fly-to-button effects play. Counters and DP are decremented, the
        /// callback runs, edit state is cleared and the object is destroyed last.
        /// </summary>
        private IEnumerator RemoveFacility()
        {
            if (Data.Type == FacilityType.Melvator)
            {
                UI.UIManager.Instance.HideIndicator();

                var unit = GetComponent<Unit.FarmMelvator>();
                if (unit != null && Farm.Instance.MelvatorManager.Contains(unit) == true)
                {
                    Farm.Instance.MelvatorManager.Remove(unit);
                }
            }

            // Terrain is cleared at the committed Col/Row, which still match the model at this
            // point.
            Farm.Instance.Terrain.RemoveFacility(ObjectId, Col, Row);
            UI.FloatingUI.FloatingUI.Instance.building.Hide();     // FloatingMenu 확실히 꺼줌
            Farm.Instance.EditModeMgr.ClearSelectedMarks(this);
            Farm.Instance.RemoveFacilityObject(Model, Data);
            Model.IsStored = true;
            HOTween.To(transform, 0.4f, "localScale", Vector3.zero, false, EaseType.EaseInCirc, 0.0f);
            if (Data.Type != FacilityType.Melvator)
            {
                Effect.Effect.Create("ID16.prefab", transform.position);
            }

            yield return new WaitForSeconds(0.25f);
            Model.IsStored = true;
            if (Data.Type != FacilityType.Melvator)
            {
                var btnTransform = UI.Screen.FarmUI.Instance.homeContainer.transform.Find("BtnDeco");
                if (null != btnTransform)
                {
                    Effect.UIEffect.Create("DecoStore", gameObject, btnTransform.gameObject);
                }
            }

            yield return new WaitForSeconds(0.15f);
            Model.IsStored = true;

            if (Data.Type == FacilityType.Deco)
            {
                Deco deco = GetComponent<Deco>();
                if (null != deco)
                {
                    deco.ClearButterfly();
                }

                // Decrements the installed count for this deco type.
                UI.Screen.FarmUI.Instance.bottom.UpdateInstalledDeco(-1, Data.DecoType);
            }
            else if (Data.Type == FacilityType.Melvator)
            {
                UI.Screen.FarmUI.Instance.bottom.UpdateInstalledMelvator(-1);
            }

            // Takes back the same DP amount GetDP reports, landmark bonus included.
            UI.Screen.FarmUI.Instance.bottom.UpdateDP(-1, GetDP());

            if (storeOrLandCallback != null)
            {
                storeOrLandCallback.Execute();
            }
            storeOrLandCallback = null;

            IsDuringstore = false;
            Farm.Instance.EditModeMgr.ClearAllEdit(false, false);

            Destroy(gameObject);
        }

        /// <summary>
        /// Table green points plus any landmark bonus for this object id. Example: 5 from the table
        /// and a landmark entry of 3 gives 8.
        /// </summary>
        public int GetDP()
        {
            int point = Data.GreenPoint;

            LandmarkData landmarkData;
            if (User.Instance.TryGetLandmarkData(ObjectId, out landmarkData) == true)
            {
                point += landmarkData.GreenPoint;
            }

            return point;
        }

        /// <summary>
        /// 선택해제나 설치했을 때 이 함수 호출해서 기본 컬러로 변경
        /// </summary>
        public virtual void ChangeNormalColor()
        {
            // Resets the tint after a selection or a landing. In translucent edit mode, types that
            // support it go translucent; otherwise the object is tinted white, and batched objects
            // also get their original materials back.
            if (color == null)
            {
                return;
            }

            // 편집모드 관련 처리
            if (Farm.Instance.EditModeMgr.IsOnTranslucenceMode() && EditModeBase.IsTranslucenceType(Data))
            {
                ChangeToTranslucence();
            }
            else
            {
                if (UnityUtils.BatchObjectManager.Instance.IsDynamicBatchType(Data.Type) == true)
                {
                    var batchedColor = color as BatchedColorObject;
                    if (null != batchedColor)
                    {
                        batchedColor.Set(Color.white);
                        batchedColor.SetRenderersOriginalMaterial();
                    }
                }
                else
                {
                    color.Set(Color.white);
                }
            }
        }

        /// <summary>
        /// Floating Object의 위치를 확정하는 명령
        /// </summary>
        /// <returns>착륙에 소요되는 비용을 지불해야 하는지의 여부</returns>
        public virtual bool Land()
        {
            // 플로팅 상태가 아니거나 보관 중이면 무시
            if (IsFloating == false || IsDuringstore == true)
            {
                // Not floating or being stored: nothing happens and no payment is reported.
                return false;
            }

            // 드래그 관련 체크사항 해제 
            IsPressed = false;
            // Drag flags are cleared first, so a drag loop still running exits on its next frame.
            IsFloating = false;
            IsDragging = false;
            bool paymentNeeded = false;

            //색상 초기화  
            ChangeNormalColor();
            Farm.Instance.EditModeMgr.ClearSelectedMarks(this);

            //배치도 가이드 표시 제거
            UI.FloatingUI.FloatingUI.Instance.building.Hide();
            if (Farm.Instance.EditModeMgr.IsOnMarkingMode() == false)
            {
                Farm.Instance.HideGrid();
            }

            // Owned objects have three outcomes: landable sends a move request, an unlandable
            // stored item is discarded back to storage, and anything else returns to its committed
            // cell.
            if (HasOwnerShip == true)
            {
                // 소유한 리소스를 이동시키려고 시도했을 때

                if (User.Instance.IsLandable(floatingCol, floatingRow, ColSize, RowSize, ObjectId, Data) == true)
                {
                    // True only in this branch; the request is only started here, so the caller
                    // learns that a land was attempted, not that it succeeded.
                    StartCoroutine(LandAsync());
                    paymentNeeded = true;

                    Effect.Effect.Create("ID16.prefab", transform.position);
                }
                else if (Model.IsStored == true)
                {
                    // 창고에 돌려보내야 한다.
                    // 울타리 정리
                    Fence fence = GetComponent<Fence>();
                    if (null != fence)
                    {
                        fence.Unlink();
                    }
                    // The model keeps its stored flag, so the item stays in storage; only the
                    // scene object and its terrain entry go.
                    Farm.Instance.Terrain.RemoveFacility(ObjectId, Col, Row);
                    GameObject.Destroy(gameObject);
                }
                else
                {
                    // 원위치로 돌려보냄
                    floatingCol = Col;
                    // Floating values are reset before IsRotate, because that setter positions the
                    // object from floatingCol/floatingRow; the explicit position line then repeats
                    // the placement.
                    floatingRow = Row;
                    IsRotate = prevRotate;
                    transform.position = Coordinate.CalcStructPosition(Col, Row, ColSize, RowSize);

                    Fence fence = GetComponent<Fence>();
                    if (null != fence)
                    {
                        fence.UpdateLink();
                    }
                }
            }
            else
            {
                // 구매 이력이 없는 리소스를 배치하려고 시도했을 때
                // 오브젝트 구매, 설치

                // 위치 결정
                if (User.Instance.IsLandable(floatingCol, floatingRow, ColSize, RowSize, ObjectId, Data) == true)
                {
                    // An unbought object on a landable spot opens the purchase flow; ContinueBuy
                    // starts the server buy and CancelBuy destroys the preview.
                    isTryingBuy = true;
                    Melvator.Util.CommonHelper.TryBuyFacility(DataId,
                        new UI.small.BuyResourceUI.CallbackDelegate(ContinueBuy),
                        new UI.small.BuyResourceUI.CallbackDelegate(CancelBuy));
                    Effect.Effect.Create("ID16.prefab", transform.position);
                }
                else
                {
                    // 울타리 정리
                    Fence fence = GetComponent<Fence>();
                    if (null != fence)
                    {
                        fence.Unlink();
                    }
                    // An unbought object on a spot it cannot use is thrown away and the bottom
                    // panel slides back up.
                    Farm.Instance.Terrain.RemoveFacility(ObjectId, Col, Row);
                    Destroy(gameObject);

                    if (Farm.Instance.EditModeMgr.IsOnMarkingMode() == false)
                    {
                        Farm.Instance.HideGrid();
                    }
                    UI.Screen.FarmUI.Instance.bottom.SlideUp();
                }
            }
            // Cage livestock start walking again whichever branch ran.
            LandLivestocks();
            IsMoving = false;

            return paymentNeeded;
        }

        /// <summary>
        /// The data id argument is ignored; the buy uses this object's DataId and floating cell.
        /// </summary>
        public void ContinueBuy(string dataId)
        {
            StartCoroutine(FacilityBuyAsync());
        }

        /// <summary>
        /// Removes the unbought preview: fences unlinked, edit selection cleared, home UI shown and
        /// the object destroyed. LandAsync's failure handler also calls this, which destroys an
        /// owned object as well.
        /// </summary>
        public void CancelBuy(string dataId)
        {
            // 울타리 정리
            Fence fence = GetComponent<Fence>();
            if (null != fence)
            {
                fence.Unlink();
            }

            if (Farm.Instance.EditModeMgr.IsOnEditMode() == true)
            {
                Farm.Instance.EditModeMgr.ClearSelectedList();
            }

            UI.Screen.FarmUI.Instance.homeContainer.gameObject.SetActive(true);
            Destroy(gameObject);
        }

        /// <summary>
        /// Move or re-placement request. On success the model is reloaded, the terrain entry moves
        /// from the old cell to the new one, and edit-mode bookkeeping runs; limit and DP failures
        /// are handled in the second delegate.
        /// </summary>
        protected IEnumerator LandAsync()
        {
            // The success handler replaces Model, so the stored flag is read before the request is
            // sent.
            var isStored = Model.IsStored;              // 미리 변수에 보관해야 안전함
            int prevCol = Col;
            int prevRow = Row;
            // For a Melvator the cell cleared from the terrain on success is the floating cell
            // rather than the model cell.
            if (Data.Type == FacilityType.Melvator)
            {
                prevCol = floatingCol;
                prevRow = floatingRow;
            }

            // In edit mode, objects moving together in the selection are sent as exceptions so
            // they do not block each other on the server.
            HashSet<string> exceptObjectId;
            // 블록 편집 상태에서는 선택된 시설물들을 제외시킨다.
            exceptObjectId = Farm.Instance.EditModeMgr.IsOnEditMode() ? StaticObjects.Instance.FacilitySelectedObjectId : null;

            // 터레인에 등록되어 있으면 이동 중 착륙이라 판단
            var isLanded = Farm.Instance.Terrain.Facilities.ContainsKey(ObjectId) && !isStored;
            // isLanded (registered on the terrain and not stored) marks a move rather than a new
            // placement; it decides between OnMoveFacility and OnAddFacility below.
            var action = new GameAction.Facility.FacilityLandAction(User.Instance.Context,
                ObjectId, DataId, IsRotate, floatingCol, floatingRow, exceptObjectId);
            var helper = new Action.ActionHelper<Response.ResponseBase>(action, false, false);

            yield return helper.StartCoroutine((Response.ResponseBase response) =>
            {
                Sound.SoundManager.Instance.PlaySound("situate_object.ogg", Sound.SoundType.E_EFFECT_TYPE);
                // After this line Col/Row come from the server's copy, so the new terrain entry
                // uses the server-confirmed cell.
                Model = User.Instance.Facility[ObjectId];
                int col = Col; int row = Row;

                // Old entry removed before the new one is added, so a move onto overlapping cells
                // does not clear the new registration.
                Farm.Instance.Terrain.RemoveFacility(ObjectId, prevCol, prevRow);
                Farm.Instance.Terrain.AddFacility(ObjectId, this, col, row);

                // Only this one facility id recomputes walkable tiles after landing.
                if (DataId == Define.MelvatorFactoryId)
                {
                    InitWalkable();
                }

                if (storeOrLandCallback != null)
                {
                    storeOrLandCallback.Execute();
                }
                storeOrLandCallback = null;

                // Counters, DP, event effect and new-item marks change only for items coming out
                // of storage, not for plain moves.
                if (isStored)
                {
                    // Floating Menu에서 들어올리기를 통해 배치되었을 때만 처리
                    if (Data.Type == FacilityType.Deco)
                    {
                        UI.Screen.FarmUI.Instance.bottom.UpdateInstalledDeco(1, Data.DecoType);
                    }
                    else if (Data.Type == FacilityType.Melvator)
                    {
                        UI.Screen.FarmUI.Instance.bottom.UpdateInstalledMelvator(1);
                    }

                    UI.Screen.DropItem.EarnDP(GetDP(), gameObject);

                    ShowEventEffect();

                    // 새로운 아이템 배치했을 때 NEW! / N 마크 지우기.
                    UI.Screen.FarmUI.Instance.bottom.deco.ClearTabNewCount(DataId);
                    UI.Screen.FarmUI.Instance.bottom.SlideUp();
                }

                var editMgr = Farm.Instance.EditModeMgr;
                if (editMgr.IsOnEditMode() == true)
                {
                    // The first floor placement in floor edit mode switches on continue-placement
                    // mode.
                    if (editMgr.CurModeState == EditModeState.Floor &&
                        EditModeBase.IsFloorType(Data) == true &&
                        editMgr.FloorMode.isContinueLandMode == false &&
                        isLanded == false)
                    {
                        editMgr.FloorMode.isContinueLandMode = true;
                    }

                    // Floor-type objects are left to FloorMode; other types tell the edit manager
                    // whether this was a move or an addition.
                    if (!EditModeBase.IsFloorType(Data))
                    {
                        if (isLanded == true)
                        {
                            editMgr.OnMoveFacility(this);
                        }
                        else
                        {
                            editMgr.OnAddFacility(this);
                        }
                    }
                }

                return true;
            },
            (Response.ResponseBase response) =>
            {
                // 착륙 실패 시 처리
                if (response.Result == Types.ResultType.DecoMaxLimit)
                {
                    // Each limit result shows its message and destroys this object through
                    // CancelBuy; returning true tells the helper the failure is handled.
                    UI.Screen.FloatingMessage.Create(L.Get("Limit.Land.Deco"));
                    CancelBuy(null);
                    return true;
                }

                if (response.Result == Types.ResultType.FenceRoadMaxLimit)
                {
                    UI.Screen.FloatingMessage.Create(L.Get("Limit.Land.Fence"));
                    CancelBuy(null);
                    return true;
                }

                if (response.Result == Types.ResultType.FloorLandMaxLimit)
                {
                    UI.Screen.FloatingMessage.Create(L.Get("Limit.Land.Floor"));
                    CancelBuy(null);
                    return true;
                }

                if (response.Result == Types.ResultType.NotEnoughGreenPoint)
                {
                    // Not enough green points destroys the object as well, then opens the DP
                    // confirm dialog for this data id.
                    CancelBuy(null);

                    var dpConfirmUI = UI.UIManager.Instance.Open<UI.small.DPConfirmUI>();
                    if (dpConfirmUI != null)
                    {
                        dpConfirmUI.Init(DataId);
                    }
                    return true;
                }

                // Any other failure result is left to the helper's default handling.
                return false;
            });
        }

        /// <summary>
        /// Shows a halo and a floating message only while the harvest event is in its main state
        /// and this data id is a boost deco for the current event number.
        /// </summary>
        private void ShowEventEffect()
        {
            var eventInfo = User.Instance.HarvestInfo;
            if (eventInfo.State != Struct.EventState.Main || Melvator.Util.Event.IsBoostDeco(Model.DataId, eventInfo.Number) == false)
            {
                return;
            }

            GameObject effectFilm = Instantiate(Assets.Load<GameObject>("Effect/HaloEffect.prefab")) as GameObject;
            effectFilm.transform.parent = transform;
            effectFilm.transform.localPosition = new Vector3(-1.5f, 1.5f, -1.5f);
            UI.Screen.FloatingMessage.Create(L.Get("Event.BoostDeco.FloatingMsg"), gameObject);
        }

        /// <summary>
        /// Purchase request. A timed build shows the waiting construction box first. waitServerBuy
        /// stays true until the server callback arrives, which keeps ShowProgress from hooking
        /// instant completion too early. Success registers the object and starts its build; failure
        /// shows limit messages or reconnects.
        /// </summary>
        private IEnumerator FacilityBuyAsync()
        {
            // 서버 시간과 충돌을 방지
            if (Data.BuildTime > 0)
            {
                // The construction box appears before the reply, so the object does not look
                // finished while the server sets its build start time.
                BuildState = FacilityState.WaitNetwork;
            }

            // 구매 요청
            waitServerBuy = true;
            // ServerCallback runs on the raw reply, before the success delegate; here it hooks
            // instant completion into a progress popup that is already open.
            var helper = new Action.ActionHelper<Response.ResponseBuyFacility>(
                new GameAction.Facility.FacilityBuyAction(User.Instance.Context, DataId, IsRotate, floatingCol, floatingRow) { GameObject = gameObject },
                false, !Tutorial.Tutorial.Instance.IsEnable(null));
            // Round Trip Time을 줄이기 위한 조치 Start
            helper.ServerCallback = ((Response.ResponseBuyFacility response) =>
                {
                    // An error reply leaves waitServerBuy set; it is cleared after the request
                    // only when the tutorial is off.
                    if (response.IsError())
                    {
                        return;
                    }
                    waitServerBuy = false;
                    if (HasFloatingUI)
                    {
                        UI.FloatingUI.FloatingProgress progress = UI.FloatingUI.FloatingUI.Instance.progress;
                        progress.OnInstantComplete = new EventDelegate(OnInstantActivate);
                    }

                });
            // Round Trip Time을 줄이기 위한 조치 End
            yield return helper.StartCoroutine((Response.ResponseBuyFacility response) =>
                {
                    // Position is written into the preview model before Model is swapped for the
                    // server copy, then the object registers on the terrain under its new id.
                    SetColRow(floatingCol, floatingRow);
                    ObjectId = helper.Response.objectId;
                    HasOwnerShip = true;                        // 이제 소유물이다
                    Model = User.Instance.Facility[ObjectId];
                    Farm.Instance.Terrain.AddFacility(ObjectId, this, Col, Row);
                    // Starts construction, or activates at once when BuildTime is 0.
                    OnBuy(helper.Response);

                    ShowEventEffect();

                    if (Data.Type == FacilityType.Deco)
                    {
                        UI.Screen.FarmUI.Instance.bottom.UpdateInstalledDeco(1, Data.DecoType);
                    }

                    UI.Screen.DropItem.EarnDP(GetDP(), gameObject);

                    var editMgr = Farm.Instance.EditModeMgr;
                    bool isAddedContinueLand = false;
                    // In floor edit mode a bought floor keeps placement going: a purchase effect
                    // plays for each price entry, this floor is landed, and FloorMode tries to
                    // make the next floating floor. If it does, that floor is selected and the
                    // home UI hidden; if not, floating ends and the home UI returns.
                    if (editMgr.IsOnEditMode() == true)
                    {
                        if (editMgr.CurModeState == EditModeState.Floor &&
                            EditModeBase.IsFloorType(Data) == true)
                        {
                            var floorMode = editMgr.FloorMode;
                            floorMode.isContinueLandMode = true;
                            floorMode.isContinueLandModeWithPurchase = true;

                            // 구매 이펙트 노출
                            var prefab = Assets.Load<GameObject>(string.Format("UI/Prefab/UIEffect/FloorBuy.prefab"));
                            // Each effect instance is destroyed after one second.
                            if (prefab != null && response.PriceInfo != null)
                            {
                                for (int i=0; i<response.PriceInfo.Count; i++)
                                {
                                    var effect = Instantiate(prefab) as GameObject;
                                    var floorBuyEffect = effect.GetComponent<FloorBuyEffect>();
                                    if (floorBuyEffect != null)
                                    {
                                        floorBuyEffect.Init(transform.position, response.PriceInfo[i]);
                                    }

                                    GameObject.Destroy(effect, 1f);
                                }
                            }

                            editMgr.OnLandFacility(this);
                            editMgr.ClearAllEdit(false, true);

                            Facility facility;
                            // isCreated true means a chained floor now follows the pointer, which
                            // also keeps the bottom panel down below.
                            bool isCreated = floorMode.CreateFloatingFloor(out facility, this);
                            if (isCreated == false)
                            {
                                floorMode.LandFloating();
                                floorMode.EndFloating();

                                UI.Screen.FarmUI.Instance.homeContainer.gameObject.SetActive(true);
                            }
                            else
                            {
                                isAddedContinueLand = true;
                                editMgr.OnClickFacility(facility);
                                UI.Screen.FarmUI.Instance.homeContainer.gameObject.SetActive(false);
                            }

                            UI.Screen.FarmUI.Instance.bottom.SlideDown();
                        }

                        if (EditModeBase.IsFloorType(Data) == false)
                        {
                            Farm.Instance.EditModeMgr.OnAddFacility(this);
                        }
                    }

                    // The bottom panel slides up only when the purchase limit for this id is not
                    // reached and no chained floor was created.
                    if (User.Instance.IsFacilityLimit(DataId) == false && isAddedContinueLand == false)
                    {
                        UI.Screen.FarmUI.Instance.bottom.SlideUp();
                    }

                    Sound.SoundManager.Instance.PlaySound("situate_object.ogg", Sound.SoundType.E_EFFECT_TYPE);
                    return true;
                },
                (Response.ResponseBuyFacility response) =>
                {
                    // Unlike LandAsync, buy failures only show a message or the DP dialog; the
                    // preview object stays until something else removes it.
                    if (response.Result == Types.ResultType.DecoMaxLimit)
                    {
                        UI.Screen.FloatingMessage.Create(L.Get("Limit.Land.Deco"));
                        return true;
                    }
                    else if (response.Result == Types.ResultType.FenceRoadMaxLimit)
                    {
                        UI.Screen.FloatingMessage.Create(L.Get("Limit.Land.Fence"));
                        return true;
                    }
                    else if (response.Result == Types.ResultType.FloorLandMaxLimit)
                    {
                        UI.Screen.FloatingMessage.Create(L.Get("Limit.Land.Floor"));
                        return true;
                    }
                    else if (response.Result == Types.ResultType.NotEnoughGreenPoint)
                    {
                        var dpConfirmUI = UI.UIManager.Instance.Open<UI.small.DPConfirmUI>();
                        if (dpConfirmUI != null)
                        {
                            dpConfirmUI.Init(DataId);
                        }
                        return true;
                    }

                    // Any other failure reconnects to the farm and returns false to the helper.
                    Farm.Instance.Reconnect();
                    return false;
                }
            );

            // With the tutorial off the flag is cleared whatever the outcome, so later
            // ShowProgress calls hook instant completion again.
            if (Tutorial.Tutorial.Instance.IsEnable(null) == false)
            {
                waitServerBuy = false;
            }

            // Cleared only after the whole request finishes, success or failure.
            isTryingBuy = false;

            // 이벤트 퀘스트 관련 처리
            if (DataId == Define.SpecialStorageId && helper.Response.IsError() == false)
            {
                // 화면 구성 변경: 확장 꾸미기 보관함 설치후 이벤트 퀘스트 정보 갱신
                var questHelper = new Action.ActionHelper<Response.ResponseQuestList>(
                    new GameAction.EventQuest.EventQuestMonthlyNewAction(User.Instance.Context) { GameObject = gameObject }, false, false);

                // Installing the special storage (only when the buy had no error) refreshes the
                // monthly event quests and redraws their farm object.
                yield return questHelper.StartCoroutine((Response.ResponseQuestList response) =>
                    {
                        User.Instance.EventQuestMonthly = response.EventQuestMonthly;

                        if (null != Farm.Instance.MonthlyQuestObject)
                        {
                            Farm.Instance.MonthlyQuestObject.DrawMonthlyQuestObject();
                        }

                        return true;
                    });
            }
        }

        /// <summary>
        /// A response id that differs from ObjectId destroys this object. Otherwise a zero build
        /// time activates the model at once, and any other build time starts construction polling.
        /// </summary>
        protected void OnBuy(Response.ResponseObjectId res)
        {
            if (ObjectId != res.objectId)
            {
                Destroy(gameObject);
                return;
            }
            if (Data.BuildTime == 0)
            {
                Model.Activate();
            }
            else
            {
                StartCoroutine(Constructing());
            }
        }

        // 건설 진행 상태 갱신
        protected IEnumerator Constructing()
        {
            // Shows the construction box, then polls once per second. It stops when the model
            // level is already above 0, or when the remaining time reaches 0, which sets Complete
            // visuals and hides the progress popup. Example: BuildTime 60, CreateAt 1000, now 1075
            // gives remains −15, clamped to 0, so Complete.
            BuildState = FacilityState.InProgress;
            while (true)
            {
                // 이미 활성화된 경우 종료
                if (Model.Level > 0)
                {
                    yield break;
                }

                int remains = UpdateProgress();
                if (remains == 0)
                {
                    BuildState = FacilityState.Complete;

                    HideProgress();
                    yield break;
                }
                yield return new WaitForSeconds(1.0f);
            }
        }
            
        /// <summary>
        /// 땅위로 들어올려짐 (가구 전체 용)
        /// </summary>
        protected virtual IEnumerator Floating()
        {
            // When the tutorial does not allow any object, lifting never starts.
            if (Tutorial.Tutorial.Instance.IsEnable(null) == false)
            {
                yield break;
            }

            bool showArrow = false;
            float passedTime = 0.0f;
            float delayTime = 0.2f;
            float completeTime = 0.5f;
            IsPressed = true;

            // Long-press lift: after 0.2 seconds an arrow hint shows, and at 0.5 seconds the
            // object floats. Releasing, moving 30 or more pixels from the start point, or lazy
            // loading cancels it first.
            Vector3 startPosition = Input.mousePosition;
            while (IsPressed == true)
            {
                if (Input.GetMouseButtonUp(0) == true ||
                    Vector3.Distance(startPosition, Input.mousePosition) >= 30 ||
                    Farm.Instance.isLazyLoading)
                {
                    break;
                }

                // Example: a steady hold passes 0.2 seconds (arrow shown) and then 0.5 seconds on
                // a later frame (lift).
                passedTime += Time.deltaTime;
                if (passedTime >= completeTime)
                {
                    IsFloating = true;
                    // 원위치 배치를 위한 초기 값 설정
                    prevRotate = IsRotate;
                    Sound.SoundManager.Instance.PlaySound("se074_object_leaveground.ogg", Sound.SoundType.E_EFFECT_TYPE);

                    // Short pause after the lift sound before dragging begins.
                    yield return new WaitForSeconds (0.1f);

                    Farm.Instance.CurMovingFacility = this;
                    IsMoving = true;
                    StartCoroutine(Dragging());

                    break;
                }
                else if (passedTime >= delayTime && !showArrow)
                {
                    // showArrow makes sure the arrow is shown only once per press.
                    showArrow = true;

                    UI.FloatingUI.FloatingUI.Instance.HideAll();
                    UI.FloatingUI.FloatingUI.Instance.arrow.Show(gameObject, startPosition, completeTime);
                }
                yield return null;
            }

            // 드래그 상태가 아니면 - 드래그 종료/시간경과로 인한 이동 불가 처리
            UI.FloatingUI.FloatingUI.Instance.arrow.Hide();
            // Runs on every exit, lift or cancel, so the arrow is hidden and a new press can start
            // Floating again.
            IsPressed = false;
        }
            
        /// <summary>
        /// Runs next to Dragging and clears IsDragging on release; Dragging's own loop also breaks
        /// on release, so either ends the drag.
        /// </summary>
        public IEnumerator CheckDraggingState()
        {
            while (true)
            {
                if (Input.GetMouseButtonUp(0) == true)
                {
                    IsDragging = false;
                    break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// 이동시키기 드래그 동작
        /// </summary>
        protected virtual IEnumerator Dragging()
        {
            // Started by name so it runs alongside this coroutine.
            StartCoroutine("CheckDraggingState");

            IsDragging = true;
            UnityUtils.MainCamera.Instance.Hold();

            // 배치도 표시
            UI.FloatingUI.FloatingUI.Instance.building.Show(gameObject);
            Farm.Instance.ShowGrid();

            // 가축 걷기 일시정지
            DraggingLivestocks();

            // The grab offset between the object's anchor cell and the cell under the pointer
            // keeps the object from snapping its corner to the pointer. Example: anchor (10,10),
            // pointer (11,12) gives delta (−1,−2); with the pointer at (15,12) the object sits at
            // (14,10).
            int originalFloatingCol = floatingCol;
            int originalFloatingRow = floatingRow;

            // From here until the loop ends, floatingCol/floatingRow hold the pointer cell, not
            // the object's anchor.
            Coordinate.GetIndexByScreenPoint(Input.mousePosition, out floatingCol, out floatingRow);
            int prevFloatingCol = floatingCol;
            int prevFloatingRow = floatingRow;

            // 선택된 점이 object의 기준점
            int deltaFloatingCol = originalFloatingCol - floatingCol;
            int deltaFloatingRow = originalFloatingRow - floatingRow;

            bool isFirstDragging = true;
            bool isMultiTouched = false;
            Fence fence = GetComponent<Fence>();
            // Build-state UI is hidden for the drag only when the building guide is not active,
            // and shown again under the same check afterwards.
            if (UI.FloatingUI.FloatingUI.Instance.building.IsActive() == false)
            {
                UI.Screen.FarmUI.Instance.SetVisibleUIForBuildState(false);
            }

            while (IsDragging)
            {
                if (Input.GetMouseButtonUp(0) == true)
                {
                    break;
                }

                // 드래그 도중 멀티터치시 저장 처리
                if (Input.touchCount >= 2)
                {
                    // A second finger ends the drag and lands the object at its current cell.
                    isMultiTouched = true;
                    break;
                }

                Vector3 xzIntersect = Coordinate.GetXZIntersectByScreenPoint(Input.mousePosition);
                Coordinate.GetIndexByXZIntersect(xzIntersect, out floatingCol, out floatingRow);

                // The move sound plays only when the pointer cell changes, and never on the first
                // frame; if the sound pool returns nothing, a direct play at volume 0.4 is used.
                if (isFirstDragging == false && (prevFloatingCol != floatingCol || prevFloatingRow != floatingRow))
                {
                    if (Sound.SoundManager.Instance.PlaySoundByPool("se075_object_moving.ogg") == null)
                    {
                        Sound.SoundManager.Instance.PlaySound(
                            "se075_object_moving.ogg", Sound.SoundType.E_EFFECT_TYPE, null, 0.4f);
                    }
                }
                isFirstDragging = false;
                prevFloatingCol = floatingCol;
                prevFloatingRow = floatingRow;

                transform.position = Coordinate.CalcStructPosition(floatingCol + deltaFloatingCol, floatingRow + deltaFloatingRow, ColSize, RowSize);

                var viewport = Camera.main.ScreenToViewportPoint(Input.mousePosition);
                var duration = 0.001f;
                var move = 0.12f;

                // Edge scrolling: with the pointer in the outer 15% of the viewport, the camera
                // moves 0.12 units diagonally in world XZ. Only the first matching edge is used
                // each frame, and x is checked before y.
                if (viewport.x <= 0.15f)
                {
                    UnityUtils.MainCamera.Instance.MoveBy(new Vector3(-move, 0, move), duration);
                    yield return new WaitForSeconds(duration);
                }
                else if (viewport.x >= 0.85f)
                {
                    UnityUtils.MainCamera.Instance.MoveBy(new Vector3(move, 0, -move), duration);
                    yield return new WaitForSeconds(duration);
                }
                else if (viewport.y <= 0.15f)
                {
                    UnityUtils.MainCamera.Instance.MoveBy(new Vector3(-move, 0, -move), duration);
                    yield return new WaitForSeconds(duration);
                }
                else if (viewport.y >= 0.85f)
                {
                    UnityUtils.MainCamera.Instance.MoveBy(new Vector3(move, 0, move), duration);
                    yield return new WaitForSeconds(duration);
                }

                // 울타리에 따른 위치 조정
                if (null != fence)
                {
                    fence.UpdateLink();
                }

                // Marks and landability add the grab offset, because floatingCol/floatingRow hold
                // the pointer cell during the loop.
                Farm.Instance.EditModeMgr.UpdateSelectedMarks(this, deltaFloatingCol, deltaFloatingRow);
                CheckLandable(deltaFloatingCol, deltaFloatingRow);
                yield return null;
            }

            if (UI.FloatingUI.FloatingUI.Instance.building.IsActive() == false)
            {
                UI.Screen.FarmUI.Instance.SetVisibleUIForBuildState(true);
            }
            // Turns floatingCol/floatingRow back into the object's anchor cell.
            floatingCol += deltaFloatingCol;
            floatingRow += deltaFloatingRow;

            if (null != fence)
            {
                fence.UpdateLink();
            }

            // A multi-touch always lands. Otherwise only unbought and stored objects land on
            // release; an owned placed object stays floating so it can be confirmed later.
            if (isMultiTouched == true)
            {
                Land();
            }
            else
            {
                if (HasOwnerShip == false)
                {
                    Land();
                }

                if (Model.IsStored == true)
                {
                    Land();
                }
            }

            // Cleared here too, since a break from the loop may happen before CheckDraggingState
            // sees the release.
            IsDragging = false;
            UnityUtils.MainCamera.Instance.Release();
        }

        /// <summary>
        /// Tests the offset cell with the current footprint, skipping the ids of selected objects,
        /// and tints white or the not-landable colour; the result is also returned.
        /// </summary>
        private bool CheckLandable(int deltaCol, int deltaRow)
        {
            bool landable = User.Instance.IsLandable(floatingCol + deltaCol, floatingRow + deltaRow, ColSize, RowSize, ObjectId,
                StaticObjects.Instance.FacilitySelectedObjectId, Data);
            Color newColor = landable ? Color.white : ColorObject.NotLandableColor;
            ChangeColor(newColor);
            return landable;
        }

        /// <summary>
        /// 공장/부화장 건설 완료 후 레벨업
        /// </summary>
        protected void Activate()
        {
            // Sends the activation request; the object becomes Idle only when the server replies
            // with success.
            StartCoroutine(ActivateAsync());
        }

        /// <summary>
        /// On success the model is reloaded and BuildState Idle plays the pop-up reveal and removes
        /// the construction box.
        /// </summary>
        private IEnumerator ActivateAsync()
        {
            // 레벨업 요청
            var helper = new Action.ActionHelper<Response.ResponseBase>(
                new GameAction.Facility.FacilityActivateAction(User.Instance.Context, ObjectId) { GameObject = gameObject },
                false, !Tutorial.Tutorial.Instance.IsEnable(null));
            yield return helper.StartCoroutine((Response.ResponseBase response) =>
                {
                    Model = User.Instance.Facility[ObjectId];
                    BuildState = FacilityState.Idle;
                    return true;
                });
        }

        /// <summary>
        /// Refused while the press is under intervalTimeForPopup old or another object was touched
        /// last; openPopupState then lets CheckDurationTimeForPopup try again. A House opens the
        /// achievement UI on its selected tab. A Storage opens the special storage UI for the
        /// special id, otherwise the storage UI for this DataId, pressing its button when an
        /// indicator exists. Other types open nothing.
        /// </summary>
        private void OpenPopup()
        {
            // 창이 열리고 hotween tick 이후로 n초가 지나지 아직 이동하지 않았고
            // 마지막 Floating Object가 지금 이 Object라면
            if (Time.time - startTimeOfHOTween < intervalTimeForPopup || Farm.Instance.LatestTouchedObject != gameObject)
            {
                openPopupState = true;
                return;
            }

            // 현재 Object.Type에 따른 창 열기
            switch (Data.Type)
            {
                case FacilityType.House:
                {
                    var achievementUI = UI.UIManager.Instance.Open<UI.Large.AchievementUI>();
                    if (null != achievementUI)
                    {
                        achievementUI.Show(achievementUI.SelectedTab);
                    }
                    break;
                }
                case FacilityType.Storage:
                {
                    // The special storage id gets its own UI instead of the shared storage UI.
                    if (Data.Id == Define.SpecialStorageId)
                    {
                        UI.UIManager.Instance.Open<UI.Large.StorageSpecialUI>();
                    }
                    else
                    {
                        var storageUI = UI.UIManager.Instance.Open<UI.Large.StorageUI>();
                        if (null != storageUI)
                        {
                            storageUI.Show(DataId);
                            if (Indicator != null)
                            {
                                storageUI.OnBtn();
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// 현재 제작진행 UI 보이기
        /// </summary>
        public void ShowProgress()
        {
            // Set before the update so UpdateProgress writes into the popup on this first call.
            HasFloatingUI = true;
            UI.FloatingUI.FloatingProgress progress = UI.FloatingUI.FloatingUI.Instance.progress;
            progress.Show(gameObject, L.Facility(DataId));
            progress.SetInterruptCallback(HideProgress);
            // While a buy is still waiting for the server, instant completion is hooked later by
            // FacilityBuyAsync's server callback.
            if (!waitServerBuy)
            {
                progress.OnInstantComplete = new EventDelegate(OnInstantActivate);
            }

            UpdateProgress();
        }

        /// <summary>
        /// 현재 제작진행 UI 값 업데이트
        /// </summary>
        /// <returns>남은 시간</returns>
        int UpdateProgress()
        {
            // Remaining seconds = BuildTime − (now − CreateAt), clamped at 0.
            long createAt = Model.CreateAt;
            int buildTime = Data.BuildTime;
            long now = Timer.GetTimestamp();

            int elapsed = (int)(now - createAt);
            int remains = buildTime - elapsed;               // 남은 시간, 초
            // A build that is already over reports 0, which Constructing treats as complete.
            if (remains < 0)
            {
                remains = 0;
            }

            if (HasFloatingUI)
            {
                UI.FloatingUI.FloatingProgress progress = UI.FloatingUI.FloatingUI.Instance.progress;
                progress.Time = remains;
                // Fraction done. Example: BuildTime 120 with 30 seconds elapsed gives remains 90
                // and value 0.25.
                progress.Value = 1.0f - (float)remains / (float)buildTime;
            }

            return remains;
        }

        /// <summary>
        /// 현재 제작 진행 UI 감추기
        /// </summary>
        private void HideProgress()
        {
            // Does nothing unless this object owns the progress popup.
            if (!HasFloatingUI)
                return;

            HasFloatingUI = false;
            UI.FloatingUI.FloatingUI.Instance.progress.Hide();
        }

        /// <summary>
        /// 즉시완료를 했을 때 발생하는 이벤트
        /// </summary>
        private void OnInstantActivate()
        {
            // Remaining time is read from table data by DataId rather than from Data, then turned
            // into a cash price.
            long createAt = Model.CreateAt;
            int buildTime = ConstData.Instance.Facility[DataId].BuildTime;
            long now = Timer.GetTimestamp();
            int elapsed = (int)(now - createAt);
            int remains = buildTime - elapsed;               // 남은 시간, 초
            int value = Melvator.Util.Calculator.TimeToCashValue (remains);

            // With double-tap confirmation on and a price above 0, the first tap only shows a
            // warning and sets the alerted flag; the next tap goes on to the currency check.
            if(value > 0 && UnityUtils.GameSettings.IsDoubleClickToUseCash == true &&
                UI.Screen.FarmUI.Instance.IsCashUsageAlerted == false)
            {
                UI.Screen.FloatingMessage.Create(L.Get("BuyAlert"), UI.FloatingUI.FloatingUI.Instance.progress.btnComplete.gameObject);
                UI.Screen.FarmUI.Instance.IsCashUsageAlerted = true;
            }
            else if (User.Instance.CheckCurrency("10200000", value) == false)
            {
                // Not enough of the named currency opens the cash shop and resets the alert, so
                // the next attempt warns again.
                UI.Large.CashShopUI.OpenCashShop(null, "facility_activate");
                UI.Screen.FarmUI.Instance.IsCashUsageAlerted = false;
            }
            else
            {
                StartCoroutine(OnInstantActivateAsync());
            }
        }

        /// <summary>
        /// Remaining time is taken again when the request is built, so the server gets a value
        /// current at send time rather than at tap time.
        /// </summary>
        private IEnumerator OnInstantActivateAsync()
        {
            int buildTime = ConstData.Instance.Facility[DataId].BuildTime;
            long now = Timer.GetTimestamp();
            int elapsed = (int)(now - Model.CreateAt);
            int remains = buildTime - elapsed;               // 남은 시간, 초
            var helper = new Action.ActionHelper<Response.ResponseBase>(
                new GameAction.Facility.FacilityInstantCompleteAction(User.Instance.Context, ObjectId, DataId, remains) { GameObject = gameObject },
                false, !Tutorial.Tutorial.Instance.IsEnable(null));

            // On success the popup completes, the model is reloaded, Complete visuals show, and
            // Activate sends its own request that ends in Idle.
            yield return helper.StartCoroutine((Response.ResponseBase response) =>
                {
                    UI.Screen.FarmUI.Instance.IsCashUsageAlerted = false;
                    UI.FloatingUI.FloatingUI.Instance.progress.OnClickComplete();

                    Model = User.Instance.Facility[ObjectId];
                    BuildState = FacilityState.Complete;
                    HideProgress();
                    Activate();

                    Sound.SoundManager.Instance.PlaySound("se004_factory_lvup.ogg", Sound.SoundType.E_EFFECT_TYPE);
                    return true;
                },
                (Response.ResponseBase response) =>
                {
                    // The alert flag is reset on failure as well, so a retry warns again.
                    UI.Screen.FarmUI.Instance.IsCashUsageAlerted = false;
                    return false;
                });
        }

        #region Data Sync
        /// <summary>
        /// 서버 데이터로 업데이트 시킨다.
        /// </summary>
        public void UpdateModel(FacilityModel model)
        {
            // Only the reference changes: no visuals, rotation or terrain entries follow, so
            // callers needing those must refresh them.
            Model = model;
        }
        #endregion

        /// <summary>
        /// 가축 Object Drag moving 
        /// </summary>
        protected void DraggingLivestocks()
        {
            // Only cages own livestock; every other type returns at once.
            if (Data.Type != FacilityType.Cage)
            {
                return;
            }

            for (int i = 0, max = Model.Livestocks.Count; i < max; i++)
            {
                var livestockId = Model.Livestocks[i];
                // Livestock ids not on the terrain or not of Livestock type are skipped.
                if (Farm.Instance.Terrain.Facilities.ContainsKey(livestockId) == false)
                {
                    continue;
                }

                var livestock = Farm.Instance.Terrain.Facilities[livestockId] as Livestock;
                if (null == livestock)
                {
                    continue;
                }

                livestock.PauseWalk();
            }
        }

        /// <summary>
        /// 가축 Object Land 
        /// </summary>
        public void LandLivestocks()
        {
            // Mirror of DraggingLivestocks: resumes walking for each listed livestock that is on
            // the terrain.
            if (Data.Type != FacilityType.Cage)
            {
                return;
            }

            for (int i = 0, max = Model.Livestocks.Count; i < max; i++)
            {
                var livestockId = Model.Livestocks[i];
                if (Farm.Instance.Terrain.Facilities.ContainsKey(livestockId) == false)
                {
                    continue;
                }

                var livestock = Farm.Instance.Terrain.Facilities[livestockId] as Livestock;
                if (null == livestock)
                {
                    continue;
                }

                livestock.ResumeWalk();
            }
        }

        /// <summary>
        /// Fruit trees and bushes move their helper object after a rotation; objects not on the
        /// terrain under this ObjectId, such as unbought previews, are skipped.
        /// </summary>
        protected void CheckFruitTreeHelpMelvator()
        {
            if (Data.Type != FacilityType.FruitBush && Data.Type != FacilityType.FruitTree)
            {
                return;
            }

            if (Farm.Instance.Terrain.Facilities.ContainsKey(ObjectId) == false)
            {
                return;
            }

            var fruitTree = Farm.Instance.Terrain.Facilities[ObjectId] as FruitTree;
            if (fruitTree == null)
            {
                return;
            }

            fruitTree.RepositionHelpObject();
        }

        /// <summary>
        /// Choice order: the construction sound whenever the model is in progress, then the deco
        /// sound, then a per-data-id switch. Ids not in the switch play nothing; a missing model or
        /// data logs an error and plays nothing.
        /// </summary>
        protected void PlaySoundByClick()
        {
            string soundName = null;
            if (Model == null || Data == null)
            {
                Debug.LogErrorFormat("Facility Model or Data Info is null {0} {1} {2}", new object[]{gameObject.name, Model, Data});
                return;
            }

            // Checks the model's state directly rather than BuildState.
            if (Model.GetBuildState() == FacilityState.InProgress)
            {
                // 시설물 건설중에는 건설중 전용 소리 플레이
                soundName = "se107_tap_construction_object.ogg";
            }
            else if (Data.Type == FacilityType.Deco)
            {
                // 꾸미기 아이템 클릭
                soundName = "se127_tap_deco.ogg";
            }

            // Only reached when neither the construction nor the deco sound was chosen.
            if (soundName == null)
            {
                //시설물 사운드는 따로 플레이 조건을 걸어줌
                switch (DataId)
                {
                    case "3000":
                    {
                        // 밭
                        soundName = "tap_field.ogg";
                        break;
                    }
                    case "1001":
                    {
                        // 피그넌트 하우스
                        soundName = "se077_tap_myhouse.ogg";
                        break;
                    }
                    case "4000":
                    {
                        // 졸툰 메탈 공장
                        soundName = "se096_tap_qlmetfactory.ogg";
                        break;
                    }
                    case "4010":
                    {
                        //졸틴 베이트 공장
                        soundName = "se097_tap_baitfactory.ogg";
                        break;
                    }
                    case "4021":
                    {
                        // 오븐
                        soundName = "se099_tap_oven.ogg";
                        break;
                    }
                    case "4030":
                    {
                        // 쿠키 오븐
                        soundName = "tap_cookieoven.ogg";
                        break;
                    }
                    case "4031":
                    {
                        // 후라이팬
                        soundName = "se104_tap_fryingpan.ogg";
                        break;
                    }
                    case "4020":
                    {
                        // 쿠킹 웍
                        soundName = "se098_tap_cookingball.ogg";
                        break;
                    }
                    case "4022":
                    {
                        // 쥬서
                        soundName = "se100_tap_juicer.ogg";
                        break;
                    }
                    case "4023":
                    {
                        // 쿠킹 팟
                        soundName = "tap_cookingpot.ogg";
                        break;
                    }

                    case "4024":
                    {
                        // 셔벗 메이커
                        soundName = "se102_tap_sherbetmaker.ogg";
                        break;
                    }
                    case "4032":
                    {
                        // 젤리 메이커
                        soundName = "se105_tap_jellymaker.ogg";
                        break;
                    }
                    case "4033":
                    {
                        // 케이크 공장
                        soundName = "tap_cakefactory.ogg";
                        break;
                    }
                    case "4501":
                    {
                        // 유제품 공장
                        soundName = "tap_dairyfactory.ogg";
                        break;
                    }
                    case "4502":
                    {
                        // 슈가 공장
                        soundName = "tap_sugarfactory.ogg";
                        break;
                    }
                    case "4503":
                    {
                        // 졸트 그릴
                        soundName = "tap_grill.ogg";
                        break;
                    }
                    case "4504":
                    {
                        // 파이버 공장
                        soundName = "tap_fiberfactory.ogg";
                        break;
                    }
                    case "4505":
                    {
                        // 재봉틀
                        soundName = "tap_sewingmachine.ogg";
                        break;
                    }
                    case "4506":
                    {
                        // 졸트너 카페
                        soundName = "tap_cafe.ogg";
                        break;
                    }
                    case "4507":
                    {
                        // 프라이어
                        soundName = "tap_fryer.ogg";
                        break;
                    }
                    case "4508":
                    {
                        // 어분 공장
                        soundName = "tap_fishfeedfactory.ogg";
                        break;
                    }
                    case "4509":
                    {
                        // 핫도그 공장
                        soundName = "tap_hotdogfactory.ogg";
                        break;
                    }
                    case "4510":
                    {
                        // 보석 제작소
                        soundName = "tap_jewelprocessing.ogg";
                        break;
                    }
                    case "4511":
                    {
                        // 졸턴의 집(팩토리 클릭시)
                        soundName = "tap_qltonhome.ogg";
                        break;
                    }
                    case "4601":
                    case "4602":
                    {
                        // 도서 제작소
                        soundName = "tap_bookfactory.ogg";
                        break;
                    }
                    case "4603":
                    case "4604":
                    {
                        // 양초젤 공장
                        soundName = "tap_candlefactory.ogg";
                        break;
                    }
                    // Random.Range with ints excludes the upper bound, so values 0–99 pick the
                    // first clip 80% of the time (values under 80) and the second 20%.
                    case "6102":
                    {
                        // 소
                        soundName = (Random.Range(0, 100) < 80 ? "se110_tap_cow1.ogg" : "se111_tap_cow2.ogg");
                        break;
                    }
                    case "6101":
                    {
                        // 닭
                        soundName = (Random.Range(0, 100) < 80 ? "se108_tap_chickien1.ogg" : "se109_tap_chickien2.ogg");
                        break;
                    }
                    case "6103":
                    {
                        // 벌
                        soundName = (Random.Range(0, 100) < 80 ? "se112_tap_bee1.ogg" : "se113_tap_bee2.ogg");
                        break;
                    }
                    case "6104":
                    {
                        // 돼지
                        soundName = "tap_pig.ogg";
                        break;
                    }
                    case "6051":
                    {
                        // 졸텐의 보육원
                        soundName = "tap_nursery.ogg";
                        break;
                    }
                    case "17000":
                    {
                        // 가챠 머신            
                        soundName = "se095_tap_gacha.ogg";
                        break;
                    }
                    case "19001":
                    {
                        // 관목
                        soundName = "se119_tap_shrub.ogg";
                        break;
                    }
                    case "19002":
                    {
                        // 나무
                        soundName = "se118_tap_wood.ogg";
                        break;
                    }
                    case "19003":
                    {
                        // 이탄지
                        soundName = "tap_marsh.ogg";
                        break;
                    }
                    case "19004":
                    {
                        // 돌
                        soundName = "tap_stone.ogg";
                        break;
                    }
                    case "19005":
                    {
                        // 바위
                        soundName = "tap_rock.ogg";
                        break;
                    }
                }
            }

            if (soundName != null)
            {
                Sound.SoundManager.Instance.PlaySound(soundName, Sound.SoundType.E_EFFECT_TYPE);
            }
        }

        /// <summary>
        /// While visiting, any indicator is destroyed. At home an existing indicator is kept;
        /// otherwise the prefab is made, aimed at this object and raised by 1.
        /// </summary>
        public void ShowAchievementIndicator()
        {
            if (User.Instance.IsVisiting == true)
            {
                if (null != Indicator)
                {
                    Destroy(Indicator.gameObject);
                    Indicator = null;
                }

                return;
            }

            if (null != Indicator)
            {
                return;
            }

            var prefab = Assets.Load<GameObject>("UI/Prefab/UI/MyHouseIndicator.prefab");
            if (null == prefab)
            {
                return;
            }

            var go = Instantiate(prefab) as GameObject;

            // The prefab is assumed to carry a FacilityIndicator; Target is set on it directly.
            Indicator = go.GetComponent<UI.Screen.FacilityIndicator>();
            Indicator.Target = gameObject;
            Indicator.PositionOffset.y = 1.0f;
        }

        /// <summary>
        /// Only two data ids get this indicator. It is removed while visiting, kept if one exists,
        /// and made only when the storage can still be expanded. A prefab instance without the
        /// component is destroyed, and the indicator is raised by 2.
        /// </summary>
        public void CreateExpandStorageIndicator()
        {
            if (DataId != Define.MelvatorHouseId && DataId != Define.StorageId)
            {
                return;
            }

            if (User.Instance.IsVisiting == true)
            {
                if (null != Indicator)
                {
                    Destroy(Indicator.gameObject);
                    Indicator = null;
                }

                return;
            }

            if (null != Indicator)
            {
                return;
            }

            // An indicator is made only while expansion is still possible.
            if (Melvator.Util.CommonHelper.CheckExpandableStorage(DataId) == false)
            {
                return;
            }

            var prefab = Assets.Load<GameObject>("UI/Prefab/UI/ExpandStorageIndicator.prefab");
            if (null == prefab)
            {
                return;
            }

            var go = Instantiate(prefab) as GameObject;
            var indicator = go.GetComponent<UI.Screen.ExpandStorageIndicator>();
            if (indicator == null)
            {
                Destroy(go);
                return;
            }

            indicator.Target = gameObject;
            indicator.PositionOffset.y = 2.0f;
            Indicator = indicator;
        }

        /// <summary>
        /// Grows the edit selection along a line of same-type objects. The first call (None) finds
        /// both the row and the column runs around the first selected object, lands this object and
        /// keeps the longer run, with ties going to the row. Later calls land everything, re-add
        /// this object and take the run in the other direction. Marking visibility and the edit
        /// manager's marks, exceptions and hit priorities are then refreshed.
        /// </summary>
        public void SelectLine()
        {
            var selected = StaticObjects.Instance.FacilitySelected;
            if (selected.Count <= 0)
            {
                return;
            }

            var editModeMgr = Farm.Instance.EditModeMgr;

            var markingMgr = editModeMgr.MarkingObjMgr;
            if (markingMgr == null)
            {
                return;
            }

            var facilities = new List<Facility>();
            // Both runs are measured from the first selected object's floating cell before
            // anything is landed.
            if (selectType == SelectType.None)
            {
                var rowLine = SelectLine("row");
                var colLine = SelectLine("col");

                Land();
                // Example: a row run of 3 and a column run of 3 picks the row.
                if (rowLine.Count >= colLine.Count)
                {
                    for (int i = 0; i < rowLine.Count; i++)
                    {
                        StaticObjects.Instance.FacilitySelected.Add(rowLine[i]);
                        rowLine[i].Facility.IsFloating = true;
                        rowLine[i].Facility.IsMoving = true;
                        facilities.Add(rowLine[i].Facility);
                    }
                    selectType = SelectType.Row;
                }
                else
                {
                    for (int i = 0; i < colLine.Count; i++)
                    {
                        StaticObjects.Instance.FacilitySelected.Add(colLine[i]);
                        colLine[i].Facility.IsFloating = true;
                        colLine[i].Facility.IsMoving = true;
                        facilities.Add(colLine[i].Facility);
                    }
                    selectType = SelectType.Col;
                }
            }
            else
            {
                // Landing everything clears the selection list, so this object is added back right
                // after, followed by the new run.
                editModeMgr.TryLandAllEdit(true);

                // 앞에 바로 추가해버리면, 착륙에 의한 리스트 클리어 효과가 무색해진다.
                // 현재 선택한 시설물이 포함되지 않을 것으로 예상되어 미리 추가해 둔다.
                StaticObjects.Instance.FacilitySelected.Add(new UnityUtils.FacilityEditInfo()
                    {
                        Facility = this,
                        OriginalCol = Col,
                        OriginalRow = Row,
                        IsRotate = IsRotate
                    });
                facilities.Add(this);

                if (selectType == SelectType.Row)
                {
                    var selectLine = SelectLine("col");
                    for (int i = 0; i < selectLine.Count; i++)
                    {
                        StaticObjects.Instance.FacilitySelected.Add(selectLine[i]);
                        selectLine[i].Facility.IsFloating = true;
                        selectLine[i].Facility.IsMoving = true;
                        facilities.Add(selectLine[i].Facility);
                    }

                    selectType = SelectType.Col;
                }
                else
                {
                    var selectLine = SelectLine("row");
                    for (int i = 0; i < selectLine.Count; i++)
                    {
                        StaticObjects.Instance.FacilitySelected.Add(selectLine[i]);
                        selectLine[i].Facility.IsFloating = true;
                        selectLine[i].Facility.IsMoving = true;
                        facilities.Add(selectLine[i].Facility);
                    }

                    selectType = SelectType.Row;
                }
            }

            // Every marking is shown and its facility hidden, then the selected objects and this
            // one are switched back to visible facilities.
            editModeMgr.MarkingObjMgr.AllShowMarkingHideFacility();

            for (int i = 0; i < facilities.Count; i++)
            {
                editModeMgr.MarkingObjMgr.HideMarkingShowFacility(facilities[i]);
            }
            editModeMgr.MarkingObjMgr.HideMarkingShowFacility(this);

            // 선택된 시설물들의 드래그 모션에 맞게 마킹도 움직인다.
            editModeMgr.UpdateSelectedMarksEdit();
            editModeMgr.UpdateExceptObjectId();
            editModeMgr.UpdateHitPriority();
        }

        /// <summary>
        /// Collects the unbroken run of same-data-id objects on the base object's row or column,
        /// excluding this object. The signed offset row difference plus column difference splits
        /// them into before and after lists; offset 0 is skipped. Each side is sorted and walked
        /// outward from the base, stopping at the first gap.
        /// </summary>
        private List<UnityUtils.FacilityEditInfo> SelectLine(string type)
        {
            List<UnityUtils.FacilityEditInfo> selectedLine = new List<UnityUtils.FacilityEditInfo>();
            var selected = StaticObjects.Instance.FacilitySelected;
            if (selected.Count <= 0)
            {
                return selectedLine;
            }

            // The first selected entry is the base; its floating cell, not its committed cell,
            // sets the line.
            var baseFacility = selected[0];
            var beforeLine = new List<UnityUtils.FacilityEditInfo>();
            var afterLine = new List<UnityUtils.FacilityEditInfo>();

            foreach (var item in Farm.Instance.Terrain.Facilities)
            {
                if (item.Key == ObjectId)
                {
                    continue;
                }
                var data = item.Value.Data;
                if (data == null)
                {
                    continue;
                }
                if (data.Id != Data.Id)
                {
                    continue;
                }

                if ((type == "row" && item.Value.Row == baseFacility.Facility.floatingRow) ||
                    (type == "col" && item.Value.Col == baseFacility.Facility.floatingCol))
                {
                    var facility = new UnityUtils.FacilityEditInfo()
                    {
                        Facility = item.Value,
                        OriginalCol = item.Value.Col,
                        OriginalRow = item.Value.Row,
                        IsRotate = item.Value.IsRotate
                    };

                    // Only one of the two differences is non-zero on a single row or column, so
                    // the sum is the signed distance along the line.
                    var deltaOr = item.Value.Row - baseFacility.Facility.floatingRow + (item.Value.Col - baseFacility.Facility.floatingCol);
                    if (deltaOr < 0)
                    {
                        beforeLine.Add(facility);
                    }
                    else if (deltaOr > 0)
                    {
                        afterLine.Add(facility);
                    }
                }
            }

            SortList(ref beforeLine, baseFacility);
            SortList(ref afterLine, baseFacility);

            // Example: base at col 5 on a row, same-id objects at cols 4, 6, 7 and 9 give before
            // offset −1 and after offsets 1, 2 and 4; the run keeps cols 4, 6 and 7 and stops at 9
            // because 4−2 is not 1.
            int select = 0;
            for (int i = beforeLine.Count - 1; i >= 0; i--)
            {
                int delta = beforeLine [i].OriginalRow - baseFacility.Facility.floatingRow + (beforeLine [i].OriginalCol - baseFacility.Facility.floatingCol);
                if (Mathf.Abs(select - delta) != 1)
                {
                    break;
                }

                select = delta;
                selectedLine.Add(beforeLine [i]);
            }
            select = 0;
            for (int i = 0; i < afterLine.Count; i++)
            {
                int delta = afterLine [i].OriginalRow - baseFacility.Facility.floatingRow + (afterLine [i].OriginalCol - baseFacility.Facility.floatingCol);
                if (Mathf.Abs(select - delta) != 1)
                {
                    break;
                }

                select = delta;
                selectedLine.Add(afterLine [i]);
            }
            return selectedLine;
        }

        /// <summary>
        /// Sorts in place by the same signed offset from the origin's floating cell, smallest
        /// first.
        /// </summary>
        private void SortList(ref List<UnityUtils.FacilityEditInfo> list, UnityUtils.FacilityEditInfo origin)
        {
            list.Sort(delegate(UnityUtils.FacilityEditInfo x, UnityUtils.FacilityEditInfo y)
                {
                    int xDelta = x.OriginalRow - origin.Facility.floatingRow + (x.OriginalCol - origin.Facility.floatingCol);
                    int yDelta = y.OriginalRow - origin.Facility.floatingRow + (y.OriginalCol - origin.Facility.floatingCol);
                    if (xDelta < yDelta)
                    {
                        return -1;
                    }
                    else if (xDelta > yDelta)
                    {
                        return 1;
                    }
                    else
                        return 0;
                }
            );
        }

        /// <summary>
        /// Only fences, roads and fields can form lines, and only while the whole selection is
        /// landable. Returns true when another object of the same data id, not in a
        /// multi-selection, lies exactly one cell away in the direction checked for the current
        /// selectType.
        /// </summary>
        public bool IsLining()
        {

            if (Data.Type == FacilityType.Deco)
            {
                if (Data.DecoType != DecoType.Fence && Data.DecoType != DecoType.Road)
                {
                    return false;
                }
            }
            else if (Data.Type != FacilityType.Field)
            {
                return false;
            }

            // An unlandable selection never counts as a line.
            if (Farm.Instance.EditModeMgr.IsAllLandable() == false)
            {
                return false;
            }

            foreach (var item in Farm.Instance.Terrain.Facilities)
            {
                if (item.Key == ObjectId)
                {
                    continue;
                }
                var data = item.Value.Data;
                if (data == null)
                {
                    continue;
                }
                if (data.Id != Data.Id)
                {
                    continue;
                }
                // Selected objects are ignored only when more than one is selected.
                if (StaticObjects.Instance.FacilitySelected.Count > 1 && IsSelected(item.Value.ObjectId) == true)
                {
                    continue;
                }

                // Row mode compares objects in the same column by row distance, and Col mode
                // compares objects in the same row by column distance; None uses the sum of both
                // distances, so only direct neighbours give 1.
                int distanceOffset = 0;
                if ( selectType == SelectType.Row && item.Value.Col == floatingCol)
                {
                    distanceOffset = Mathf.Abs(item.Value.Row - floatingRow);
                } else if (selectType == SelectType.Col && item.Value.Row == floatingRow)
                {
                    distanceOffset = Mathf.Abs(item.Value.Col - floatingCol);
                }
                if (selectType == SelectType.None)
                {
                    distanceOffset = Mathf.Abs(item.Value.Col - floatingCol) + Mathf.Abs(item.Value.Row - floatingRow);
                }

                if (distanceOffset == 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear scan of the selection comparing object ids.
        /// </summary>
        private bool IsSelected(string objectId)
        {
            var selected = StaticObjects.Instance.FacilitySelected;
            for (int i = 0; i < selected.Count; i++)
            {
                if (selected [i].Facility.ObjectId == objectId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pressing a non-floor object in floor mode ends floor continue-placement and resets the
        /// line direction; floor objects go on to the normal edit drag.
        /// </summary>
        public void OnDraggingFloorEditStart()
        {
            // 바닥이 아니면 꾸미기 바닥 편집을 이어하기 상태를 종료해 보낸다.
            if (EditModeBase.IsFloorType(Data) == false)
            {
                Farm.Instance.EditModeMgr.FloorMode.LandFloating();
                Farm.Instance.EditModeMgr.FloorMode.EndFloating();

                selectType = SelectType.None;
                return;
            }
            // 선택된 오브젝트여야만 편집 가능
            OnDraggingEditStart();
        }

        /// <summary>
        /// Only selected objects start a group drag; the coroutine is started by name through
        /// OnDraggingEditCoroutineStr.
        /// </summary>
        public void OnDraggingEditStart()
        {
            // 선택된 오브젝트여야만 편집 가능
            if (IsSelected(ObjectId) == false)
            {
                return;
            }
            StartCoroutine(OnDraggingEditCoroutineStr);
        }

        /// <summary>
        /// 드래그 상태라면 유지, 버튼이 Up일 경우 드래그 중단.
        /// </summary>
        private IEnumerator CheckDraggingEditState()
        {
            // Runs next to OnDraggingEditCoroutine and clears isDraggingEdit on release.
            while (true)
            {
                if (Input.GetMouseButtonUp(0) == true)
                {
                    isDraggingEdit = false;
                    break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Drags the whole selection as one group. Each object keeps its own grab offset, stored in
        /// lists indexed by selection position, so the selection must keep its order and size for
        /// the whole drag. Every frame all objects follow the pointer cell plus their offset, the
        /// edge scroll applies, fences and marks update, and one landability colour tints the
        /// group. On release floating cells become anchors again; a multi-touch lands the group and
        /// a normal release shows the edit menu on the first selected object.
        /// </summary>
        private IEnumerator OnDraggingEditCoroutine()
        {
            isDraggingEdit = true;
            StartCoroutine (CheckDraggingEditStateStr);

            UnityUtils.MainCamera.Instance.Hold();

            var selected = StaticObjects.Instance.FacilitySelected;

            List<int> prevFloatingCol = new List<int>();
            List<int> prevFloatingRow = new List<int>();
            List<int> deltaFloatingCol = new List<int>();
            List<int> deltaFloatingRow = new List<int>();
            List<Fence> fences = new List<Fence>();
            // Every selected object takes the same starting pointer cell, so the offsets keep the
            // group's shape. Example: objects at (3,3) and (4,3) with the pointer at (3,3) get
            // offsets (0,0) and (1,0).
            for (int i = 0; i < selected.Count; i++)
            {
                var facility = selected[i].Facility;
                facility.IsDragging = true;
                facility.DraggingLivestocks();

                int originalFloatingCol = facility.floatingCol;
                int originalFloatingRow = facility.floatingRow;

                Coordinate.GetIndexByScreenPoint(Input.mousePosition, out facility.floatingCol, out facility.floatingRow);
                prevFloatingCol.Add(facility.floatingCol);
                prevFloatingRow.Add(facility.floatingRow);

                // 선택된 점이 object의 기준점
                deltaFloatingCol.Add(originalFloatingCol - facility.floatingCol);
                deltaFloatingRow.Add(originalFloatingRow - facility.floatingRow);

                fences.Add(facility.GetComponent<Fence>());
            }

            bool isMultiTouched = false;

            while (isDraggingEdit)
            {
                if (Input.GetMouseButtonUp(0) == true)
                {
                    break;
                }

                // 드래그 도중 멀티터치시 저장 처리
                if (Input.touchCount >= 2)
                {
                    isMultiTouched = true;
                    break;
                }

                Vector3 xzIntersect = Coordinate.GetXZIntersectByScreenPoint(Input.mousePosition);
                // All objects read the same pointer cell and add their own offset.
                for (int i = 0; i < selected.Count; i++)
                {
                    var facility = selected[i].Facility;
                    Coordinate.GetIndexByXZIntersect(xzIntersect, out facility.floatingCol, out facility.floatingRow);
                    prevFloatingCol[i] = facility.floatingCol;
                    prevFloatingRow[i] = facility.floatingRow;

                    facility.transform.position = Coordinate.CalcStructPosition(facility.floatingCol + deltaFloatingCol[i], facility.floatingRow + deltaFloatingRow[i], facility.ColSize, facility.RowSize);
                }

                var viewport = Camera.main.ScreenToViewportPoint(Input.mousePosition);
                var duration = 0.001f;
                var move = 0.12f;

                // Same edge scrolling as in Dragging: 15% margins and a 0.12 diagonal step.
                if (viewport.x <= 0.15f)
                {
                    UnityUtils.MainCamera.Instance.MoveBy(new Vector3(-move, 0, move), duration);
                    yield return new WaitForSeconds(duration);
                }
                else if (viewport.x >= 0.85f)
                {
                    UnityUtils.MainCamera.Instance.MoveBy(new Vector3(move, 0, -move), duration);
                    yield return new WaitForSeconds(duration);
                }
                else if (viewport.y <= 0.15f)
                {
                    UnityUtils.MainCamera.Instance.MoveBy(new Vector3(-move, 0, -move), duration);
                    yield return new WaitForSeconds(duration);
                }
                else if (viewport.y >= 0.85f)
                {
                    UnityUtils.MainCamera.Instance.MoveBy(new Vector3(move, 0, move), duration);
                    yield return new WaitForSeconds(duration);
                }

                // One unlandable object turns the whole group the not-landable colour.
                bool isAllLandable = true;

                // 울타리 및 마킹 위치 조정
                for (int i = 0; i < selected.Count; i++)
                {
                    if (null != fences[i])
                    {
                        fences[i].UpdateLink(true);
                    }
                    var facility = selected[i].Facility;
                    Farm.Instance.EditModeMgr.UpdateSelectedMarks(facility, deltaFloatingCol[i], deltaFloatingRow[i]);
                    isAllLandable &= User.Instance.IsLandable(floatingCol + deltaFloatingCol[i], floatingRow + deltaFloatingRow[i], ColSize, RowSize, ObjectId,
                        StaticObjects.Instance.FacilitySelectedObjectId, selected[i].Facility.Data);
                }

                // 이동 가능여부에 따른 컬러 설정
                Color newColor = isAllLandable ? Color.white : ColorObject.NotLandableColor;
                for (int i = 0; i < selected.Count; i++)
                {
                    selected[i].Facility.ChangeColor (newColor);
                }

                yield return null;
            }

            // Offsets are added back so every floating cell names its object's anchor again before
            // landing or the menu.
            isDraggingEdit = false;
            // 선택 상자별 마무리
            for (int i = 0; i < selected.Count; i++)
            {
                var facility = selected[i].Facility;
                facility.floatingCol += deltaFloatingCol[i];
                facility.floatingRow += deltaFloatingRow[i];
                facility.IsDragging = false;
                if (null != fences[i])
                {
                    fences[i].UpdateLink(true);
                }
            }

            UnityUtils.MainCamera.Instance.Release();

            // A second finger lands the group through the edit menu's land action; a normal
            // release only opens the menu on the first selected object.
            if (isMultiTouched == true)
            {
                // 멀티터치시 착륙
                UI.FloatingUI.FloatingUI.Instance.EditMode.OnLand();
            }
            else
            {
                // 선택된 상자의 floatingMenu 열기
                if (selected.Count > 0)
                {
                    var baseFacility = selected[0].Facility;
                    UI.FloatingUI.FloatingUI.Instance.EditMode.Show(baseFacility.gameObject);
                }
            }
        }

        /// <summary>
        /// 개별 보관 가능 여부 체크
        /// </summary>
        public bool CanStore()
        {
            // Decos and Melvators can always be stored; factories only on the second track, when
            // built (Idle) and not producing.
            return (Data.Type == FacilityType.Deco || 
                    Data.Type == FacilityType.Melvator ||
                   (Data.Type == FacilityType.Factory && Data.Track == FactoryTrackType.Second && Model.GetBuildState() == FacilityState.Idle 
                    && Model.GetFactoryState(User.Instance) != FacilityState.InProgress));
        }

        /// <summary>
        /// 한 번에 보관 가능 여부 체크
        /// </summary>
        public bool CanStoreAll()
        {
            // Only decos can be stored together with others.
            return Data.Type == FacilityType.Deco;
        }

        /// <summary>
        /// Turns the selection's cells a quarter turn around the first selected object's floating
        /// cell; the objects' own rotation is not changed. Example with base (5,5): (7,5) → (5,7) →
        /// (3,5) → (5,3) → (7,5). Objects are then moved, fences relinked, marks updated and all
        /// tinted by whole-selection landability, and the line direction swaps.
        /// </summary>
        public void RotatePositionAll()
        {
            var selected = StaticObjects.Instance.FacilitySelected;
            if (selected.Count <= 1)
            {
                return;
            }

            int col = selected[0].Facility.floatingCol;
            int row = selected[0].Facility.floatingRow;

            // Only the first case that matches is applied, so offsets are handled as straight-line
            // ones; an object off both axes moves by its column offset only.
            for (int i = 1; i < selected.Count; i++)
            {
                Facility loopFacility = selected[i].Facility;
                int deltaCol = loopFacility.floatingCol - col;
                int deltaRow = loopFacility.floatingRow - row;

                if (deltaCol > 0)
                {
                    loopFacility.floatingCol -= deltaCol;
                    loopFacility.floatingRow += deltaCol;
                }
                else if (deltaRow > 0)
                {
                    loopFacility.floatingCol -= deltaRow;
                    loopFacility.floatingRow -= deltaRow;
                }
                else if (deltaCol < 0)
                {
                    loopFacility.floatingCol -= deltaCol;
                    loopFacility.floatingRow += deltaCol;
                }
                else if (deltaRow < 0)
                {
                    loopFacility.floatingCol -= deltaRow;
                    loopFacility.floatingRow -= deltaRow;
                }
            }

            for (int i = 0; i < selected.Count; i++)
            {
                var facility = selected[i].Facility;
                facility.transform.position = Coordinate.CalcStructPosition(
                    facility.floatingCol, facility.floatingRow, facility.ColSize, facility.RowSize);
            }

            // Landability is checked once for the whole selection after every object has moved.
            bool isLandable = Farm.Instance.EditModeMgr.IsAllLandable();
            for (int i = 0; i < selected.Count; i++)
            {
                var facility = selected[i].Facility;
                // 울타리에 따른 위치 조정
                Fence fence = facility.GetComponent<Fence>();
                if (null != fence)
                {
                    fence.UpdateLink(true);
                }
                Farm.Instance.EditModeMgr.UpdateSelectedMarks(facility);
                // 이동 가능여부에 따른 컬러 설정
                facility.ChangeColor(isLandable ? Color.white : ColorObject.NotLandableColor);
            }

            // 회전에 따른 가로세로 선택지 모드 변경
            if (selectType == SelectType.Row)
            {
                // A row becomes a column after a quarter turn and the other way round; None stays
                // None.
                selectType = SelectType.Col;
            }
            else if (selectType == SelectType.Col)
            {
                selectType = SelectType.Row;
            }
        }

        /// <summary>
        /// Plays the time-reduce effect under a child named "EffectPosition", or 1.5 units above
        /// the object when that child does not exist; its scale tween plays forward and the effect
        /// is destroyed after 4 seconds.
        /// </summary>
        public void ShowFacilityTimeReduceEffect()
        {
            var prefab = Assets.Load<GameObject>("Effect/ArchitectureEffect.prefab");
            if (prefab == null)
            {
                return;
            }

            var effect = Instantiate(prefab) as GameObject;
            if (effect == null)
            {
                return;
            }

            var effectPosition = transform.FindChild("EffectPosition");
            if (effectPosition != null)
            {
                effect.transform.parent = effectPosition;
                effect.transform.localPosition = Vector3.zero;
            }
            else
            {
                effect.transform.parent = transform;
                effect.transform.localPosition = new Vector3(0f, 1.5f, 0f);
            }

            // Objects with no TweenScale still get the effect, just without the scale animation.
            var tween = effect.GetComponent<TweenScale>();
            if (tween != null)
            {
                tween.PlayForward();
            }

            Destroy(effect, 4f);
        }
    }
}
