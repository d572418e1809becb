/*
 * Manages the marker objects that stand in for farm facilities and for locked areas during edit
 * mode. AllocMarkingObjs builds one marker per eligible facility and one per grid position of each
 * unexpanded area, and DestroyMarkingObjs destroys them all. Between those two calls,
 * StartMarkingMode and EndMarkingMode swap markers between showing the marker and showing its
 * facility, and effect renderers stay hidden while marking mode is on. AllMarkingObjs holds every
 * marker and CageMarkingObjs also keeps cage markers. CurHideMarkingObjs is drained by
 * AllShowMarkingHideFacility, which turns entries in the Hide state back into markers.
 */
using System.Collections.Generic;
using System.Linq;

using Melvator.Farm;
using Melvator.Util;

public class MarkingObjMgr
{
    /// <summary>
    /// Set only by StartMarkingMode and EndMarkingMode and reset by DestroyMarkingObjs; both
    /// marking methods return early if the flag already has the value they would set.
    /// </summary>
    public bool IsOnMarkingMode = false;
    /// <summary>
    /// Emptied when marking mode ends, when the markers are destroyed, and on every
    /// AllShowMarkingHideFacility call.
    /// </summary>
    public List<MarkingObj> CurHideMarkingObjs = new List<MarkingObj>();
	public List<MarkingObj> AllMarkingObjs = new List<MarkingObj>();
    /// <summary>
    /// A subset of AllMarkingObjs; AddMarkingObject searches it to attach new livestock to the
    /// marker of their cage.
    /// </summary>
    public List<MarkingObj> CageMarkingObjs = new List<MarkingObj>();

    /// <summary>
    /// Passed as the raise height to each marker's Init.
    /// </summary>
    public float FacilityRaiseHeight = 100f;

