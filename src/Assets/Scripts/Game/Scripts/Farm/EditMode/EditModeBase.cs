/*
 * Shared base for the farm's edit modes, which work on one multi-facility selection held in
 * StaticObjects.Instance (FacilitySelected plus the FacilitySelectedObjectId list built from it).
 * Subclasses build the selection and call UpdateExceptObjectId and UpdateSelectedMarksEdit to mark
 * it. TryLandAllEdit checks every floating position with IsAllLandable and sends one land request
 * through LandAllAsync. StoreAll validates the whole selection before StoreAllAsync sends one
 * store request. Each server callback rolls back or commits terrain and models, then ClearAllEdit
 * resets the facilities, empties the shared lists and, unless told otherwise, hides UI and
 * releases the camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.Farm;
using Melvator.Util;
using Melvator.Types;
using Melvator.Data;
using Melvator.UnityUtils;
using Melvator.Response;
using Melvator.Struct;
using Melvator.UI.small;
using Melvator.App;
using Melvator.Const;
using Melvator.Sound;
using Melvator.UI.FloatingUI;
using Melvator.Action;
using Melvator.GameAction;
using Melvator.GameAction.DOO;
using Melvator.UI.Screen;
using Melvator.GameAction.Facility;
using Holoville.HOTween;
using Melvator.Effect;

public abstract class EditModeBase
{

	/// <summary>
	/// Mark objects for each selected facility, keyed by Facility.ObjectId; subclasses fill it
	/// through CreateSelectedMarks.
	/// </summary>
	protected Dictionary<string, List<GameObject>> AllSelectedMarks = new Dictionary<string, List<GameObject>>();

	/* main mateirals */
	public Dictionary<FacilityType, Material> FacilityTypeMaterials = new Dictionary<FacilityType, Material>();
    public Dictionary<DecoType, Material> DecoTypeMaterials = new Dictionary<DecoType, Material>();
	
	/// <summary>
	/// Entry point when the manager switches to this mode.
	/// </summary>
	public abstract void StartMode(EditModeMgr editmode);


	/// <summary>
	/// Floor 를 구분한다.
	/// </summary>
	/// <param name="data"></param>
	/// <returns></returns>
	public static bool IsFloorType(FacilityData data)
	{
		// Null counts as not a floor, so callers need no separate check.
		if (data == null)
		{
			return false;
		}
		if (data.Type == FacilityType.Deco && data.DecoType == DecoType.Floor)		
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Field 와 Floor 를 빼고 isTranslucence를 내보낸다. 
	/// </summary>
	/// <param name="data"></param>
	/// <returns></returns>
	public static bool IsTranslucenceType(FacilityData data)
	{
		if (data == null)
		{
			return false;
		}
		// Unlike IsFloorType, the floor test here does not also require Type == Deco, so any data
		// whose DecoType is Floor is excluded.
		if (data.Type == FacilityType.Field || data.DecoType == DecoType.Floor)
		{
			return false;
		}
		return true;
	}

	public virtual void EndMode()
	{
		// Empties the shared selection and the mark dictionary; the mark GameObjects themselves
		// are destroyed only by ClearSelectedMarks.
		Melvator.Util.StaticObjects.Instance.FacilitySelected.Clear();
		Melvator.Util.StaticObjects.Instance.FacilitySelectedObjectId.Clear();
		AllSelectedMarks.Clear();
	}

	public virtual void ClearSelectedMarks(Facility facility)
	{
		if (AllSelectedMarks == null)
		{
			return;
		}

		List<GameObject> marks = null;

		if (!AllSelectedMarks.TryGetValue(facility.ObjectId, out marks))
		{
			return;
		}

		if (marks == null)
		{
			return;
		}

		// The list stays in the dictionary under the same key after its objects are destroyed, so
		// it can be refilled later.
		foreach (GameObject mark in marks)
		{
			Object.Destroy(mark);
		}
		marks.Clear();
	}

	public virtual void UpdateSelectedMarksEdit()
	{
		// The field border prefab is loaded at most once per call and reused for every field in
		// the selection.
		GameObject fieldSelectedGo = null;

		List<FacilityEditInfo> selectList = Melvator.Util.StaticObjects.Instance.FacilitySelected;

		for (int i = 0; i < selectList.Count; ++i)
		{
			Facility curFacility = selectList[i].Facility;			
			CreateSelectedMarks(curFacility);
			UpdateSelectedMarks(curFacility);


			// Only fields get a border, and only once: a border already stored on the edit info is
			// kept.
			if (curFacility.Data.Type == FacilityType.Field && selectList[i].Border == null)
			{	
				if (fieldSelectedGo == null)
				{
					fieldSelectedGo = Assets.Load<GameObject>("facility/Field/field_selected.prefab");
				}
				if (fieldSelectedGo == null)
				{
					continue;
				}

				selectList[i].Border = (GameObject)Object.Instantiate(fieldSelectedGo);
				if (selectList[i].Border == null)
				{
					continue;
				}

				// Placed far below the ground before parenting, then moved to its local offset
				// once attached.
				selectList[i].Border.transform.position = new Vector3(0, -10f, 0);
				Vector3 T = curFacility.transform.position;				
				// Lifts the field slightly while selected; ClearAllEdit sets y back to 0 for
				// fields.
				T.y = 0.05f;
				curFacility.transform.position = T;

				selectList[i].Border.transform.parent = curFacility.transform;
				selectList[i].Border.transform.localPosition = new Vector3(0.01f, -0.02f, 0.01f);
				// Copies the rotation of the child named "field" so the border lines up with the
				// field mesh.
				selectList[i].Border.transform.localRotation = curFacility.transform.FindChild("field").localRotation;
			}
		}
	}

	/// <summary>
	/// isSelectLine or OnlyClearSelected keeps each facility's selectType and skips the UI, camera
	/// and moving-facility teardown below; the selection lists are cleared either way.
	/// </summary>
	public virtual void ClearAllEdit(bool isSelectLine = false, bool OnlyClearSelected = false)
	{
		List<FacilityEditInfo> ar = Melvator.Util.StaticObjects.Instance.FacilitySelected;
		if (ar == null)
		{
			return;
		}

		for (int i = 0; i < ar.Count; ++i)
		{
			Facility facility = ar[i].Facility;
			if (facility == null)
			{
				continue;
			}

			facility.IsPressed = false;
			facility.IsFloating = false;
			facility.IsDragging = false;
			facility.ChangeNormalColor();

			// Goes through the farm's EditModeMgr rather than this instance, so the mode that is
			// current there destroys the marks.
			Melvator.Farm.Farm.Instance.EditModeMgr.ClearSelectedMarks(facility);
			facility.SetPriority();

			if (facility.Data.Type == FacilityType.Field)
			{
				Vector3 T = facility.transform.position;
				T.y = 0.0f;
				facility.transform.position = T;
			}

			if (ar[i].Border != null)
			{
				Object.DestroyImmediate(ar[i].Border);
			}
						
			if (!isSelectLine && !OnlyClearSelected)
			{
				facility.selectType = Facility.SelectType.None;
			}
		}

		// Cleared after the loop because the loop reads the same shared list.
		Melvator.Util.StaticObjects.Instance.FacilitySelected.Clear();
		Melvator.Util.StaticObjects.Instance.FacilitySelectedObjectId.Clear();
		
		if (isSelectLine || OnlyClearSelected)
		{
			return;
		}
		FloatingUI.Instance.HideAll();
		MainCamera.Instance.Release();
		FarmUI.Instance.Hide();
		Melvator.Farm.Farm.Instance.CurMovingFacility = null;
		MainCamera.Instance.IsGather = false;
	}

	/// <summary>
	/// Puts every selected facility back on its committed cell: floating coordinates become
	/// Col/Row, rotation returns to prevRotate and the world position is recomputed; fences refresh
	/// their links for the restored spot.
	/// </summary>
	protected void RollBackPositionEdit()
	{
		List<FacilityEditInfo> selectedList = Melvator.Util.StaticObjects.Instance.FacilitySelected;
		for (int i = 0; i < selectedList.Count; ++i)
		{
			Facility selected = selectedList[i].Facility;
			selected.floatingCol = selected.Col;
			selected.floatingRow = selected.Row;
			selected.IsRotate = selected.prevRotate;
			selected.transform.position = Coordinate.CalcStructPosition(selected.Col, selected.Row, selected.ColSize, selected.RowSize);
			Fence fInfo = selected.GetComponent<Fence>();
			if (null != fInfo)
			{
				fInfo.UpdateLink(false);
			}
		}
	}

	public void TryLandAllEdit(bool isSelectLine = false)
	{
		List<FacilityEditInfo> selectList = Melvator.Util.StaticObjects.Instance.FacilitySelected;
		if (selectList == null)
		{
			return;
		}
		if (selectList.Count <= 0)
		{
			return;
		}

		// All or nothing: one facility that cannot land rolls back the whole selection.
		if (IsAllLandable())
		{
			for (int i = 0; i < selectList.Count; ++i)
			{
				if (selectList[i].Facility == null)
				{
					continue;
				}
				Melvator.Effect.Effect.Create("ID16.prefab", selectList[i].Facility.transform.position);
			}
            // This class is not a MonoBehaviour, so the coroutine runs on CoroutineManager.
            CoroutineManager.Instance.StartCoroutine(LandAllAsync(isSelectLine));			
		}
		else
		{
			RollBackPositionEdit();
			ClearAllEdit(isSelectLine);
		}
	}

	/// <summary>
	/// Passes the selected ids as exceptions so selected facilities do not block each other's new
	/// cells; an empty selection returns true.
	/// </summary>
	public bool IsAllLandable()
	{
		List<FacilityEditInfo> selectList = Melvator.Util.StaticObjects.Instance.FacilitySelected;
		for (int i = 0; i < selectList.Count; ++i)
		{
			Facility selected = selectList[i].Facility;
			if (!User.Instance.IsLandable(selected.floatingCol, selected.floatingRow, selected.ColSize, selected.RowSize, selected.ObjectId, Melvator.Util.StaticObjects.Instance.FacilitySelectedObjectId, selected.Data))
			{
				return false;
			}
		}
		return true;
	}

	private IEnumerator LandAllAsync(bool isSelectLine)
	{
		List<FacilityEditInfo> selected = Melvator.Util.StaticObjects.Instance.FacilitySelected;
		List<FacilityEditInfo> copied = new List<FacilityEditInfo>();
		for (int i = 0; i < selected.Count; i++)
		{
			copied.Add(new FacilityEditInfo()
			{
				Facility = selected[i].Facility,
				OriginalRow = selected[i].OriginalRow,
				OriginalCol = selected[i].OriginalCol,
				IsRotate = selected[i].IsRotate
			});
		}
		List<Facility> facilities = new List<Facility>();
		List<FacilityLandInfo> facilityLandList = new List<FacilityLandInfo>();
		// Only facilities that moved or rotated are sent, and those being stored are skipped.
		// facilityLandList and facilities are filled together, so index i refers to the same
		// facility in both.
		for (int i = 0; i < selected.Count; i++)
		{
			Facility facility = selected[i].Facility;
			if (facility.Row == facility.floatingRow && facility.Col == facility.floatingCol
				&& facility.IsRotate == facility.prevRotate)
			{
				continue;
			}
			if (facility.IsDuringstore == true)
			{
				continue;
			}
			facilityLandList.Add(new FacilityLandInfo()
			{
				ObjectId = facility.ObjectId,
				DataId = facility.DataId,
				Rotate = facility.IsRotate,
				PrevCol = facility.Col,
				PrevRow = facility.Row,
				Col = facility.floatingCol,
				Row = facility.floatingRow				
			});
			facilities.Add(facility);
		}
		
		// Nothing changed, for example a selection dropped back on its own cells: the selection is
		// cleared without a request.
		if (facilityLandList.Count <= 0 || facilityLandList.Count != facilities.Count)
		{
			ClearAllEdit(isSelectLine);
			yield break;
		}
		
		// A copy of the excluded ids, taken before the request, because ClearAllEdit later empties
		// the shared list.
		HashSet<string> exceptObjectIds = new HashSet<string>();
		foreach (string id in Melvator.Util.StaticObjects.Instance.FacilitySelectedObjectId)
		{
			exceptObjectIds.Add(id);
		}
		ActionBase action = new FacilityLandAllAction(User.Instance.Context, facilityLandList, exceptObjectIds);
		ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(action);
		yield return helper.StartCoroutine(
		(ResponseBase response) =>
		{
            SoundManager.Instance.PlaySound("situate_object.ogg", SoundType.E_EFFECT_TYPE);
			// Every old cell is cleared before any new cell is filled, so facilities trading
			// places within the selection do not meet each other's old entries in the terrain.
			for (int i = 0; i < facilityLandList.Count; ++i)
			{
				FacilityLandInfo info = facilityLandList[i];
				Facility facility = facilities[i];
				Melvator.Farm.Farm.Instance.Terrain.RemoveFacility(facility.ObjectId, info.PrevCol, info.PrevRow);
			}
			for (int i = 0; i < facilityLandList.Count; ++i)
			{
				FacilityLandInfo info = facilityLandList[i];
				Facility facility = facilities[i];
				// Re-reads the model from the user's facility table by id, and prevRotate takes
				// the model's rotation so a later rollback returns here.
				facility.Model = User.Instance.Facility[info.ObjectId];				
				Melvator.Farm.Farm.Instance.Terrain.AddFacility(facility.ObjectId, facility, info.Col, info.Row);

				//선택되었던 시설물 정보를 변경시킨다.
				facility.prevRotate = facility.Model.Rotate;
			}

			EditModeMgr editModeMgr = Melvator.Farm.Farm.Instance.EditModeMgr;
			// OnMoveFacility is forwarded only while edit mode is active.
			if (editModeMgr.IsOnEditMode())
			{
				for (int i = 0; i < facilityLandList.Count; ++i)
				{
					editModeMgr.OnMoveFacility(facilities[i]);
				}
			}
			// Runs last because it empties the shared selection the loops above depend on.
			ClearAllEdit(isSelectLine);
			return true;
		},
		(ResponseBase response) =>
		{
			// Failure restores committed cells before the selection is cleared.
			RollBackPositionEdit();
			ClearAllEdit(isSelectLine);
			return false;
		});

		// Runs after the request ends, on success or failure, and only for cages that were sent in
		// the request.
		for (int i = 0; i < facilities.Count; ++i)
		{
			if (facilities[i] == null)
			{
				continue;
			}
			if (facilities[i].Data.Type == FacilityType.Cage)
			{
				facilities[i].LandLivestocks();
			}
		}		
	}

	public void StoreAll(GameObject facilityObject)
	{
		List<FacilityEditInfo> selectList = Melvator.Util.StaticObjects.Instance.FacilitySelected;
		if (selectList.Count <= 0)
		{
			return;
		}

		// 유니크 이펙트 시설물
		for (int i = 0; i < selectList.Count; ++i)
		{
			Facility facility = selectList[i].Facility;
			if (facility.CanStoreAll() == false)
			{
				return;
			}

			if (facility.Data.Rank == Deco_Rank.SRare ||
				facility.Data.DecoType == DecoType.Landmark)
			{
				if (!string.IsNullOrEmpty(facility.Model.TimeReduceFacilityObjectId))
				{
					AlertUI alert = Melvator.UI.UIManager.Instance.Open<AlertUI>();
					if (alert != null)
					{
						alert.Show(L.Get("Store.No.By.Facility"));
					}
					return;
				}
			}


		}

		for (int i = 0; i < selectList.Count; ++i)
		{
			Facility facility = selectList[i].Facility;
			facility.IsMoving = false;
			// IsDuringstore makes LandAllAsync skip these facilities while the store request is
			// pending.
			facility.IsDuringstore = true;
			facility.IsFloating = false;
		}
		
		CoroutineManager.Instance.StartCoroutine(StoreAllAsync(facilityObject));
	}

	private IEnumerator StoreAllAsync(GameObject facilityObject)
	{
		List<FacilityEditInfo> selected = Melvator.Util.StaticObjects.Instance.FacilitySelected;

		// Only the first facility's CanStoreAll is checked again here.
		if (selected.Count <= 0 || selected[0].Facility.CanStoreAll() == false)
		{
			yield break;
		}

		List<string> objectIds = new List<string>();
		for (int i = 0; i < selected.Count; ++i)
		{
			objectIds.Add(selected[i].Facility.ObjectId);
		}

		ActionBase action = new FacilityStoreAllAction(User.Instance.Context, objectIds)
		{
			GameObject = facilityObject
		};

		ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(action);

		yield return helper.StartCoroutine(
		(ResponseBase response) =>
		{
			// For each stored facility: fence links are removed, its committed cell is freed, it
			// leaves the farm, its model is marked stored, it shrinks to zero scale over 0.4
			// seconds with an effect, the deco and DP counters each drop by one of its units, and
			// its GameObject is destroyed.
			for (int i = 0; i < selected.Count; ++i)
			{
				Facility facility = selected[i].Facility;
                Fence fInfo = facility.GetComponent<Fence>();
                if (null != fInfo)
                {
                    fInfo.Unlink();
                }
				Melvator.Farm.Farm.Instance.Terrain.RemoveFacility(facility.ObjectId, facility.Col, facility.Row);

				Melvator.Farm.Farm.Instance.EditModeMgr.ClearSelectedMarks(facility);
				Melvator.Farm.Farm.Instance.RemoveFacilityObject(facility.Model, facility.Data);
				facility.Model.IsStored = true;
				HOTween.To(facility.transform, 0.4f, "localScale", Vector3.zero, false, EaseType.EaseInCirc, 0);				
				
				Melvator.Effect.Effect.Create("ID16.prefab", facility.transform.position);

				if (facility.Data.Type == FacilityType.Deco)
				{
					Deco deco = facility.GetComponent<Deco>();
					if (deco != null)
					{
						deco.ClearButterfly();
					}
					FarmUI.Instance.bottom.UpdateInstalledDeco(-1, facility.Data.DecoType);
				}
			
			    FarmUI.Instance.bottom.UpdateDP(-1, facility.GetDP());
				facility.IsDuringstore = false;
				Object.Destroy(facility.gameObject);
			}

			// Called with defaults, so the full UI and camera teardown runs after a store.
			ClearAllEdit();
			return true;
		},

		(ResponseBase response) =>
		{
			// The rollback and flag reset must come before ClearAllEdit, which empties the list
			// they iterate.
			RollBackPositionEdit();
			for (int i = 0; i < selected.Count; ++i)
			{
				if (selected[i].Facility != null)
				{
					selected[i].Facility.IsDuringstore = false;
				}
			}
			ClearAllEdit();
			return false;
		});		
	}

	/// <summary>
	/// Rebuilds the excluded-id list from the current selection; IsAllLandable and LandAllAsync
	/// read it, so subclasses should call this whenever the selection changes.
	/// </summary>
	protected void UpdateExceptObjectId()
	{
		Melvator.Util.StaticObjects.Instance.FacilitySelectedObjectId.Clear();
		List<FacilityEditInfo> selectList = Melvator.Util.StaticObjects.Instance.FacilitySelected;
		for (int i = 0; i < selectList.Count; ++i)
		{
			Melvator.Util.StaticObjects.Instance.FacilitySelectedObjectId.Add(selectList[i].Facility.ObjectId);
		}
	}

	protected void UpdateHitPriority()
	{
		List<FacilityEditInfo> selectList = Melvator.Util.StaticObjects.Instance.FacilitySelected;
		for (int i = 0; i < selectList.Count; ++i)
		{
			WorldHitPriority priority = selectList[i].Facility.GetComponent<WorldHitPriority>();
			if (priority != null)
			{
				// Sets the hit priority of every selected facility to 100.
				priority.value = 100;
			}
		}
	}

    /// <summary>
    /// Mode-specific hooks; UpdateSelectedMarks takes an optional floating offset in columns and
    /// rows, 0 by default.
    /// </summary>
    public abstract void Clear();
    public abstract void LandFloating();
    public abstract void ChangeSubMode(bool isSubMode);
    public abstract void OnDecoStoreAll(List<string> landFailIdList);
    public abstract void OnAddFacility(Facility facility);
    public abstract void OnMoveFacility(Facility facility);
    public abstract void CreateSelectedMarks(Facility facility);
    public abstract void UpdateSelectedMarks(Facility facility, int deltaFloatingCol = 0, int deltaFloatingRow = 0);
    public abstract void OnClickFacility(Facility facility);
    public abstract void OnLandFacility(Facility curFacility);
}
