/*
 * Sets up the rotate and store buttons that float over a selected facility, and hides the farm's
 * build-state UI while they are shown. Show hides itself again when the object has no facility or
 * no object id, or is stored.
 */
using System;

using UnityEngine;

using Melvator.Types;
using Melvator.Data;
using Melvator.Farm;

namespace Melvator.UI.FloatingUI
{
	public class FloatingBuilding : FloatingUIBase 
	{
		public GameObject bg = null ;
		
			public UIButton btnRotate = null ;
		public UIButton btnStore = null ;

		public override void Show(GameObject obj)
		{
			base.Show(obj);
		
			Facility ft = obj.GetComponent<Facility>();
			
			if (null == ft ||
			    string.IsNullOrEmpty(ft.ObjectId) ||
			    ft.Model.IsStored)
			{
				// Data not found.
				Hide();
				return;
			}

			FacilityData ftvo = ft.Data;
			// Rotation unlocks once the user's level reaches RotateLevel, and a RotateLevel of 0
			// never unlocks it; e.g. RotateLevel 5 at user level 4 stays disabled.
			bool isRotate = ftvo.RotateLevel > 0 && (ftvo.RotateLevel <= (int)User.Instance.Info.Level);
			bool isStore = ft.CanStore();
			
			// ERROR : 펜스는 방향 회전 금지
			if ((ft.Data.Type == FacilityType.Deco) && (ft.Data.DecoType == DecoType.Fence))
			{
				isRotate = false;
			}
			
			// floating - rotate
			btnRotate.isEnabled = isRotate;
			// Clearing first keeps repeated Show calls from stacking handlers left over from
			// earlier facilities.
			btnRotate.onClick.Clear();
			btnRotate.onClick.Add(new EventDelegate(ft.Rotate));
			
			BoxCollider bc = bg.GetComponent<BoxCollider>();
			if (null != bc)
			{
				bc.enabled = !isRotate;
			}
			
			// floating - store
			btnStore.gameObject.SetActive(isStore);
			btnStore.onClick.Clear();
			btnStore.onClick.Add(new EventDelegate(ft.Store));
			
			UISprite boxBg = bg.GetComponent<UISprite>();
			if (null != boxBg)
			{
				// The background fills 0.45 when the store button is shown and 0.24 otherwise.
				boxBg.fillAmount = (isStore ? 0.45f : 0.24f);
			}
		}

		public override void OnShow()
		{
			Melvator.UI.Screen.FarmUI.Instance.SetVisibleUIForBuildState(false);
		}

		public override void OnHide()
		{
			Melvator.UI.Screen.FarmUI.Instance.SetVisibleUIForBuildState(true);
		}
	}
}