	/// <summary>
	/// FloorMode and LandScapeMode must be non-null here, because both receive the shared materials
	/// of the two prefabs before any marker is built.
	/// </summary>
	public void AllocMarkingObjs(EditModeMgr editmodeMgr)
	{
		UnityEngine.GameObject markObjsPrb = Assets.Load<UnityEngine.GameObject>("Marking/MarkingObj.prefab");
		UnityEngine.GameObject obstacleAreaMarkObjsPrb = Assets.Load<UnityEngine.GameObject>("Marking/ObstacleMarkingObj.prefab");

		// 랜드스케이프모드, 바닥모드 마킹오브젝트 메테리얼 할당  
		editmodeMgr.FloorMode.AllocMarkingMaterials(markObjsPrb.GetComponent<UnityEngine.Renderer>().sharedMaterial, obstacleAreaMarkObjsPrb.GetComponent<UnityEngine.Renderer>().sharedMaterial);
		editmodeMgr.LandScapeMode.AllocMarkingMaterials(markObjsPrb.GetComponent<UnityEngine.Renderer>().sharedMaterial, obstacleAreaMarkObjsPrb.GetComponent<UnityEngine.Renderer>().sharedMaterial);

		// Facility 마킹오브젝트 할당.
		foreach(KeyValuePair<string, Facility> pairFacility in Farm.Instance.Terrain.Facilities)
		{
			Facility facility = pairFacility.Value;
			if(facility == null)
				continue;
			// Deco, Cover, Field는 생성하지 않음 
			if( EditModeBase.IsFloorType(facility.Data))
				continue;

			// 가축, melvator 이면 생성하지 않음.
			if(facility.Data.Type == Melvator.Types.FacilityType.Livestock || facility.Data.Type == Melvator.Types.FacilityType.Melvator)
				continue;

			// 마킹오브젝트 생성 
			UnityEngine.GameObject markObj = UnityEngine.Object.Instantiate(markObjsPrb) as UnityEngine.GameObject;
			MarkingObj markingObjScript = markObj.GetComponent<MarkingObj>();
			// Markers are hidden only from the hierarchy view; they stay in the scene.
			markingObjScript.gameObject.hideFlags = UnityEngine.HideFlags.HideInHierarchy;

			UnityEngine.Vector3 objPos = facility.gameObject.transform.position;
			markObj.transform.position = objPos;
			if(markingObjScript != null)
				markingObjScript.Init(facility.gameObject, objPos, facility.Data.Type, FacilityRaiseHeight);

			markingObjScript.HideMarkingShowFacility();
			AllMarkingObjs.Add(markingObjScript);

			// 우리 타입은 가축을 넣기 위하여 리스트로 따로 보관함.
			if(facility.Data.Type == Melvator.Types.FacilityType.Cage)
				CageMarkingObjs.Add(markingObjScript);
		}
		
		// Area 마킹오브젝트 할당.
		foreach(KeyValuePair<string, UnityEngine.GameObject> pairFacility in Farm.Instance.AreaManager.areaObject) 
		{
			UnityEngine.GameObject area = pairFacility.Value;
			if(area == null)
				continue;

			// 확장된 영역은 생성하지 않음.
			bool expanded = Melvator.Farm.User.Instance.Area.ExpandedAreas != null && Melvator.Farm.User.Instance.Area.ExpandedAreas.Contains(pairFacility.Key);
			if(expanded)
				continue;

			//AreaData
			Melvator.Data.FarmAreaData areaData;
			// Areas that have no entry in the FarmArea table get no markers.
			if(Melvator.Data.ConstData.Instance.FarmArea.TryGetValue(pairFacility.Key, out areaData) == false)
				continue;

			// An area gets one obstacle marker per position, each placed on its own 1x1 cell. All
			// of these markers are initialised with the same area object and that area's position.
			for (int i = 0; i < areaData.Positions.Count; i++)
			{
				Melvator.Data.AreaPositionData pos = areaData.Positions[i];
				
				// 마킹오브젝트 생성 
				UnityEngine.GameObject markObj = UnityEngine.Object.Instantiate(obstacleAreaMarkObjsPrb) as UnityEngine.GameObject;
				MarkingObj markingObjScript = markObj.GetComponent<MarkingObj>();
				markingObjScript.gameObject.hideFlags = UnityEngine.HideFlags.HideInHierarchy;
			
				markObj.transform.position = Melvator.Farm.Coordinate.CalcStructPosition(pos.Col, pos.Row, 1, 1);
				if(markingObjScript != null)
					markingObjScript.Init(area.gameObject, area.transform.position, Melvator.Types.FacilityType.ObstacleArea, FacilityRaiseHeight);

				markingObjScript.HideMarkingShowFacility();
				AllMarkingObjs.Add(markingObjScript);
			}
		}
	}

	/// <summary>
	/// Each marker shows its facility again before it is destroyed. Afterwards all three lists are
	/// emptied, both modes drop their marking materials, and marking mode is reset.
	/// </summary>
	public void DestroyMarkingObjs(EditModeMgr editmodeMgr)
	{
		for (int i = 0; i < AllMarkingObjs.Count; i++)
		{
			if (AllMarkingObjs[i] == null)
				continue;

			AllMarkingObjs[i].HideMarkingShowFacility();
            UnityEngine.Object.DestroyImmediate(AllMarkingObjs[i].gameObject);
			AllMarkingObjs[i] = null;
		}

		AllMarkingObjs.Clear();
		CurHideMarkingObjs.Clear();
        CageMarkingObjs.Clear();

		editmodeMgr.LandScapeMode.DestroyMarkingMaterials();
		editmodeMgr.FloorMode.DestroyMarkingMaterials();

        IsOnMarkingMode = false;
    }
	
	/// <summary>
	/// Turns every marker that still has a facility object into its marking form and hides the
	/// effects.
	/// </summary>
	public void StartMarkingMode()
	{
		if (IsOnMarkingMode)
			return;

		for (int i = 0; i < AllMarkingObjs.Count; i++)
		{
			if (AllMarkingObjs[i] == null || AllMarkingObjs[i].FacilityObject == null)
				continue;
			
			// 전부 마킹오브젝트로 변경
			AllMarkingObjs[i].ShowMarkingHideFacility();
		}

        SetEnableEffect(false);
        IsOnMarkingMode = true;
    }

