/*
 * Coordinates the farm's edit mode. StartEditMode shows the grid and edit UI and builds the
 * marking objects, ChangeMode makes FloorMode or LandScapeMode the active CurMode and starts it,
 * and EndEditMode tears all of this down again. Most other public methods forward a facility or
 * farm event to CurMode, some of them to MarkingObjMgr first, and they act only while IsOnEditMode
 * holds. IsOnEditMode needs both a state other than None and a non-null CurMode, so edit mode is
 * live only after StartEditMode has been followed by at least one ChangeMode call.
 */
using System.Collections.Generic;

using Melvator.Farm;
using Melvator.Network;
using Melvator.UI.Screen;
using Melvator.UI.FloatingUI;
using Melvator.UnityUtils;
using Melvator.Util;

public class EditModeMgr
{
    /// <summary>
    /// ChangeMode compares the requested mode with this value to skip a repeated switch, and
    /// EndEditMode resets it to None.
    /// </summary>
    public EditModeState CurModeState;

    /// <summary>
    /// Once set, this is always FloorMode or LandScapeMode; it is null before the first ChangeMode
    /// and again after EndEditMode.
    /// </summary>
    private EditModeBase CurMode;

    public EditModeLandScape LandScapeMode = new EditModeLandScape();
    public EditModeFloor FloorMode = new EditModeFloor();
    public MarkingObjMgr MarkingObjMgr = new MarkingObjMgr();

    public void StartEditMode()
    {
		// The mode objects are recreated if they were cleared, because AllocMarkingObjs hands
		// marking materials to both of them.
		if (FloorMode == null)
			FloorMode = new EditModeFloor();

		if (LandScapeMode == null)
			LandScapeMode = new EditModeLandScape();

        Farm.Instance.ShowGrid();
        FarmUI.Instance.homeContainer.SetEditMode(true);
        FarmUI.Instance.bottom.shop.SetEditModeTab(true);
        FarmUI.Instance.EditSubModeUI.gameObject.SetActive(true);

		// 마킹 오브젝트 할당
		if (MarkingObjMgr != null)
			MarkingObjMgr.AllocMarkingObjs(this);
    }

    public void EndEditMode()
    {
		// 마킹 오브젝트 파괴
		if (MarkingObjMgr != null)
		{
            // Marking mode is ended before the markers are destroyed, so markers in the Default
            // state first show their facilities again.
            if(MarkingObjMgr.IsOnMarkingMode)
                MarkingObjMgr.EndMarkingMode();
			MarkingObjMgr.DestroyMarkingObjs(this);
		}

        // Setting None here makes IsOnEditMode false at once, so the forwarding methods below
        // ignore calls made during the rest of the teardown.
        CurModeState = EditModeState.None;
        FloatingUI.Instance.HideAll();
        FarmUI.Instance.homeContainer.SetEditMode(false);
        FarmUI.Instance.bottom.shop.SetEditModeTab(false);
        FarmUI.Instance.EditSubModeUI.gameObject.SetActive(false);
        FarmUI.Instance.userState.OnEndEditMode();
        CurMode.EndMode();
        CurMode = null;
        Farm.Instance.HideGrid();
    }

    public void ChangeMode(EditModeState mode)
    {
        // Choosing the mode that is already active does nothing, so the current selection and
        // marking mode are kept.
        if (CurModeState == mode)
            return;

        if (MarkingObjMgr.IsOnMarkingMode)
            MarkingObjMgr.EndMarkingMode();

        if (CurMode != null)
            CurMode.EndMode();

        // This runs after the old mode has ended but while CurMode still points at it, so that
        // mode clears its own selection. On the very first switch CurMode is null and nothing is
        // cleared.
        ClearSelectedList();

        // Any state other than Floor, including None, selects the landscape mode.
        if (mode == EditModeState.Floor)
            CurMode = FloorMode;
        else
            CurMode = LandScapeMode;

        CurModeState = mode;
		MarkingObjMgr.ResetRenders();
        CurMode.StartMode(this);
    }

    public void ChangeSubMode(bool isSubMode)
    {
        if (CurMode == null)
            return;

        CurMode.ChangeSubMode(isSubMode);
    }

    public void ClearSelectedList()
    {
        if (IsOnEditMode() && CurMode != null)
            CurMode.ClearAllEdit(false, true);
    }

    public bool IsOnEditMode()
    {
        // True only when a mode object is set and the state is not None. For example, right after
        // StartEditMode and before any ChangeMode call, this returns false.
        return (CurModeState == EditModeState.None || CurMode == null) == false;
    }

    public bool IsOnMarkingMode()
    {
        if (!IsOnEditMode())
            return false;

        if (MarkingObjMgr == null)
            return false;

        return MarkingObjMgr.IsOnMarkingMode;
    }

    public bool IsOnTranslucenceMode()
    {
        // Only the floor mode has a translucence flag, so every other state reports false.
        if (CurMode == null ||
            LandScapeMode == null ||
            CurModeState != EditModeState.Floor)
            return false;

        return FloorMode.IsOnTranslucenceMode;
    }


    public void OnDecoStoreAll(List<string> landFailIdList)
    {
        if (!IsOnEditMode())
            return;

		// Marker cleanup runs before the mode's own handler; deco markers whose ids are in
		// landFailIdList are kept.
		MarkingObjMgr.OnDecoStoreAll(landFailIdList);

        CurMode.OnDecoStoreAll(landFailIdList);
    }

    public void OnAddFacility(Facility facility)
    {
        if (!IsOnEditMode() || facility == null)
            return;

		// 마킹 오브젝트 추가
		MarkingObjMgr.AddMarkingObject(facility);

        CurMode.OnAddFacility(facility);
    }

