/*
 * Runs the floor edit mode, where only floor-type facilities can be picked and moved and floors
 * can be laid one after another. StartMode disables the colliders of every non-floor facility and
 * turns translucence-type facilities translucent. Both lists are recorded so EndMode can undo the
 * changes. Clicking a floor adds it to StaticObjects.Instance.FacilitySelected and makes it the
 * FloatingFacility. ContinueLand lands that floor, records it through OnLandFacility to derive a
 * step direction, then creates another floor with the same data id. SetDraggingState places the
 * new floor with FindLandPos next to PrevLandFacility. Clear and EndFloating reset the floating
 * and direction state that these methods share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Melvator.UI.Constant;
using Melvator.Types;
using Melvator.Net;
using Melvator.Net.MainNet;
using Melvator.Farm;
using Melvator.UI.Screen.Biz;
using Melvator.Util;
using Melvator.UnityUtils;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.Model;

using Melvator.UI.Screen;
public class EditModeFloor : EditModeBase
{
    /// <summary>
    /// Assigned in StartMode and used by EndMode, OnClickOtherFloor, EndFloating and ChangeSubMode,
    /// so StartMode must run before any of them.
    /// </summary>
    private EditModeMgr EditModeMgr;
    /// <summary>
    /// Set to true only by OnLandFacility after two landings in a straight line, and reset by
    /// Clear. It chooses which search branch FindLandPos uses.
    /// </summary>
    private bool isSetDir = false;
    /// <summary>
    /// ColDir and RowDir each hold -1, 0 or 1, the sign of the last step between landed floors.
    /// Example: a previous floor at (3,5) and a new one at (4,5) give ColDir 1 and RowDir 0.
    /// </summary>
    int ColDir = 0;
    int RowDir = 0;
    /// <summary>
    /// Holds only floor-type facilities, because SetFloatingFacility refuses any other type and
    /// keeps the old value instead.
    /// </summary>
    public Facility FloatingFacility = null;

    /// <summary>
    /// The last landed floor, used as the anchor for FindLandPos. Clear sets it to null, which
    /// starts a new chain.
    /// </summary>
    public Facility PrevLandFacility = null;

    // 인테리어 구매
    public bool isContinueLandMode = false;
    /// <summary>
    /// When isContinueLandMode is true, SetDraggingState places the new floor automatically next to
    /// PrevLandFacility instead of starting a drag. FindLandPos returns false whenever it is false.
    /// EndMode resets both flags.
    /// </summary>
    public bool isContinueLandModeWithPurchase = false;


    /// <summary>
    /// 농장 뒤쪽에 있는 파시리티들 보이게 하기
    /// </summary>
    private List<Facility> TranslucenceObjects = new List<Facility>();
    /// <summary>
    /// True between OnObjectTranslucence and OffObjectTranslucence.
    /// </summary>
    public bool IsOnTranslucenceMode = false;

    /// <summary>
    /// 뒷 사물 보이게 하기상태에서 Collider 사용하지 않도록 하기 위해 변수 관리
    /// </summary>
    private List<Collider> FacilityColliders = new List<Collider>();

    /// <summary>
    /// Resets the edit selection, the floating floor and the direction memory together. Because
    /// PrevLandFacility is also nulled, the next landing cannot take a direction from the landing
    /// before it.
    /// </summary>
    public override void Clear()
    {
        ClearAllEdit(false, true);
        PrevLandFacility = null;
        SetFloatingFacility(null);

        isSetDir = false;
        ColDir = 0;
        RowDir = 0;
    }

    // 편집모드 진입할 때
    public override void StartMode(EditModeMgr editmode)
    {
        // Stored first because later callbacks in this mode read it.
        EditModeMgr = editmode;
        FarmUI.Instance.EditSubModeUI.InitSubMode("editmode_1", "edit_hide_icon", L.Get("Btn.EditMode.FloorMode.On", true), L.Get("Btn.EditMode.FloorMode.Off", true));
        FarmUI.Instance.ActiveEditModeBtn(EditModeState.Floor);
        // 들어왔을 때 움직일 수 있는 Collider들 끄기
        OffFacilityColliders();

        // 땅 시설물이 아닌 것들을 투명하게 만든다
        OnObjectTranslucence();
    }

    // 편집모드 떠날 때
    public override void EndMode()
    {
        // Floating and selection state are dropped before colors and colliders are restored.
        Clear();

        OffObjectTranslucence();
        OnFacilityColliders();

        // Marking mode is ended whatever state the sub mode was left in.
        EditModeMgr.MarkingObjMgr.EndMarkingMode();
        isContinueLandMode = false;
        isContinueLandModeWithPurchase = false;
        // SetDraggingState and ContinueLand hide the home container, so leaving the mode shows it
        // again.
        FarmUI.Instance.homeContainer.gameObject.SetActive(true);

        base.EndMode();
    }

    /// <summary>
    /// Tears down the whole floating state, then starts newFacility through the same path as a
    /// fresh pick.
    /// </summary>
    public void OnReload(Facility newFacility)
    {
        EndFloating();
        SetDraggingState(newFacility);
    }

    public override void OnClickFacility(Facility facility)
    {
        // Only floor-type facilities become selectable. Clicking any other type lands the current
        // floor and ends floating.
        if (IsFloorType(facility.Data))
        {
            // 바닥 타입이면
            List<FacilityEditInfo> selected = StaticObjects.Instance.FacilitySelected;
            // Compares by ObjectId, so clicking a facility that is already selected does nothing
            // and no duplicate entry is added.
            for (int i = 0; i < selected.Count; ++i)
            {
                if (facility.ObjectId == selected[i].Facility.ObjectId)
                {
                    // 이미 추가된 시설물
                    return;                                                                         // 아무것도 실행하지 않고 끝낸다
                }
            }
            // Reads the floating floor through the farm's floor mode. If a different floor is
            // already floating, it is landed and replaced through OnClickOtherFloor; otherwise
            // pending edits are landed with TryLandAllEdit.
            if (Farm.Instance.EditModeMgr.FloorMode.FloatingFacility != null && !Farm.Instance.EditModeMgr.FloorMode.FloatingFacility.Equals(facility))
            {
                OnClickOtherFloor(facility);
            }
            else
            {
                TryLandAllEdit(false);
            }
            // Records the facility's column, row and rotation as they were when it was picked.
            StaticObjects.Instance.FacilitySelected.Add(new FacilityEditInfo
            {
                Facility = facility,
                OriginalCol = facility.Col,
                OriginalRow = facility.Row,
                IsRotate = facility.IsRotate
            });

            // The type check above guarantees that SetFloatingFacility accepts this facility.
            SetFloatingFacility(facility);

            facility.selectType = Facility.SelectType.None;
            facility.IsFloating = true;

            // The selection list has just changed, so marks, excluded ids and hit priority are
            // recomputed after the add.
            UpdateSelectedMarksEdit();
            UpdateExceptObjectId();
            UpdateHitPriority();

            FloatingUI.Instance.EditMode.Show(facility.gameObject);

        }
        else
        {
            // 바닥타입이 아니면
            LandFloating();
            // Runs for a non-floor click: the current floor is landed or discarded, then all
            // floating state and camera holds are released.
            EndFloating();
            facility.selectType = Facility.SelectType.None;
        }
    }


    /// <summary>
    /// Does nothing when no floor is floating. Otherwise it lands the current floor and calls
    /// Clear, which also forgets PrevLandFacility and the direction, then adopts otherFacility.
    /// </summary>
    public void OnClickOtherFloor(Facility otherFacility)
    {
        if (FloatingFacility == null)
        {
            return;
        }
        if (FloatingFacility.Equals(this))
        {
            return;
        }

        LandFloating();

        Clear();
        SetFloatingFacility(otherFacility);

        EditModeMgr.MarkingObjMgr.AllShowMarkingHideFacility();

    }

    /// <summary>
    /// Ends floating completely. It hides the floating UI without landing and releases the camera
    /// held by SetDraggingState. It then restores the home container, the edit buttons and, when
    /// present, the sub mode UI.
    /// </summary>
    public void EndFloating()
    {
        Clear();
        FloatingUI.Instance.EditMode.HideNoLand();
        MainCamera.Instance.Release();

        FarmUI.Instance.homeContainer.gameObject.SetActive(true);
        FloatingFacility = null;

        EditModeMgr.SetBtnUIs(true);
        if(FarmUI.Instance.EditSubModeUI != null)
        {
            FarmUI.Instance.EditSubModeUI.Activate(true);
        }
    }

    /// <summary>
    /// A floating floor is either committed to its place or destroyed; nothing happens when none is
    /// floating.
    /// </summary>
    public override void LandFloating()
    {
        if (FloatingFacility == null)
        {
            return;
        }
        ClearSelectedMarks(FloatingFacility);

        String objectId = FloatingFacility.ObjectId;
        // The floor is destroyed instead of landed when it has no object id, is not in the
        // terrain's facility map, or its model is stored.
        if (string.IsNullOrEmpty(objectId) || !Farm.Instance.Terrain.Facilities.ContainsKey(objectId) || FloatingFacility.Model.IsStored)
        {
            ClearAllEdit(false, true);
            GameObject.Destroy(FloatingFacility.gameObject);
        }
        else
        {
            // The bool returned by Land is not checked on this path.
            FloatingFacility.Land();
        }
    }

    // Land + 땅 추가 모드 진입
    public void ContinueLand()
    {
        // Captured before any Clear, because Clear and OnLandFacility can set FloatingFacility to
        // null.
        Facility recentLandedFacility = FloatingFacility;

        // With no floor, or a non-floor, floating, only the floating state is reset.
        if (recentLandedFacility == null || !IsFloorType(recentLandedFacility.Data))
        {
            Clear();
            return;
        }
        bool isLand = recentLandedFacility.Land();

        // On a failed landing the floor is dropped and floating ends, but only while isTryingBuy
        // is false. Otherwise state is left as it is.
        if (!isLand)
        {
            if (recentLandedFacility.isTryingBuy == false)
            {
                LandFloating();
                EndFloating();
            }
            return;
        }
        // Must run before ClearAllEdit so the direction is derived from this landing and
        // PrevLandFacility points at it.
        OnLandFacility(recentLandedFacility);

        ClearAllEdit(false, true);

        Facility facility;

        // Returns false when the data id is empty or, in continue mode, when FindLandPos finds no
        // free neighbour cell.
        bool isCreateNewFloorTypePosFacility = CreateFloatingFloor(out facility, recentLandedFacility);

        if (isCreateNewFloorTypePosFacility == false)
        {
            LandFloating();
            EndFloating();
            FarmUI.Instance.homeContainer.gameObject.SetActive(true);
            return;
        }

        // Registers the new floor as selected. When isContinueLandMode is false, SetDraggingState
        // has already run OnClickFacility, so this call stops at the duplicate check.
        OnClickFacility(facility);

        FarmUI.Instance.homeContainer.gameObject.SetActive(false);
        FarmUI.Instance.bottom.SlideDown();
    }

    /// <summary>
    /// Delegates using the landed floor's DataId.
    /// </summary>
    public bool CreateFloatingFloor(out Facility facility, Facility floatingFacility)
    {
        return CreateFloatingFloor(out facility, floatingFacility.DataId);
    }

    /// <summary>
    /// Returns false and sets facility to null on an empty dataId; otherwise the result comes from
    /// SetDraggingState.
    /// </summary>
    public bool CreateFloatingFloor(out Facility facility, String dataId)
    {
        if (string.IsNullOrEmpty(dataId))
        {
            facility = null;
            return false;
        }

        // 수납된 바닥이 있으면 그것을 쓰고 없으면 임시바닥을 만든다.
        FacilityModel model = null;
        string objectId = null;

        // Reuses a stored instance of the same data id when the user has one; otherwise a
        // temporary facility is built.
        if (User.Instance.TryGetStoredFacility(dataId, out objectId, out model))
        {
            facility = Farm.Instance.CreateFacility(objectId, model);
        }
        else
        {
            facility = Farm.Instance.CreateTempFacility(dataId);
        }

        return SetDraggingState(facility);
    }

    /// <summary>
    /// Normal mode selects the floor and starts a drag. Continue mode shows the UI, then moves the
    /// floor next to PrevLandFacility and centres the camera on it. It returns false only when no
    /// neighbour cell is free.
    /// </summary>
    public bool SetDraggingState(Facility floatingFacility)
    {
        SetFloatingFacility(floatingFacility);

        FarmUI.Instance.homeContainer.gameObject.SetActive(false);
        FarmUI.Instance.bottom.Hide();

        if (!Farm.Instance.EditModeMgr.FloorMode.isContinueLandMode)
        {
            OnClickFacility(floatingFacility);

            floatingFacility.OnDraggingEditStart();
        }
        else
        {
            FloatingUI.Instance.EditMode.Show(floatingFacility.gameObject);
            Coordinate.GetIndexByScreenPoint(Input.mousePosition, out floatingFacility.floatingCol, out floatingFacility.floatingRow);
            bool findPosResult = FindLandPos(floatingFacility, out floatingFacility.floatingCol, out floatingFacility.floatingRow);
            // With no landable neighbour, the floating position is reset to (0,0) and the caller
            // decides what to do next.
            if (!findPosResult)
            {
                floatingFacility.floatingCol = 0;
                floatingFacility.floatingRow = 0;
                return false;
            }
            // Snaps the transform to the grid position of the found cell for the facility's
            // footprint.
            floatingFacility.transform.position = Coordinate.CalcStructPosition(
                    floatingFacility.floatingCol, floatingFacility.floatingRow, floatingFacility.ColSize, floatingFacility.RowSize);


            Color theColor = Color.white;
            floatingFacility.ChangeColor(theColor);

            FloatingUI.Instance.EditMode.MoveFloating(floatingFacility);

            // Releasing before MoveTo lets the camera move; Hold then keeps it there until
            // EndFloating releases it.
            MainCamera.Instance.Release();
            MainCamera.Instance.MoveTo(floatingFacility.transform.position, 0.01f);
            MainCamera.Instance.Hold();
        }
        return true;
    }

    /// <summary>
    /// Stores the first landing only. Later landings set ColDir and RowDir from the sign of the
    /// step. Example: previous (3,5), current (3,4) gives ColDir 0, RowDir -1 and isSetDir true. A
    /// diagonal step such as (3,5) to (4,6) calls Clear, which also drops the floating floor and
    /// direction, and restarts the chain at the current floor. Landing on the same cell leaves both
    /// at 0 but still sets isSetDir.
    /// </summary>
    public override void OnLandFacility(Facility curFacility)
    {
        if (PrevLandFacility == null)
        {
            PrevLandFacility = curFacility;
            return;
        }

        ColDir = 0;
        RowDir = 0;


        if (curFacility.Col != PrevLandFacility.Col)
        {
            ColDir = curFacility.Col - PrevLandFacility.Col > 0 ? 1 : -1;
        }

        if (curFacility.Row != PrevLandFacility.Row)
        {
            RowDir = curFacility.Row - PrevLandFacility.Row > 0 ? 1 : -1;
        }

        if (ColDir != 0 && RowDir != 0)
        {
            Clear();
            PrevLandFacility = curFacility;
            return;
        }

        PrevLandFacility = curFacility;
        isSetDir = true;
    }

    /// <summary>
    /// null always clears the floating floor. A non-floor argument is ignored and the previous
    /// value stays.
    /// </summary>
    public void SetFloatingFacility(Facility floatingFacility)
    {
        if (floatingFacility == null)
        {
            FloatingFacility = null;
            return;
        }
        if (!IsFloorType(floatingFacility.Data))
        {
            return;
        }

        FloatingFacility = floatingFacility;
    }

    /// <summary>
    /// 이전에 놓은 바닥 옆에서 놓을 수 있는 위치를 찾는다.
    /// 방향이 정해져 있으면 진행 방향, 옆 방향, 반대 방향 순으로 찾는다.
    /// </summary>
    public bool FindLandPos(Facility facility, out int tempCol, out int tempRow)
    {
        tempCol = -1;
        tempRow = -1;
        if (!isContinueLandMode)
        {
            return false;
        }
        if (PrevLandFacility == null)
        {
            return false;
        }
        tempCol = PrevLandFacility.Col;
        tempRow = PrevLandFacility.Row;

        if (!isSetDir)
        {
            int[] offsets = { -1, 1 };
            foreach (int offset in offsets)
            {
                if (User.Instance.IsLandable(PrevLandFacility.Col + offset, PrevLandFacility.Row, PrevLandFacility.ColSize, PrevLandFacility.RowSize, facility.ObjectId, facility.Data))
                {
                    tempCol = PrevLandFacility.Col + offset;
                    tempRow = PrevLandFacility.Row;
                    return true;
                }
            }
            foreach (int offset in offsets)
            {
                if (User.Instance.IsLandable(PrevLandFacility.Col, PrevLandFacility.Row + offset, PrevLandFacility.ColSize, PrevLandFacility.RowSize, facility.ObjectId, facility.Data))
                {
                    tempCol = PrevLandFacility.Col;
                    tempRow = PrevLandFacility.Row + offset;
                    return true;
                }
            }
        }
        else
        {
            int[,] candidates =
            {
                { ColDir, RowDir },
                { RowDir, ColDir },
                { -ColDir, -RowDir },
                { -RowDir, -ColDir },
            };
            for (int i = 0; i < candidates.GetLength(0); ++i)
            {
                int nextCol = PrevLandFacility.Col + candidates[i, 0];
                int nextRow = PrevLandFacility.Row + candidates[i, 1];
                if (User.Instance.IsLandable(nextCol, nextRow, facility.ColSize, facility.RowSize, facility.ObjectId, facility.Data))
                {
                    tempCol = nextCol;
                    tempRow = nextRow;
                    return true;
                }
            }
        }

        tempCol = PrevLandFacility.Col;
        tempRow = PrevLandFacility.Row;
        return false;
    }

    #region 바닥타입이 아닌 펌리티들을 보이게, 핏 되게, 배치가 가능하게 현란한 처리를...
    /// <summary>
    /// 편집모드에서 모두수납 눌렀을 때 하는 처리
    /// </summary>
    /// <param name="landFailIdList"></param>
    public override void OnDecoStoreAll(List<string> landFailIdList)
    {
        LandFloating();
        EndFloating();
        if (TranslucenceObjects != null)
        {
            for (int i = TranslucenceObjects.Count - 1; i >= 0; i--)
            {
                // 수납된 녀석은 지운다.
                if (TranslucenceObjects[i] == null)
                {
                    TranslucenceObjects.RemoveAt(i);
                    continue;
                }

                if (landFailIdList.Contains(TranslucenceObjects[i].ObjectId))       // 수납을 실패했으면 넘어간다.
                {
                    continue;
                }
                // 장식이면 지운다.
                if (TranslucenceObjects[i] != null && TranslucenceObjects[i].Data.Type == FacilityType.Deco)
                {
                    TranslucenceObjects.RemoveAt(i);
                }
            }
        }


        if (FacilityColliders != null)
        {
            for (int i = FacilityColliders.Count - 1; i >= 0; i--)
            {
                // 수납된 녀석은 지운다.
                if (FacilityColliders[i] == null)
                {
                    FacilityColliders.RemoveAt(i);
                    continue;
                }
                // Colliders whose GameObject has no Facility component stay in the list.
                Facility facility = FacilityColliders[i].gameObject.GetComponent<Facility>();
                if (facility == null)
                {
                    continue;
                }
                if (landFailIdList.Contains(facility.ObjectId))     // 수납을 실패했으면 넘어간다.
                {
                    continue;
                }
                // 장식이면 지운다.
                if (facility.Data.Type == FacilityType.Deco)
                {
                    FacilityColliders.RemoveAt(i);
                }
            }
        }

    }


    /// <summary>
    /// 콜라이더를 건들지 않도록 설정
    /// </summary>
    private void OffFacilityColliders()
    {
        // Every non-floor facility's collider is disabled so clicks can reach only floors; each
        // disabled collider is recorded for OnFacilityColliders.
        foreach (KeyValuePair<string, Facility> pair in Farm.Instance.Terrain.Facilities)
        {
            AddFacilityCollider(pair.Value);
        }
    }

    /// <summary>
    /// 시설물 콜라이더 적용
    /// </summary>
    /// <param name="facility"></param>
    private void AddFacilityCollider(Facility facility)
    {
        // Skips null facilities, floor types and facilities without a Collider.
        if (facility == null)
        {
            return;
        }
        if (IsFloorType(facility.Data))
        {
            return;
        }
        Collider collider = facility.gameObject.GetComponent<Collider>();
        if (collider == null)
        {
            return;
        }
        collider.enabled = false;
        FacilityColliders.Add(collider);
    }

    /// <summary>
    /// 바닥 아닌 녀석들을 보이게 하기
    /// </summary>
    public virtual void OnObjectTranslucence()
    {
        // Makes every translucence-type facility translucent and records it so
        // OffObjectTranslucence can restore it.
        if (TranslucenceObjects == null)
        {
            return;
        }
        IsOnTranslucenceMode = true;

        foreach (KeyValuePair<string, Facility> pair in Farm.Instance.Terrain.Facilities)
        {
            Facility facility = pair.Value;
            if (facility == null)
            {
                continue;
            }
            if (!IsTranslucenceType(facility.Data))
            {
                continue;
            }
            facility.ChangeToTranslucence();        // 투명 진행
            TranslucenceObjects.Add(facility);
        }
    }

    public override void OnMoveFacility(Facility facility)
    {
    }

    /// <summary>
    /// 투명하게 만들었던 시설물들을 원상복구 하기
    /// </summary>
    public virtual void OffObjectTranslucence()
    {
        // Restores the recorded facilities with ChangeNormalColor, skipping destroyed ones, then
        // empties the list so a later start records afresh.
        if (TranslucenceObjects == null)
        {
            return;
        }
        IsOnTranslucenceMode = false;
        for (int i = 0; i < TranslucenceObjects.Count; ++i)
        {
            if (TranslucenceObjects[i] == null)
            {
                continue;
            }
            TranslucenceObjects[i].ChangeNormalColor(); // 이전 컬러 상태 복구
        }
        TranslucenceObjects.Clear();
    }

    /// <summary>
    /// 시설물 콜라이더 원상복구
    /// </summary>
    private void OnFacilityColliders()
    {
        // Re-enables the recorded colliders that still exist, then forgets them all.
        if (FacilityColliders == null)
        {
            return;
        }
        for (int i = 0; i < FacilityColliders.Count; ++i)
        {
            if (FacilityColliders[i] == null)
            {
                continue;
            }
            FacilityColliders[i].enabled = true;
        }
        FacilityColliders.Clear();
    }

    /// <summary>
    /// Facilities added while the mode is active have their collider disabled and are recorded for
    /// restore. AddTranslucenceObject only records them and does not make them translucent.
    /// </summary>
    public override void OnAddFacility(Facility facility)
    {
        AddFacilityCollider(facility);
        AddTranslucenceObject(facility);
    }

    /// <summary>
    /// 뒤쪽 오브젝트 비치시설물로 리스트에 추가
    /// </summary>
    /// <param name="facility"></param>
    private void AddTranslucenceObject(Facility facility)
    {
        if (facility == null)
        {
            return;
        }
        if (!IsTranslucenceType(facility.Data))
        {
            return;
        }
        TranslucenceObjects.Add(facility);
    }

    #endregion

    #region Marking
    /// <summary>
    /// 선택된 바닥 시설물에 마크를 붙인다
    /// </summary>
    /// <param name="facility"></param>
    public override void CreateSelectedMarks(Facility facility)
    {
        // Keeps one mark list per object id and creates it on first use. Each call instantiates
        // one more SelectedFloorMark and parents it to the facility so it follows the facility's
        // transform.
        if (AllSelectedMarks == null)
        {
            return;
        }

        List<GameObject> Marks = null;
        if (!AllSelectedMarks.TryGetValue(facility.ObjectId, out Marks))
        {
            Marks = new List<GameObject>();
            AllSelectedMarks[facility.ObjectId] = Marks;
        }
        if (Marks == null)
        {
            return;
        }

        GameObject preLand = Assets.Load<GameObject>("UI/Prefab/SelectedFloorMark.prefab");
        if (preLand == null)
        {
            return;
        }
        GameObject newLand = GameObject.Instantiate(preLand) as GameObject;
        if (newLand != null)
        {
            Marks.Add(newLand);
            newLand.transform.parent = facility.gameObject.transform;
        }
    }

    /// <summary>
    /// facility 에 부착되어 있는 mark 의 위치 Update
    /// </summary>
    /// <param name="facility">Mark 의 위치를 갱신할 대상</param>
    /// <param name="deltaFloatingCol">floatingCol - facility.col</param>
    /// <param name="deltaFloatingRow">floatingRow - facility.row</param>
    public override void UpdateSelectedMarks(Facility facility, int deltaFloatingCol = 0, int deltaFloatingRow = 0)
    {
        // Only the first mark is positioned, on a 1x1 cell offset from the floating position.
        // Example: floatingCol 4 with deltaFloatingCol 2 puts it at column 6.
        if (AllSelectedMarks == null)
        {
            return;
        }
        List<GameObject> Marks = null;
        if (!AllSelectedMarks.TryGetValue(facility.ObjectId, out Marks))
        {
            return;
        }
        if (Marks == null)
        {
            return;
        }
        if (Marks.Count <= 0)
        {
            return;
        }

        int targetCol = facility.floatingCol + deltaFloatingCol;
        int targetRow = facility.floatingRow + deltaFloatingRow;
        Vector3 theTransform = Coordinate.CalcStructPosition(targetCol, targetRow, 1, 1);
        Marks[0].transform.position = theTransform;
    }

    #endregion

    #region Marking Materials


    /// <summary>
    /// Builds copies of the given materials, keyed by facility type. Several types share one
    /// Material instance per color.
    /// </summary>
    public void AllocMarkingMaterials(Material facilityMat, Material obstacleMat)
    {
        if (FacilityTypeMaterials.Count > 0 && DecoTypeMaterials.Count > 0)
        {
            return;
        }
        FacilityTypeMaterials.Clear();
        DecoTypeMaterials.Clear();

        // Green
        Material mat = new Material(facilityMat);
        mat.color = new Color(0.20784313976764679f, 0.9921568632125854f, 0.16862745583057404f, 0.5490196049213409f);
        FacilityTypeMaterials[FacilityType.FruitBush] = mat;
        FacilityTypeMaterials[FacilityType.FruitTree] = mat;
        FacilityTypeMaterials[FacilityType.Deco] = mat;

        // Dark Green
        mat = new Material(facilityMat);
        mat.color = new Color(0.24313725531101227f, 0.3490196168422699f, 0.2117647081613541f, 1.0f);
        FacilityTypeMaterials[FacilityType.Factory] = mat;
        FacilityTypeMaterials[FacilityType.Field] = mat;
        FacilityTypeMaterials[FacilityType.Cage] = mat;

        // Obstacle Green
        mat = new Material(obstacleMat);
        mat.color = new Color(0.24313725531101227f, 0.3490196168422699f, 0.2117647081613541f, 1.0f);
        FacilityTypeMaterials[FacilityType.ObstacleArea] = mat;
        FacilityTypeMaterials[FacilityType.Obstacle] = mat;
    }

    /// <summary>
    /// Destroys every material in both maps, then empties them so AllocMarkingMaterials can rebuild
    /// them.
    /// </summary>
    public void DestroyMarkingMaterials()
    {
        foreach (KeyValuePair<FacilityType, Material> entry in FacilityTypeMaterials)
        {
            if (entry.Value != null)
            {
                GameObject.Destroy(entry.Value);
            }
        }
        foreach (KeyValuePair<DecoType, Material> entry in DecoTypeMaterials)
        {
            if (entry.Value != null)
            {
                GameObject.Destroy(entry.Value);
            }
        }
        DecoTypeMaterials.Clear();
        FacilityTypeMaterials.Clear();
    }

    #endregion

    /// <summary>
    /// 서브모드에 따라 마킹 모드를 켜고 끈다.
    /// </summary>
    /// <param name="isSubMode"></param>
    public override void ChangeSubMode(bool isSubMode)
    {
        // The sub mode toggle turns the marking mode on or off.
        if (isSubMode)
        {
            EditModeMgr.MarkingObjMgr.StartMarkingMode();
        }
        else
        {
            EditModeMgr.MarkingObjMgr.EndMarkingMode();
        }
    }
}