    public void EndMarkingMode()
    {
        if (IsOnMarkingMode == false)
            return;

		for (int i = 0; i < AllMarkingObjs.Count; i++)
		{
			if (AllMarkingObjs[i] == null || AllMarkingObjs[i].FacilityObject == null)
				continue;

			// 기본상태일때만 원상 복귀한다.
			if (AllMarkingObjs[i].CurState == CurState.Default)
			{
				AllMarkingObjs[i].HideMarkingShowFacility();			
			}
		}

		// Entries of the hidden list are dropped rather than restored, and markers that are not in
		// the Default state keep their current look.
		CurHideMarkingObjs.Clear();

        SetEnableEffect(true);
        IsOnMarkingMode = false;
    }

    public void AllShowMarkingHideFacility()
    {
        if (CurHideMarkingObjs == null)
            return;

        if (IsOnMarkingMode == false)
            return;

        // The count is taken up front, and the head of the list is removed on each pass. A null
        // head stops the loop early, and the final Clear drops whatever is left. For example, with
        // three entries where the second is null, the first is handled, the loop then breaks, and
        // Clear removes the third.
        int nCurHideMarkingObjsCount = CurHideMarkingObjs.Count;

        for(int i = nCurHideMarkingObjsCount - 1; i >= 0; --i)
        {
            MarkingObj curMarkingObj = CurHideMarkingObjs.FirstOrDefault();
            CurHideMarkingObjs.Remove(curMarkingObj);

            if (curMarkingObj == null)
                break;


			if(curMarkingObj.CurState == CurState.Hide)
			{
				curMarkingObj.ShowMarkingHideFacility();				
			}
        }

        CurHideMarkingObjs.Clear();
    }

    public MarkingObj MoveMarkingObject(Facility facility)
    {
        // Finds the marker whose facility object is this facility's game object. It returns null
        // when none matches, as for floor types, which never get a marker.
        MarkingObj markingObj = AllMarkingObjs.Find(x => x.FacilityObject.Equals(facility.gameObject) == true);

        if (markingObj == null)
            return null;

        markingObj.MoveMarkingObject();
		
        return markingObj;
    }

    public void HideMarkingShowFacility(Facility facility)
	{
		MarkingObj markingObj = AllMarkingObjs.Find(x => x.FacilityObject.Equals(facility.gameObject) == true);

		if (markingObj == null)
			return;

        markingObj.HideMarkingShowFacility();
    }

	/// <summary>
	/// ChangeMode calls this on every mode switch, so each marker re-applies its renderer setup.
	/// </summary>
	public void ResetRenders()
	{
		for(int i = 0; i < AllMarkingObjs.Count; ++i)
		{
			if(AllMarkingObjs[i] == null)
				continue;
		
			AllMarkingObjs[i].SetRenderer();
		}		
	}