    public void OnMoveFacility(Facility facility)
    {
        if (!IsOnEditMode() || facility == null)
            return;

		// 마킹 오브젝트 이동
		MarkingObjMgr.MoveMarkingObject(facility);

        CurMode.OnMoveFacility(facility);
    }

    public void CreateSelectedMarks(Facility facility)
    {
        if (!IsOnEditMode() || facility == null)
            return;

        CurMode.CreateSelectedMarks(facility);
    }

    public void ClearSelectedMarks(Facility facility)
    {
        if (!IsOnEditMode() || facility == null)
            return;

        CurMode.ClearSelectedMarks(facility);
    }

    public void UpdateSelectedMarks(Facility facility, int deltaFloatingCol = 0, int deltaFloatingRow = 0)
    {
        if (!IsOnEditMode() || facility == null)
            return;

        CurMode.UpdateSelectedMarks(facility, deltaFloatingCol, deltaFloatingRow);
    }

    public void UpdateSelectedMarksEdit()
    {
        if (!IsOnEditMode())
            return;

        CurMode.UpdateSelectedMarksEdit();
    }

    public void OnClickFacility(Facility facility)
    {
        if (!IsOnEditMode() || facility == null)
            return;

        CurMode.OnClickFacility(facility);
    }

    public void OnClickFarm()
    {
        if (!IsOnEditMode())
            return;
        // A click on the farm itself turns markers in the hidden list back into their marking
        // form; this does anything only while marking mode is on.
        MarkingObjMgr.AllShowMarkingHideFacility();
    }

    public void ClearAllEdit(bool isSelectLine = false, bool OnlyClearSelected = false)
    {
        if (!IsOnEditMode())
            return;

        CurMode.ClearAllEdit(isSelectLine, OnlyClearSelected);
    }

    public void TryLandAllEdit(bool isSelectLine = false)
    {
        if (!IsOnEditMode())
            return;

        CurMode.TryLandAllEdit(isSelectLine);
    }

    public bool IsAllLandable()
    {
        if (!IsOnEditMode())
            return false;

        return CurMode.IsAllLandable();
    }

    public void StoreAll(UnityEngine.GameObject facilityGameObject)
    {
        if (!IsOnEditMode() || facilityGameObject == null)
            return;

        CurMode.StoreAll(facilityGameObject);
    }

    public void OnLandFacility(Facility curFacility)
    {
        if (!IsOnEditMode() || curFacility == null)
            return;

        CurMode.OnLandFacility(curFacility);
    }

    public void UpdateExceptObjectId()
    {
        if (!IsOnEditMode())
            return;

        // The id list is rebuilt from scratch, so it holds one ObjectId per entry of
        // FacilitySelected, in the same order.
        StaticObjects.Instance.FacilitySelectedObjectId.Clear();

        List<FacilityEditInfo> selectedList = StaticObjects.Instance.FacilitySelected;

        for (int i = 0; i < selectedList.Count; i++)
        {
            StaticObjects.Instance.FacilitySelectedObjectId.Add(selectedList[i].Facility.ObjectId);
        }
    }

    public void UpdateHitPriority()
    {
        if (!IsOnEditMode())
            return;

        // Each selected facility that has a WorldHitPriority gets its priority raised to 100;
        // nothing here lowers it again.
        List<FacilityEditInfo> selectedList = StaticObjects.Instance.FacilitySelected;

        for (int i = 0; i < selectedList.Count; i++)
        {
            WorldHitPriority worldHitPriority = selectedList[i].Facility.GetComponent<WorldHitPriority>();

            if (worldHitPriority != null)
                worldHitPriority.value = 100;
        }
    }

    public Dictionary<Melvator.Types.FacilityType, UnityEngine.Material> GetFacilityTypeMaterials()
    {
        // Outside edit mode this returns null, so callers must handle a missing dictionary.
        if (!IsOnEditMode())
            return null;

        return CurMode.FacilityTypeMaterials;
    }

    public Dictionary<Melvator.Types.DecoType, UnityEngine.Material> GetDecoTypeMaterials()
    {
        if (!IsOnEditMode())
            return null;

        return CurMode.DecoTypeMaterials;
    }

    public void SetBtnUIs(bool isOn)
    {
        if (!IsOnEditMode())
            return;

        // The four edit mode buttons are always enabled or dimmed together.
        Activate(FarmUI.Instance.BtnLandScapeMode, isOn);
        Activate(FarmUI.Instance.BtnFloorMode, isOn);
        Activate(FarmUI.Instance.BtnEditModeOff, isOn);
        Activate(FarmUI.Instance.BtnDecoStoreAll, isOn);
    }

    /// <summary>
    /// Either component may be missing and is then skipped. A disabled button's sprite drops to
    /// alpha 0.5 so that it looks inactive.
    /// </summary>
    public void Activate(UnityEngine.GameObject obj, bool flag)
    {
        if (obj == null)
            return;

        UIButton btn = obj.GetComponent<UIButton>();
        if (btn != null)
            btn.enabled = flag;

        UISprite spr = obj.GetComponent<UISprite>();
        if (spr != null)
            spr.alpha = (flag) ? 1.0f : 0.5f;
    }

    public void OnShopOpen(bool isOn)
    {
        if (!IsOnEditMode())
            return;

        Melvator.UI.Screen.UserStateUI userState = FarmUI.Instance.userState;
        if (userState == null)
            return;

        // Opening the shop hides the edit mode UI, so isOn true passes false here. Nothing happens
        // at all if there is no userState.
        FarmUI.Instance.SetEditModeUI(!isOn);
        userState.OnEditModeShopOpen(isOn);
        FarmUI.Instance.homeContainer.OnEditModeShopOpen(isOn);
    }
}
