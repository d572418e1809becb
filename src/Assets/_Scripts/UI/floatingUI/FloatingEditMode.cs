/*
 * Runs the edit-mode button cross around the selected facilities. Show uses the first selected
 * facility to size and place the land, rotate, store, lining and cancel buttons, greys out the
 * ones that do not apply, and disables the edit-mode buttons and the sub-mode toggle. The click
 * handlers act on the shared selection list, and OnLand and OnStore re-enable those buttons and
 * the toggle. Hide lands the selection through OnLand, while HideNoLand only hides and clears the
 * current object.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Melvator.UI.FloatingUI
{
	public class FloatingEditMode : FloatingUIBase 
	{
		public GameObject BtnParent = null ;

		public GameObject BtnLining = null ;
		public GameObject BtnRotate = null ;
		public GameObject BtnLand 	= null ;
		public GameObject BtnStore 	= null ;
		public GameObject BtnCancel = null ;
		
		public Transform BtnLiningTransform = null ;
		public Transform BtnRotateTransform = null ;
		public Transform BtnLandTransform 	= null ;
		public Transform BtnStoreTransform 	= null ;
		public Transform BtnCancelTransform 	= null ;

		public List<UIWidget> Bg = null ;

		bool isRotateModel = false;
		bool isRotatePos = false;

		public float PosNormal = 0.0f, PosLarge = 0.0f ;
		public int WidthNormal = 0, WidthLarge = 0 ;

		public override void Show(GameObject obj)
		{
			// The selection is shared. An empty list leaves the floating untouched, and the first
			// entry drives sizing and button states.
			List<UnityUtils.FacilityEditInfo> list = Util.StaticObjects.Instance.FacilitySelected ;
			
			if (list.Count <= 0) { return ; }
			
			Farm.Facility ft = list[0].Facility ;
			int col = ft.Data.ColSize ;
			int row = ft.Data.RowSize ;
			
			_posOffset.x = 0 ;
			_posOffset.y = 0 ;
			
			ShowByTopGrid(obj, col, row, ft.IsRotate);
			
			bool isDeco = ft.Data.Type == Types.FacilityType.Deco;
			
			// Model rotation needs a single non-fence selection whose RotateLevel is above 0 and
			// reached by the user; a multiple selection rotates positions instead.
			isRotateModel = (list.Count == 1) &&
							(!isDeco || (isDeco && (ft.Data.DecoType != Types.DecoType.Fence))) &&
							(ft.Data.RotateLevel > 0) &&
							(ft.Data.RotateLevel <= (int)Melvator.Farm.User.Instance.Info.Level);
			isRotatePos = (list.Count > 1) ;
			
			int smaller = Mathf.Min(col, row) ;
			int bigger 	= Mathf.Max(col, row) ;
			// The large layout is used for a rotated strip one tile wide and longer, or for a
			// square of 2 or more. For example, rotated 1x3 and 2x2 are large, while 2x3 and
			// unrotated 1x3 are normal.
			bool isFloatingLarge = (ft.IsRotate && smaller == 1 && 	bigger > 1 ) ||
									(smaller > 1 && bigger > 1 && smaller == bigger) ;
			
			float posVal = isFloatingLarge ? PosLarge : PosNormal ;
			int width = isFloatingLarge ? WidthLarge : WidthNormal ;
			
			// The buttons form a cross at posVal: lining and cancel below, rotate above, land to
			// the right, store to the left.
			BtnLiningTransform.localPosition = new Vector3 ( 0, -posVal, 0) ;
			BtnCancelTransform.localPosition = new Vector3 ( 0, -posVal, 0) ;
			BtnRotateTransform.localPosition = new Vector3 ( 0, posVal , 0) ;
			BtnLandTransform.localPosition 	 = new Vector3 (  posVal , 0, 0) ;
			BtnStoreTransform.localPosition  = new Vector3 ( -posVal, 0, 0) ;
			
			for (int i = 0; i < Bg.Count; ++i)
			{
				// 타일 구조물들은 세로 픽셀값을 기준으로 가로 픽셀값을 설정해야하는 문제가 있다
				Bg[i].keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
				Bg[i].width = width ;
			}
			
			// Store is offered only for a storable facility whose object id is present on the
			// terrain and that is not already stored.
			bool isActiveStoreBtn = ft.CanStore() && (! string.IsNullOrEmpty(ft.ObjectId)) 
									&& Melvator.Farm.Farm.Instance.Terrain.Facilities.ContainsKey(ft.ObjectId) && (! ft.Model.IsStored);
			
			Melvator.Farm.Farm.Instance.EditModeMgr.SetBtnUIs(false);

            if (Melvator.UI.Screen.FarmUI.Instance.EditSubModeUI != null)
            {
                Melvator.UI.Screen.FarmUI.Instance.EditSubModeUI.Activate(false);
            }

			Activate(BtnLand, true);
			Activate(BtnLining, ft.IsLining());
			Activate(BtnStore, isActiveStoreBtn);
			Activate(BtnRotate, isRotatePos || isRotateModel);

			// Floor mode swaps lining for cancel, and cancel is usable only when store is not.
			if (Melvator.Farm.Farm.Instance.EditModeMgr.CurModeState.Equals(EditModeState.Floor))
			{
				BtnLining.SetActive(false) ;
				BtnCancel.SetActive(true) ;

				Activate(BtnCancel, !isActiveStoreBtn) ;
			}
			else
			{
				BtnLining.SetActive(true) ;
				BtnCancel.SetActive(false) ;
			}
			
			Melvator.UI.Screen.FarmUI.Instance.bottom.SlideDown();
		}
		
		public void MoveFloating(Melvator.Farm.Facility facility)
		{
			ShowByTopGrid(facility.gameObject, facility.ColSize, facility.RowSize, facility.IsRotate);
		}

		public override void OnHide()
		{
			_isActive = false;
		}

		public override void Hide()
		{
			base.Hide();

			OnLand();
		}

		public void HideNoLand()
		{
			// Unlike Hide, this skips OnLand and clears the current object.
			base.Hide();

			_currentObject = null ;
		}

	public void Activate(GameObject obj, bool flag)
	{
		if( obj == null) { return ; }

		UIButton btn = obj.GetComponent<UIButton>() ;
		
		if ( btn != null)
		{
			btn.enabled = flag ;
		}

		UISprite sprt = obj.GetComponent<UISprite>() ;
		
		if ( sprt != null)
		{
			// Disabled buttons stay visible at half alpha.
			sprt.alpha = flag ? 1.0f : 0.5f ;
		}
	}

	public void OnSelectLine()
	{
		List<UnityUtils.FacilityEditInfo> list = Util.StaticObjects.Instance.FacilitySelected ;
		
		// Ignored while the first facility is being dragged.
		if (list.Count <= 0 ||	list[0].Facility.IsDragging) { return ; }
		
		list[0].Facility.SelectLine();
		Activate(BtnLining, list[0].Facility.IsLining());		
		isRotatePos = Melvator.Util.StaticObjects.Instance.FacilitySelected.Count > 1 ;
		// After lining, rotate is re-enabled: a single selection rotates its model, and several
		// selections rotate positions.
		isRotateModel = ! isRotatePos ;
		Activate(BtnRotate, true);
	}

	public void OnRotate()
	{
		List<UnityUtils.FacilityEditInfo> list = Util.StaticObjects.Instance.FacilitySelected ;

		if (list.Count <= 0) { return ; }
		
		if( isRotateModel &&  (list.Count == 1) )
		{
			Melvator.Farm.Facility facility = list[0].Facility ;
			facility.Rotate();
			
			if( list[0].Border != null)
			{
				// Turns the selection border to match the facility's field child after the
				// rotation.
				list[0].Border.transform.localRotation = 
							facility.transform.FindChild("field").localRotation ;
			}
		}
		else if( isRotatePos && (list.Count > 1) )
		{
			list[0].Facility.RotatePositionAll() ;
		}
		
		// Rotation can change whether lining applies, so the lining button is refreshed.
		Activate(BtnLining, list[0].Facility.IsLining()) ;
	}

	public void OnLand()
	{
		Melvator.Farm.Farm.Instance.EditModeMgr.SetBtnUIs(true);

        if (Melvator.UI.Screen.FarmUI.Instance.EditSubModeUI != null)
        {
            Melvator.UI.Screen.FarmUI.Instance.EditSubModeUI.Activate(true);
        }

		if (Melvator.Farm.Farm.Instance.EditModeMgr.CurModeState == EditModeState.LandScape)
		{
			List<UnityUtils.FacilityEditInfo> list = Util.StaticObjects.Instance.FacilitySelected ;

			// A null selection list is replaced by an empty one, and nothing is landed.
			if (list == null) { Util.StaticObjects.Instance.FacilitySelected = new List<UnityUtils.FacilityEditInfo>() ; return ; }
			if (list.Count <= 0 || list[0].Facility == null || list[0].Facility.IsDragging ||
				Melvator.Farm.Farm.Instance.EditModeMgr.LandScapeMode == null ) { return ; }
			
			Melvator.Farm.Farm.Instance.EditModeMgr.LandScapeMode.LandFloating() ;
		}
		else if (Melvator.Farm.Farm.Instance.EditModeMgr.CurModeState == EditModeState.Floor)
		{
			if (Melvator.Farm.Farm.Instance.EditModeMgr.FloorMode == null) { return ; }
			
			Melvator.Farm.Facility cur = Melvator.Farm.Farm.Instance.EditModeMgr.FloorMode.FloatingFacility ;
			
			// A facility that is being bought is left floating.
			if( cur != null && cur.isTryingBuy ) { return ; }
			
			// While the floating is active and the facility is not moving, landing continues
			// placement; otherwise the facility is landed and floating ends.
			if (_isActive && cur != null && ! cur.IsMoving)
			{
				Melvator.Farm.Farm.Instance.EditModeMgr.FloorMode.ContinueLand() ;
			}
			else
			{
				Melvator.Farm.Farm.Instance.EditModeMgr.FloorMode.LandFloating() ;
				Melvator.Farm.Farm.Instance.EditModeMgr.FloorMode.EndFloating() ;
			}
		}
	}

	public void OnStore()
	{
		List<UnityUtils.FacilityEditInfo> list = Util.StaticObjects.Instance.FacilitySelected ;

		if (list.Count <= 0 || list[0].Facility.IsDragging) { return ; }
		
		// Uses StoreAll when the first facility allows it; otherwise it stores only that facility.
		if(list[0].Facility.CanStoreAll())
		{
			Melvator.Farm.Farm.Instance.EditModeMgr.StoreAll(list[0].Facility.gameObject);
		}
		else
		{
			list[0].Facility.Store() ;
		}
		
		Melvator.Farm.Farm.Instance.EditModeMgr.SetBtnUIs(true);

        if (Melvator.UI.Screen.FarmUI.Instance.EditSubModeUI != null)
        {
            Melvator.UI.Screen.FarmUI.Instance.EditSubModeUI.Activate(true);
        }
	}
	
	public void OnCancel()
	{
		// Cancel lands and ends floating without the checks that OnLand makes.
		Melvator.Farm.Farm.Instance.EditModeMgr.FloorMode.LandFloating() ;
		Melvator.Farm.Farm.Instance.EditModeMgr.FloorMode.EndFloating() ;	
	}
	}
}