	/// <summary>
	/// Uses the same exclusions as AllocMarkingObjs, except for livestock. Livestock are added to
	/// the marker of their cage, and nothing happens if the cage or its marker cannot be found.
	/// </summary>
	public void AddMarkingObject(Facility facility)
	{
		if (facility == null)
			return;

        // Deco, Cover, Field는 생성하지 않음 
		if (EditModeBase.IsFloorType(facility.Data))
			return;
		
		if (facility.Data.Type == Melvator.Types.FacilityType.Melvator)
			return;

		// 가축인 경우 우리를 찾아서 그 우리를 알게된다.
		if (facility.Data.Type == Melvator.Types.FacilityType.Livestock)
		{
			Melvator.Farm.Livestock livestock = facility as Melvator.Farm.Livestock;
			if (livestock == null)
				return;

			Melvator.Farm.Cage myCage = livestock.GetCage();
			if (myCage == null)
				return;

			Melvator.Farm.Facility myCageFacility = myCage;
			for(int i = 0; i < CageMarkingObjs.Count; ++i)
			{
				if(CageMarkingObjs[i] == null || CageMarkingObjs[i].facility == null)
					continue;

				// 우리가 있으면
				if (CageMarkingObjs[i].facility.Equals(myCageFacility))
				{
					CageMarkingObjs[i].AddLiveStocks(livestock);
					break;
				}
			}
			
			return;
		}

		UnityEngine.GameObject markObjsPrb = Assets.Load<UnityEngine.GameObject>("Marking/MarkingObj.prefab");

		// Markers in the hidden list go back to marking form before the new marker is made.
		AllShowMarkingHideFacility();
		
		// 마킹오브젝트 생성 
		UnityEngine.GameObject markObj = UnityEngine.Object.Instantiate(markObjsPrb) as UnityEngine.GameObject;
		UnityEngine.Vector3 objPos = facility.gameObject.transform.position;
		markObj.transform.position = objPos;

		MarkingObj markingObjScript = markObj.GetComponent<MarkingObj>();
		markingObjScript.gameObject.hideFlags = UnityEngine.HideFlags.HideInHierarchy;
		// Markers built in AllocMarkingObjs get their renderer from ResetRenders on the next
		// ChangeMode, but this marker sets its renderer at once.
		if (markingObjScript != null)
		{
			markingObjScript.Init(facility.gameObject, objPos, facility.Data.Type, FacilityRaiseHeight);
			markingObjScript.SetRenderer();
			markingObjScript.HideMarkingShowFacility();
		}

		AllMarkingObjs.Add(markingObjScript);
	}

	public void OnDecoStoreAll(List<string> landFailIdList)
	{
		// Walks backwards so that RemoveAt skips no entry. Deco markers are destroyed and removed
		// unless their facility's ObjectId is in landFailIdList, and a deco marker whose facility
		// is null is removed too.
		for(int i = AllMarkingObjs.Count - 1; i >= 0; --i)
		{
			if(AllMarkingObjs[i] == null)
				continue;

			if(AllMarkingObjs[i].FacilityType != Melvator.Types.FacilityType.Deco)
				continue;

			if(AllMarkingObjs[i].facility != null && landFailIdList.Contains(AllMarkingObjs[i].facility.ObjectId))
				continue;
			
			UnityEngine.Object.DestroyImmediate(AllMarkingObjs[i].gameObject);
			AllMarkingObjs.RemoveAt(i);
		}

		// The hidden list follows the same rule, and any null entries in it are dropped as well.
		for(int i = CurHideMarkingObjs.Count - 1; i >= 0; --i)
		{
			if(CurHideMarkingObjs[i] == null)
			{
				CurHideMarkingObjs.RemoveAt(i);
				continue;
			}

			if(CurHideMarkingObjs[i].FacilityType != Melvator.Types.FacilityType.Deco)
				continue;

			if(CurHideMarkingObjs[i].facility != null && landFailIdList.Contains(CurHideMarkingObjs[i].facility.ObjectId))
				continue;
			
			UnityEngine.Object.DestroyImmediate(CurHideMarkingObjs[i].gameObject);
			CurHideMarkingObjs.RemoveAt(i);
		}
	}

    /// <summary>
    /// Turns the renderer of every effect in the shared effect list on or off, and leaves effects
    /// without a renderer alone. StartMarkingMode passes false and EndMarkingMode passes true.
    /// </summary>
    public void SetEnableEffect(bool visible)
    {
        if (StaticObjects.Instance.EffectList != null)
        {
            for (int i = 0; i < StaticObjects.Instance.EffectList.Count; ++i)
            {
                if (StaticObjects.Instance.EffectList[i] == null)
                    continue;
				
                Melvator.Effect.Effect effect = StaticObjects.Instance.EffectList[i];
				
                if (effect == null)
                    continue;

                UnityEngine.Renderer renderer = effect.gameObject.GetComponent<UnityEngine.Renderer>();
                if (renderer == null)
                    continue;
				
				renderer.enabled = visible;
            }
        }
    }
}
