/*
 * Runs the landscape edit mode, where floors are made unpickable so other facilities can be
 * selected and moved. StartMode disables and records every floor collider, and EndMode re-enables
 * them. Clicking a facility not yet in StaticObjects.Instance.FacilitySelected lands pending
 * edits, records its position and rotation, and marks it floating. One selection mark per
 * footprint cell is created and positioned; all marks together show whether every cell is
 * landable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Melvator.UI.Constant;
using Melvator.Types;
using Melvator.Net.MainNet;
using Melvator.UI.Screen;
using Melvator.Util;
using Melvator.UnityUtils;
using Melvator.UI.FloatingUI;
using Melvator.UI.Screen.Biz;
using Melvator.UI.CS;
using Melvator.Farm;
using Melvator.UI;
using Melvator.Model;

public class EditModeLandScape : EditModeBase
{
    /// <summary>
    /// Assigned in StartMode and used by ChangeSubMode.
    /// </summary>
    private EditModeMgr EditmodeMgr;
    /// <summary>
    /// 뒷 사물 보이게 하기상태에서 Collider 사용하지 않도록 하기 위해 변수 관리
    /// </summary>
    private List<Collider> FloorColliders = new List<Collider>();

    public override void Clear()
    {
    }

    public override void StartMode(EditModeMgr editmode)
    {
        EditmodeMgr = editmode;
        FarmUI.Instance.ActiveEditModeBtn(EditModeState.LandScape);

        // ↓ 순서를 변경하지 마시오
        FarmUI.Instance.EditSubModeUI.InitSubMode("editmode_1", "edit_hide_icon", L.Get("Btn.EditMode.LandScapeSubMode.On", true), L.Get("Btn.EditMode.LandScapeSubMode.Off", true));
        FarmUI.Instance.ActiveEditModeBtn(EditModeState.Floor);
        // 조경모드 들어왔을 때 움직일 수 있는 Collider들 끄기
        OffFloorColliders();
    }

    public override void EndMode()
    {
        // Floor colliders are re-enabled before the base class ends the mode.
        OnFloorColliders();

        base.EndMode();
    }

    /// <summary>
    /// Landing here commits every pending edit, not only one floating facility.
    /// </summary>
    public override void LandFloating()
    {
        TryLandAllEdit(false);

    }

    /// <summary>
    /// 콜라이더는 건드리지 않고 위치 선정만 하도록
    /// </summary>
    private void OffFloorColliders()
    {
        // Disables every floor-type facility's collider, skipping nulls and facilities without
        // one, and records each for OnFloorColliders.
        foreach (KeyValuePair<string, Facility> pair in Farm.Instance.Terrain.Facilities)
        {
            Facility facility = pair.Value;
            if (facility == null)
            {
                continue;
            }
            if (!IsFloorType(facility.Data))
            {
                continue;
            }
            Collider collider = facility.gameObject.GetComponent<Collider>();
            if (collider == null)
            {
                continue;
            }
            collider.enabled = false;
            FloorColliders.Add(collider);
        }
    }

    private void OnFloorColliders()
    {
        if (FloorColliders == null)
        {
            return;
        }
        for (int i = 0; i < FloorColliders.Count; ++i)
        {
            if (FloorColliders[i] == null)
            {
                continue;
            }
            FloorColliders[i].enabled = true;
        }
        FloorColliders.Clear();
    }

    public override void OnAddFacility(Facility facility)
    {
    }

    public override void OnMoveFacility(Facility facility)
    {

    }

    /// <summary>
    /// Accepts any facility type. An already-selected facility is ignored, found by ObjectId.
    /// </summary>
    public override void OnClickFacility(Facility facility)
    {
        List<FacilityEditInfo> selected = StaticObjects.Instance.FacilitySelected;
        for (int i = 0; i < selected.Count; ++i)
        {
            if (facility.ObjectId == selected[i].Facility.ObjectId)
            {
                return;
            }
        }
        TryLandAllEdit(false);
        StaticObjects.Instance.FacilitySelected.Add(new FacilityEditInfo
        {
            Facility = facility,
            OriginalCol = facility.Col,
            OriginalRow = facility.Row,
            IsRotate = facility.IsRotate
        });
        facility.selectType = Facility.SelectType.None;
        facility.IsFloating = true;
        UpdateSelectedMarksEdit();
        UpdateExceptObjectId();
        UpdateHitPriority();

        FloatingUI.Instance.EditMode.Show(facility.gameObject);
    }

    public override void OnLandFacility(Facility curFacility)
    {
        // 마땅히 처리할 사항은 없을 것 같다.
    }

    // 편집모드에서 모두수납을 했을 때 해 줄 것
    public override void OnDecoStoreAll(List<string> landFailIdList)
    {
        // Forgets the tracked floor colliders, so OnFloorColliders afterwards has none to
        // re-enable.
        if (FloorColliders != null)
        {
            FloorColliders.Clear();
        }


    }


    public override void ChangeSubMode(bool isSubMode)
    {
        if (isSubMode)
        {
            EditmodeMgr.MarkingObjMgr.StartMarkingMode();
        }
        else
        {
            EditmodeMgr.MarkingObjMgr.EndMarkingMode();
        }
    }

    #region Marking

    /// <summary>
    /// Tops the mark list up to ColSize*RowSize from the facility's Data. Example: a 2x3 facility
    /// gets 6 marks, and a later call adds none because counting starts at the existing count.
    /// These marks are not parented to the facility.
    /// </summary>
    public override void CreateSelectedMarks(Facility facility)
    {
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

        GameObject preLand = Assets.Load<GameObject>("UI/Prefab/SelectedMark.prefab");
        if (preLand == null)
        {
            return;
        }
        int AddMarkNum = (facility.Data.ColSize * facility.Data.RowSize);
        for (int i = Marks.Count; i < AddMarkNum; ++i)
        {
            GameObject newLand = GameObject.Instantiate(preLand) as GameObject;
            if (newLand != null)
            {
                Marks.Add(newLand);
            }
        }
    }

    public override void UpdateSelectedMarks(Facility facility, int deltaFloatingCol = 0, int deltaFloatingRow = 0)
    {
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

        // Walks the footprint column by column, pairing each cell with the next mark. Fewer marks
        // than cells stops the inner row loop early, but the column loop still continues.
        int index = 0;
        bool bAllowLandAmount = true;
        for (int col = 0; col < facility.ColSize; col++)
            for (int row = 0; row < facility.RowSize; row++)
            {
                if (Marks.Count <= index)
                {
                    break;
                }

                GameObject mark = Marks[index++];
                int targetCol = facility.floatingCol + col + deltaFloatingCol;
                int targetRow = facility.floatingRow + row + deltaFloatingRow;
                Vector3 theTransform = Coordinate.CalcStructPosition(targetCol, targetRow, 1, 1);
                // Places the mark slightly below the ground plane.
                theTransform.y = -0.02f;
                mark.transform.position = theTransform;
                // Checks each cell as a 1x1 footprint, passing the currently selected object ids.
                bool result = User.Instance.IsLandable
                    (targetCol, targetRow, 1, 1, string.Empty, StaticObjects.Instance.FacilitySelectedObjectId, facility.Data);
                // Cells inside the facility's current footprint always count as landable. Example:
                // Col 2 with ColSize 2 covers columns 2 and 3.
                if (targetCol <= facility.Col + facility.ColSize - 1 && targetCol >= facility.Col
                    && targetRow <= facility.Row + facility.RowSize - 1 && targetRow >= facility.Row)
                {
                    result = true;
                }

                // A single AND over all cells, so one blocked cell marks the whole footprint as
                // not landable.
                bAllowLandAmount &= result;

            }
        foreach (GameObject mark in Marks)
        {
            for (int j = 0; j < mark.transform.childCount; j++)
            {
                Transform child = mark.transform.GetChild(j);
                // bool.ToString yields "True" or "False", so only the child with the matching name
                // is shown on every mark.
                child.gameObject.SetActive(child.name == bAllowLandAmount.ToString());
            }
        }


    }
    #endregion

    #region Marking Materials
    /// <summary>
    /// Same map layout as the floor mode, but ObstacleArea and Obstacle each get their own Material
    /// instance here.
    /// </summary>
    public void AllocMarkingMaterials(Material facilityMat, Material obstacleMat)
    {
        if (FacilityTypeMaterials.Count > 0 && DecoTypeMaterials.Count > 0)
        {
            return;
        }
        FacilityTypeMaterials.Clear();
        DecoTypeMaterials.Clear();

        Material mat;
        // Blue
        mat = new Material(facilityMat);
        mat.color = new Color(0.21568628034954971f, 0.48235294511729707f, 0.7529411970034546f, 1.0f);
        FacilityTypeMaterials[FacilityType.Factory] = mat;
        FacilityTypeMaterials[FacilityType.Cage] = mat;

        // Yellow
        mat = new Material(facilityMat);
        mat.color = new Color(1.0f, 1.0f, 0.19607843458652496f, 0.5490196049213409f);
        FacilityTypeMaterials[FacilityType.FruitBush] = mat;
        FacilityTypeMaterials[FacilityType.FruitTree] = mat;
        FacilityTypeMaterials[FacilityType.Field] = mat;

        // Blue-Green
        mat = new Material(facilityMat);
        mat.color = new Color(0.20784313976764679f, 0.9921568632125854f, 0.16862745583057404f, 0.5490196049213409f);
        FacilityTypeMaterials[FacilityType.Deco] = mat;

        // Obstacle Green
        mat = new Material(obstacleMat);
        mat.color = new Color(0.24313725531101227f, 0.3490196168422699f, 0.2117647081613541f, 1.0f);
        FacilityTypeMaterials[FacilityType.Obstacle] = mat;

        // Obstacle Green
        mat = new Material(obstacleMat);
        mat.color = new Color(0.24313725531101227f, 0.3490196168422699f, 0.2117647081613541f, 1.0f);
        FacilityTypeMaterials[FacilityType.ObstacleArea] = mat;
    }

    /// <summary>
    /// Destroys all materials in both maps, then empties them.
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
}
