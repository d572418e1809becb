/*
 * Runs a livestock cage facility. Awake sorts the cage's children by exact name into wander
 * points, two drop-area corners and obstacle tiles. GetMovePosition, IsLandable and
 * GetLandablePosition use those markers to move and place livestock. The livestock are the ids in
 * Model.Livestocks, each looked up in Farm.Instance.Terrain.Facilities. A click gathers one
 * finished product, opens the menu, or opens the livestock shop when the cage is empty. A floating
 * product list is created in Start, refreshed by UpdateProductList and Gather, and destroyed in
 * OnDestroy.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvator.Data;
using Melvator.Model;
using Melvator.Farm.Unit;
using Melvator.Social;
using Melvator.Util;
using Melvator.UI.Screen;
using Melvator.UI.FloatingUI;
using Melvator.UI.NoticeUI;
using Melvator.UnityUtils;
using UnityEngine;
using Holoville.HOTween;

namespace Melvator.Farm
{
	public class Cage : Facility
	{
		public Transform plate;

		/// <summary>
		/// Index of the next wander point that GetMovePosition hands out. Awake seeds it at random,
		/// so the first position returned need not be the first Point child.
		/// </summary>
		private int pointIdx = 0;
		/// <summary>
		/// Children named "Point", kept in child order.
		/// </summary>
		private List<Transform> points;
		/// <summary>
		/// Tiles that reject a drop within their radius. A child named "Obstacle" that has no
		/// CageObstalceTile adds a null entry, which CheckObstaclePoint skips.
		/// </summary>
		private List<CageObstalceTile> ObstaclePoints;
		/// <summary>
		/// One list shared by reference. UpdateNeighbors hands this same instance to every FarmUnit
		/// in the cage.
		/// </summary>
		private List<FarmUnit> neighbors;

		/// <summary>
		/// Corners of the drop area, compared axis by axis in CheckDropAcceptPoint.
		/// </summary>
		private Transform DropAcceptSpaceLB;
		private Transform DropAcceptSpaceRT;


		public bool ShowStorageUI { get; set; }
		public bool ShowMsg { get; set; }
		public float MsgTime { get; set; }

		/// <summary>
		/// Taken from the first int parameter of the data. It is 0 when there is no data or no
		/// parameters.
		/// </summary>
		public int Capacity
		{
			get
			{
				if(null == Data || 0 == Data.IntParams.Count)
					return 0;
				return Data.IntParams[0];
			}
		}

		/// <summary>
		/// Treated as full when there is no model. For example, capacity 3 with 3 livestock is
		/// full, and capacity 0 is always full.
		/// </summary>
		public bool IsFull
		{
			get
			{
				if(null == Model)
					return true;
				return Capacity <= Model.Livestocks.Count;
			}
		}


		private void Awake()
		{
			points = new List<Transform>();
			ObstaclePoints = new List<CageObstalceTile>();
		
			// Names must match exactly, and children matching no name are ignored.
			for(int i=0; i<transform.childCount; ++i)
			{
				var child = transform.GetChild(i);
				if(null == child) continue;

				if(child.name.Equals("Point"))
					points.Add(child.GetComponent<Transform>());
				else if(child.name.Equals("DropAcceptSpaceLB"))
					DropAcceptSpaceLB = child.GetComponent<Transform>();
				else if(child.name.Equals("DropAcceptSpaceRT"))
					DropAcceptSpaceRT = child.GetComponent<Transform>();
				else if(child.name.Equals("Obstacle"))
					ObstaclePoints.Add(child.GetComponent<CageObstalceTile>());
			}

			// When there are no points this index is never read, because GetMovePosition returns
			// early.
			pointIdx = Random.Range(0, points.Count);
		}


		private Melvator.UI.FloatingUI.FloatingProductList listUI;

		private void Start()
		{
			var go = Assets.Load<GameObject>("UI/Prefab/UI/FloatingLivestockProductList.prefab");
			// If the prefab fails to load, listUI stays null and both flags keep their defaults.
			// Later refreshes check listUI for null.
			if(null == go)
				return;

			var go2 = UnityEngine.Object.Instantiate(go) as GameObject;

			// The list attaches to a child named "Plate" when there is one, otherwise to the cage
			// itself.
			plate = transform.FindChild("Plate");
			if(plate == null)
			{
				plate = this.transform;
			}

			listUI = go2.GetComponent<Melvator.UI.FloatingUI.FloatingProductList>();
			listUI.Show(plate.gameObject);

			ShowStorageUI = true;
			ShowMsg = false;
		}

		public Vector3 GetMovePosition()
		{
			if(0 == points.Count)
				return transform.position;

			// Points are handed out round robin and wrap at the end. With 3 points and a seed of
			// 1, the order is 1, 2, 0, 1, and so on.
			Transform point = points[pointIdx++];
			if(pointIdx == points.Count)
				pointIdx = 0;

			return point.position;
		}

		/// <summary>
		/// Rebuilds the list in place, so units already holding the reference see the new contents.
		/// Skipped ids are those missing from Facilities, not a Livestock, or without a FarmUnit.
		/// </summary>
		public void UpdateNeighbors()
		{
			if(null == neighbors)
				neighbors = new List<FarmUnit>();
			else
				neighbors.Clear();

			for (int i = 0; i < Model.Livestocks.Count; ++i)
			{
				var livestockId = Model.Livestocks[i];
				if (!Farm.Instance.Terrain.Facilities.ContainsKey(livestockId))
					continue;

				var livestock = Farm.Instance.Terrain.Facilities[livestockId] as Livestock;
				if (null == livestock)
					continue;

				var unit = livestock.GetComponent<FarmUnit>();
				if (null == unit)
					continue;

				neighbors.Add(unit);
				unit.neighbors = neighbors;
			}
		}
		/// <summary>
		/// Returns false when the position is less than 0.5 from any obstacle tile. Otherwise,
		/// including when there are no tiles, it returns true.
		/// </summary>
		private bool CheckObstaclePoint(Vector3 livestockpos)
		{
			for(int i=0; i<ObstaclePoints.Count; ++i)
			{
				var child = ObstaclePoints[i];
				if(null == child) continue;

				if(child.CheckInObstacle(livestockpos))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Inclusive box test on X and Z only; Y is ignored. Unrotated, LB has the smaller x and
		/// larger z. For example, LB (0,_,4), RT (3,_,1) and pos (2,_,2) pass all four checks. When
		/// IsRotate is set, every comparison flips. IsLandable checks the corners for null before
		/// calling this.
		/// </summary>
		public bool CheckDropAcceptPoint(Vector3 livestockpos)
		{
			if(!IsRotate)
			{
				if(DropAcceptSpaceLB.position.x <= livestockpos.x)
				{
					if(DropAcceptSpaceLB.position.z >= livestockpos.z)
					{
						if(DropAcceptSpaceRT.position.x >= livestockpos.x)
						{
							if(DropAcceptSpaceRT.position.z <= livestockpos.z)
							{
								return true;
							}
						}
					}
				}
			}
			else
			{
				if(DropAcceptSpaceLB.position.x >= livestockpos.x)
				{
					if(DropAcceptSpaceLB.position.z <= livestockpos.z)
					{
						if(DropAcceptSpaceRT.position.x <= livestockpos.x)
						{
							if(DropAcceptSpaceRT.position.z >= livestockpos.z)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Checks run in this order: the livestock's first string parameter must equal the cage's
		/// DataId; no points accepts any position; missing corners reject; then the obstacle check
		/// and the box check.
		/// </summary>
		public bool IsLandable(Livestock livestock)
		{
			if(DataId != livestock.Data.StrParams[0])
				return false;

			// pointÍ∞Ä ÏÑ§Ï†ïÎêòÏñ¥ ÏûàÏßÄ ÏïäÏúºÎ©¥ Í∏∞Î≥∏ ÎèôÏûëÌïòÎèÑÎ°ù Ìï®
			if(0 == points.Count)
				return true;

			if(null == DropAcceptSpaceLB || null == DropAcceptSpaceRT)
				return false;

			Vector3 livestockpos = livestock.transform.position;

			if(!CheckObstaclePoint(livestockpos))
				return false;

			return CheckDropAcceptPoint(livestockpos);
		}

		/// <summary>
		/// Largest random offset from the chosen point.
		/// </summary>
		private readonly float distanceToPoint = 0.7f;

		/// <summary>
		/// Returns Vector3.zero on a type mismatch or when there are no points. It picks the
		/// nearest point by straight-line distance, keeping the earlier point on ties. Then it
		/// moves toward the livestock by a random 0 to 0.7. For example, point (0,0,0), livestock
		/// (2,0,0) and margin 0.5 give (0.5,0,0).
		/// </summary>
		public Vector3 GetLandablePosition(Livestock livestock)
		{
			if(DataId != livestock.Data.StrParams[0] || points.Count == 0)
				return Vector3.zero;

			float distance = Vector3.Distance(points[0].position, livestock.transform.position);
			int pointIndex = 0;

			for(int i=1; i<points.Count; ++i)
			{
				var tempD = Vector3.Distance(points[i].position, livestock.transform.position);

				if(tempD < distance)
				{
					distance = tempD;
					pointIndex = i;
				}
			}
			var randomMargin = Random.Range(0f, distanceToPoint);
			// If the livestock stands exactly on the point, this vector is zero and the point
			// itself is returned.
			var distanceVector = (livestock.transform.position - points[pointIndex].position).normalized;

			var retPosition = points[pointIndex].position + (distanceVector * randomMargin);

			return retPosition;
		}

		public void OnClickFromOutside()
		{
			OnClick();
		}

		/// <summary>
		/// Guards run in order: a pending purchase blocks; edit mode hands off to the base facility
		/// click; then tutorial, visiting and floating states block.
		/// </summary>
		private void OnClick()
		{
			if(waitServerBuy)
				return;

			if (Farm.Instance.EditModeMgr.IsOnEditMode()) {
				base.OnClick();
				return;
			}

			if(!Tutorial.Tutorial.Instance.IsEnable(this))
				return;
			
			if(User.Instance.IsVisiting)
				return;

			if(IsFloating)
				return;

			// Gather runs before ShowMsg is read. A finished product is collected even when
			// ShowMsg is true, and control then falls through to the menu.
			if(Gather() && !ShowMsg)
			{
				MainCamera.Instance.IsGather = true;
				return;
			}

			MainCamera.Instance.IsGather = false;

			if(Model.Livestocks.Count > 0)
			{
				StaticObjects.Instance.FirstProduce = true;
				ShowMenu(false);
			}
			else
			{
				FarmUI.Instance.ShowShop(ShopType.Livestock);
				FloatingUI.Instance.HideAll();
				// The camera moves to a point offset by -1 on the cage's local x and z.
				MainCamera.Instance.MoveTo(
					transform.TransformPoint(-1, 0, -1), 0.8f);
			}
		}

		/// <summary>
		/// Idle livestock mark that materials are needed, and Complete ones mark a product. Among
		/// InProgress ones, the lowest remaining time is shown unless a livestock was touched. For
		/// example, 30 and 12 show the one with 12. Otherwise the first livestock found is shown.
		/// </summary>
		public void ShowMenu(bool isLivestockTouched)
		{
			var hasRequiredMaterial = false;
			var hasProduct = false;
			Livestock shownLivestock = null;

			string livestockId = string.Empty;
			int leastRemainTime = int.MaxValue;
			foreach(var id in Model.Livestocks)
			{
				Melvator.Farm.Facility facility;
				if(!Farm.Instance.Terrain.Facilities.TryGetValue(id, out facility))
					continue;
				Livestock logic = facility.GetComponent<Livestock>();

				// Ends as the DataId of the last livestock found, and it drives the material
				// lookup below.
				livestockId = logic.DataId;
				if(null == shownLivestock)
					shownLivestock = logic;

				switch(logic.State)
				{
				case FacilityState.Idle:
					hasRequiredMaterial = true;
					break;

				case FacilityState.Complete:
					hasProduct = true;
					break;

				case FacilityState.InProgress:
					if(!isLivestockTouched && logic.GetRemainTime() < leastRemainTime)
					{
						leastRemainTime = logic.GetRemainTime();
						shownLivestock = logic;
					}
					break;
				}
			}

			var menu = FloatingUI.Instance.menu;
			var materials = new List<string>();
			if(hasRequiredMaterial)
			{
				foreach(var pair in (IEnumerable<KeyValuePair<string, ItemData>>)ConstData.Instance.Item)
				{
					// Only the first item whose FacilityId matches supplies materials.
					if(pair.Value.FacilityId == livestockId)
					{
						foreach(var item in pair.Value.Materials)
							materials.Add(item.DataId);
						break;
					}
				}
			}

			menu.Show(this, ObjectId, materials);


			// Progress is shown only when the cage itself opened the menu.
			if(!isLivestockTouched && null != shownLivestock)
				shownLivestock.ShowProgress();
		}

		void OnDestroy()
		{
			// The list was instantiated as a separate object, so it is destroyed together with the
			// cage.
			if(null != listUI)
				UnityEngine.Object.Destroy(listUI.gameObject);
		}

		/// <summary>
		/// Collects the first Producing entry of each Complete livestock. Does nothing while
		/// visiting.
		/// </summary>
		public void UpdateProductList()
		{
			if (User.Instance.IsVisiting)
                return;
				
			List<string> products = new List<string>();
			
			foreach(var id in Model.Livestocks)
			{
				if(!Farm.Instance.Terrain.Facilities.ContainsKey(id))
					continue;
				var facility = Farm.Instance.Terrain.Facilities[id];
				if(facility.Model.Producing.Count == 0)
					continue;

				if(facility.Model.GetLivestockState() == FacilityState.Complete)
				{
					products.Add(facility.Model.Producing[0]);
				}
			}

			if(null != listUI)
				listUI.Refresh(products);

		}

		/// <summary>
		/// Collects from at most one Complete livestock per call, in Livestocks order, and returns
		/// true. When none is complete it clears the list with null and returns false. It also
		/// returns false when there is no model.
		/// </summary>
		public bool Gather()
		{
			if(null == Model || null == Model.Livestocks)
				return false;

			foreach(var id in Model.Livestocks)
			{
				Melvator.Farm.Facility facility;
				if(!Farm.Instance.Terrain.Facilities.TryGetValue(id, out facility))
					continue;
				if(null == facility)
					continue;

				Livestock livestock = facility.GetComponent<Livestock>();
				if(null == livestock)
					continue;

				if(livestock.State == FacilityState.Complete)
				{
					livestock.Gather();
					return true;
				}
			}
			if (null != listUI) {
				listUI.Refresh (null);
			}
			return false;
		}


	}

}
