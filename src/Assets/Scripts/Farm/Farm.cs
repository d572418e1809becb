/*
 * Runs the farm scene. It builds the tile terrain, turns the current farm user's facility records
 * into pooled GameObjects, and handles taps on empty ground, the grid, reconnection, pause and
 * resume, and app review prompts. Initialize starts RenderObjects, which either draws in stages
 * behind a saved screenshot or draws in batches. The nested helper chosen by Awake or OnSwitchFarm
 * then finishes setup in Load, which differs between the player's own farm and a visited one.
 * CreateFacility keeps one pool per prefab name in facilityObjects, with facilityUsedCount as the
 * next free index. RemoveObjects resets those counts so the next draw reuses pooled objects from
 * the start, and the draw routines deactivate whatever is left over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Farm.Gacha;
using Melvator.Farm.Quest;
using Melvator.GameAction;
using Melvator.GameAction.HappySeconds;
using Melvator.GameAction.Login;
using Melvator.GameAction.Reconnect.Login;
using Melvator.GameEvent;
using Melvator.Helper;
using Melvator.Log;
using Melvator.Model;
using Melvator.Network;
using Melvator.Request;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Tutorial;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;

using CodeStage.AntiCheat.ObscuredTypes;

using UnityEngine;

namespace Melvator.Farm {
	/// <summary>
	/// Scene singleton. Awake stores this component in _instance, Instance returns it, and the
	/// nested helpers test it in IsFarmInitiated; DestroyFarm in the own-farm helper clears it
	/// again.
	/// </summary>
	public class Farm : MonoBehaviour {
		private static Farm _instance;

		/// <summary>
		/// 인스턴스를 반환함.
		/// </summary>
		public static Farm Instance {
			get {
				return _instance;
			}
		}

		/// <summary>
		/// Loading screen whose ProgressStr the draw routines update. RenderObjects sets it to null
		/// at its end, so later redraws, such as the one after a reconnect, skip every progress
		/// update.
		/// </summary>
		private Title titleUI;

		// Farm Refactoring - FarmHelper : 마이팜인지 친구팜인지에 따른 로딩 및 초기화 차이가 생겨 추가함.
		private FarmHelper farmHelper;

		/// <summary>
		/// 첫 로딩 여부
		/// </summary>
		public bool IsFirstLoad;
		/// <summary>
		/// 팜 로딩 완료 여부
		/// </summary>
		public bool IsFarmLoaded;
		/// <summary>
		/// 마이팜 처음로딩 여부
		/// </summary>
		public bool IsFirstFarmLoaded;

		/// <summary>
		/// Set by Reconnect and cleared at the end of Reconnecting. The own-farm polling loop skips
		/// its request while this is true.
		/// </summary>
		public bool IsReconnecting;
		/// <summary>
		/// True from Awake and from Reconnect until a helper's Load finishes. While it is true,
		/// resuming the app skips the reconnect-by-idle-time check.
		/// </summary>
		public bool IsMovingToOtherFarm;

		/// <summary>
		/// Set when the rating popup reports RATED. On the next resume that has IsPreventReconnect
		/// set, it grants the review reward once and is then cleared.
		/// </summary>
		protected bool isPausedForReview;
		/// <summary>
		/// Copied into IsPreventReconnect on resume, so a pending purchase keeps the logout and
		/// reconnect checks off for one more pause and resume cycle.
		/// </summary>
		public bool isPausedForPurchase;

		/// <summary>
		/// Objects that RemoveObjects destroys instead of pooling. These are deco and fruit objects
		/// loaded from a prefab while visiting, plus objects the visiting helper registers through
		/// AddFacilityObject.
		/// </summary>
		protected List<GameObject> facilityRemovableObjects;
		/// <summary>
		/// key : facilityModel name (prefab name except '.prefab' part)
		/// value : facilityModel prefab list
		/// </summary>
		Dictionary<string, List<GameObject>> facilityObjects;
		/// <summary>
		/// Per prefab name, how many pooled objects the current draw has handed out. For example, a
		/// list of 3 with a count of 1 makes CreateFacility reuse index 1 and leave the count at 2.
		/// </summary>
		Dictionary<string, int> facilityUsedCount;

		/// <summary>
		/// 맵 데이타
		/// </summary>
		public FarmTerrain Terrain;

		public GameObject Island;
		public GameObject Grid;
		public GameObject Board;

		public GameObject RoadsideShop;
		public GameObject PostMail;
		public GameObject PostBox;

		public UIEventBoard EventBoard;
		public Aimit aimit;
		public Pelican pelican;
		public AdvManager AdvManager;
		public EventQuestMonthlyObject MonthlyQuestObject;

		public GameObject ObstacleGroup;
		public AreaManager AreaManager;

		public MelvatorManager MelvatorManager;

		public UnityAdsManager UnityAdsManager;

		public NpcQuestManager NpcQuestManager;

		/// <summary>
		/// Starts at 0, so the first ShowGrid or HideGrid always animates. It becomes 1 after
		/// ShowGrid and -1 after HideGrid; a repeated state is ignored, and a running animation
		/// stops once this value changes.
		/// </summary>
		private int gridMoveState;

		public GameObject LatestTouchedObject;

		/// <summary>
		/// Cleared at the start of each Load and set again by WaitTouchable or by
		/// EndingFirstEnterFarmEffect. ShowAppReviewDialog waits until it is true.
		/// </summary>
		public bool IsTouchable;

		/// <summary>
		/// The facility currently being dragged. Tapping empty space lands it and clears this
		/// reference.
		/// </summary>
		public Facility CurMovingFacility;

		/// <summary>
		/// 플로팅 메세지 캐시 time
		/// </summary>
		public Dictionary<string, float> FloatingMessageTimeForAreaObstacle = new Dictionary<string, float>();

		/// <summary>
		/// Guards both TryToShow methods against starting a second review routine. It is set when
		/// ShowAppReviewDialog starts waiting and cleared just before the popup opens.
		/// </summary>
		bool IsTryToShowReview;

		public SpriteRenderer ScreenshotSprite = null;

		/// <summary>
		/// True only while DrawFarmLazy is running, from the lazy-load start event to the end
		/// event.
		/// </summary>
		public bool isLazyLoading = false;

		/// <summary>
		/// 팜 초기화 여부
		/// </summary>
		public bool IsFarmInitiated {
			get {
				// The answer depends on which helper is current: the own-farm helper also requires
				// IsFirstFarmLoaded, while the visiting helper checks only that an instance
				// exists.
				return farmHelper.IsFarmInitiated();
			}
		}

		public Schema.UserSchema user { get; set; }

		public GachaManager GachaManager { get; set; }

		/// <summary>
		/// 리뷰 팝업으로 백그라운드로 갔을 경우 로그인 체크 중지
		/// </summary>
		public bool IsPreventReconnect { get; set; }

		public bool isFirstHappySecond = true;

		public EditModeMgr EditModeMgr = new EditModeMgr();

		/// <summary>
		/// Always starts with the own-farm helper, because the first load handles visiting through
		/// it. OnSwitchFarm replaces the helper later. The collections are created here because
		/// RemoveObjects and CreateFacility expect them to exist.
		/// </summary>
		private void Awake() {
			_instance = this;

			// Awake 에서 FarmHelper 를 초기화해줘야 FIrst Load 의 Visiting 관련 처리를 할 수 있다?!
			farmHelper = new FarmHelperMine(this);
			IsFirstLoad = true;
			IsFarmLoaded = false;
			IsMovingToOtherFarm = true;
			IsReconnecting = false;
			isPausedForReview = false;
			IsPreventReconnect = false;
			facilityRemovableObjects = new List<GameObject>();
			facilityObjects = new Dictionary<string, List<GameObject>>();
			facilityUsedCount = new Dictionary<string, int>();
		}

		// Farm Refactoring #3 - Keep FarmTerrain and FarmData in Farm, Recreate Farm When Switch to My or Other Farm 
		// BackHome 이벤트 중간 호출을 제거하고 다른 농장간 이동시에만 호출하도록 수정 
		public void DestroyFarm() {
			farmHelper.DestroyFarm();
		}

		/// <summary>
		/// Only swaps the helper, so User.Instance.IsVisiting must already describe the destination
		/// farm when this event fires, and it must fire before Load.
		/// </summary>
		public void OnSwitchFarm(object sender, CommonEventArgs args) {
			// Farm Refactoring #3 - OnSwicthFarm 시 FarmHelper 갱신
			if (User.Instance.IsVisiting) {
				farmHelper = new FarmHelperFriend(this);
			} else {
				farmHelper = new FarmHelperMine(this);
			}
		}

		// FarmHelper 는 마이팜과 친구팜 로딩/초기화 차이를 줄여줌. 
		public void Initialize(Title titleUI) {
			// Applies the configured vertical sync setting before any rendering starts.
			QualitySettings.vSyncCount = SystemOption.VSyncCount;

			this.titleUI = titleUI;
			IsFirstFarmLoaded = true;

			// Must run before RenderObjects, which reads Terrain.Tiles and adds facilities to
			// Terrain.
			InitWorld();

			MelvatorManager.InitBaseMelvator();

			//농장 시작 시 보드 초기화
			BoardQuestHelper.BoardQuestHelperInit();

			//보드 갯수 증가 이벤트 추가
			GameEvent.GameEvent.AddBoardQuest += UserSchema.AddBoardQuestSlot;

			// Started on CoroutineManager rather than on this component, so it keeps running for
			// the rest of the session.
			CoroutineManager.Instance.StartCoroutine(FarmUnloadAssets());

			// lazy loading //
			if (SystemOption.FarmLazyLoading) {
				bool isLazy = false;
				// Both timestamps are DateTime.ToBinary values. lastaccesstime is written by
				// OnApplicationQuit, and a stored value of 0 means it was never saved.
				long prefsLong = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetLong("lastaccesstime", 0L);
				long prefsLongScreen = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetLong("screenshot_savetime", 0L);
				Texture2D tex = ScreenshotManager.Instance.LoadScreenshot();
				// Lazy drawing needs both timestamps, a loadable screenshot, and a quit time less
				// than 10 seconds after the screenshot was saved. For example, a screenshot saved
				// 3 s before quitting gives 3 < 10, so the farm is drawn behind that image.
				if ((prefsLong != 0L &&
					prefsLongScreen != 0L &&
					tex != null) &&
					(
						((DateTime.FromBinary(prefsLong) - DateTime.FromBinary(prefsLongScreen)).TotalSeconds) < 10.0d
					)
				) {
					isLazy = true;
				}
				if (isLazy) {
					CoroutineManager.Instance.StartCoroutine(RenderObjects(true, tex));
				} else {
					CoroutineManager.Instance.StartCoroutine(RenderObjects(true, null));
					// Without a usable screenshot, the sprite that would have shown it is hidden
					// at once instead of waiting for DrawFarmLazy to hide it.
					ScreenshotSprite.gameObject.SetActive(false);
				}
			} else {
				CoroutineManager.Instance.StartCoroutine(RenderObjects(true, null));
				ScreenshotSprite.gameObject.SetActive(false);
			}


			// Per-frame input handling runs as a coroutine on CoroutineManager, not in Update.
			CoroutineManager.Instance.StartCoroutine(UpdateCoroutine());
		}

		/// <summary>
		/// Creates the terrain only once; later calls keep the existing terrain and its contents.
		/// </summary>
		void InitWorld() {
			//맵 초기화.
			if (Terrain == null) {
				Terrain = new FarmTerrain(Define.FarmColSize, Define.FarmRowSize);
				Terrain.Init();
			}

			// Sets the grid material's render queue to 1600 through sharedMaterial, so every
			// renderer that shares that material is affected.
			Grid.GetComponent<Renderer>().sharedMaterial.renderQueue = 1600;
		}

		/// <summary>
		/// Binds the obstacle objects already placed under ObstacleGroup to data instead of
		/// creating new ones. Each child gets the id "name:n", where n counts children with the
		/// same name, and a model with an adjusted cell position. A child is activated and added to
		/// the terrain only if the user's obstacle set lists that position.
		/// </summary>
		void InitObstacles(bool isFirstLoad = false) {
			string curObstacle = null;
			string curDataId = null;
			FacilityData facilityData = null;

			Transform tfObstacle = ObstacleGroup.transform;
			int childCount = tfObstacle.childCount;

			var userSchema = User.Instance.CurrentFarmUser;

			Dictionary<string, HashSet<KeyValuePair<int, int>>> obstacles = userSchema.Obstacles;
			// Without a prepared obstacle map, one is built from the user's facility records that
			// have the obstacle prefix, keyed by data id and holding (Col, Row) pairs.
			if (obstacles == null) {
				obstacles = new Dictionary<string, HashSet<KeyValuePair<int, int>>>();
				foreach (var facility in userSchema.Facility) {
					if (facility.Value == null || !facility.Value.DataId.StartsWith(Define.ObstaclePrefix)) {
						continue;
					}
					
					var dataId = facility.Value.DataId;
					if (dataId.Equals(Define.ObstacleBushId) || dataId.Equals(Define.ObstacleTreeId) || dataId.Equals(Define.ObstacleMarshId)) {
						// These three obstacle kinds come in prefab variants, so the key gets the
						// PrefabIdx appended, for example dataId + "_1", to match child names that
						// carry the same suffix.
						dataId = string.Format("{0}_{1}", dataId, facility.Value.PrefabIdx);
					}

					if (!obstacles.ContainsKey(dataId)) {
						obstacles[dataId] = new HashSet<KeyValuePair<int, int>>();
					}
					
					obstacles[dataId].Add(new KeyValuePair<int, int>(facility.Value.Col, facility.Value.Row));
				}
			}

			Dictionary<string, int> count = new Dictionary<string, int>();
			for (int i = 0; i < childCount; i++) {
				Transform tf = tfObstacle.GetChild(i);
				GameObject go = tf.gameObject;
				var ob = go.GetComponent<Obstacle>();

				// 기존 장애물과 같은 종류이면, 이전 getcomponent 결과를 사용한다.
				if (string.IsNullOrEmpty(curObstacle) || !curObstacle.Equals(go.name)) {
					curObstacle = go.name;

					// 장애물 이름이 "Block_XX_3" 와 같은 형태이면, 데이타를 찾기 위해 뒷 숫자를 제거한다.
					int index = curObstacle.IndexOf("_");
					// A name without "_", or one that starts with "_", is used whole as the data
					// id.
					curDataId = (index > 0) ? curObstacle.Substring(0, index) : curObstacle;

					// Cost, Col, Row, ColSize, RowSize 찾기
					ConstData.Instance.Facility.TryGetValue(curDataId, out facilityData);
				}

				// 장애물 위치 찾기
				var vecCurPos = go.transform.localPosition;
				// The casts truncate toward zero, so a local position of x = 10.9 gives column 10.
				int col = (int) vecCurPos.x;
				int row = (int) vecCurPos.z;

				// 장애물 크기에 따른 row, column 수정
				// 사이즈 2 xy(0, 1) 이면 y(1), 사이즈 3 xyz(0,1,2) 이면 y(1), xz(0, 1) 이면 z(1)
				// Transform Position 이 가운데로 오도록 Data 파일에서 조정했기 때문에 1만 빼주면 됨
				// Cost, Col, Row, ColSize, RowSize 는 Data 파일에 들어 있다.
				if (facilityData.ColSize > 1) { // 사이즈 2 xy(0, 1) 이면 y(1), 사이즈 3 xyz(0,1,2) 이면 y(1)
					// Example: a localPosition of (10, 0, 7) with ColSize 2 gives row 6; if
					// RowSize is also above 1, col becomes 9.
					row -= 1;
				}
				if (facilityData.RowSize > 1) { // 사이즈 3 xyz(0,1,2) 이면 x(1), 사이즈 2 xz(0, 1) 이면 z(1)
					col -= 1;
				}

				if (!count.ContainsKey(curObstacle)) {
					count[curObstacle] = 0;
				}
				count[curObstacle]++;

				// The counter runs across all children with the same name, so the first matching
				// child gets "name:1", the second "name:2", and so on.
				var objectId = string.Format("{0}:{1}", curObstacle, count[curObstacle]);

				FacilityModel model = new FacilityModel();
				model.DataId = curDataId;
				model.SetColRow(row, col, true);

				ob.isReuseObject = true;
				ob.Init(objectId, model, facilityData, isFirstLoad);

				// The lookup pairs the adjusted values in the same order they are passed to
				// SetColRow. A child with no matching entry is hidden but keeps its Init data, so
				// it can be enabled again later.
				var isUsing = obstacles != null && obstacles.ContainsKey(curObstacle) && obstacles[curObstacle].Contains(new KeyValuePair<int, int>(row, col));
				go.SetActive(isUsing);

				if (isUsing) {
					// Only visible obstacles occupy terrain cells.
					Terrain.AddFacility(objectId, ob, row, col);
				}
			}
		}

		/// <summary>
		/// Frees unused assets on a fixed interval, read from settings in seconds with a default of
		/// 180.
		/// </summary>
		IEnumerator FarmUnloadAssets() {
			int UnusedUnResourceInterval = SettingData.GetSettingValueAsInteger("UnusedUnResourceInterval", 180);
			while (true) {
				yield return new WaitForSeconds(UnusedUnResourceInterval);
				Assets.UnloadUnusedResources();
			}
		}

		IEnumerator UpdateCoroutine() {
			while (true) {
				if (EditModeMgr.IsOnEditMode()) {
					yield return null;
				}

				// Button 0 press only; drags and releases are handled elsewhere.
				if (Input.GetMouseButtonDown(0)) {
					//클릭시 
					GameObject hoverObject = UICamera.selectedObject;
					// Treats a tap as a tap on empty farm ground when nothing UI-wise is selected
					// or when the selection is the UI root or the camera itself.
					if (hoverObject == null ||							//클릭된 	오브젝트가 null 이거나
						hoverObject.GetComponent<UIRoot>() != null ||	//클릭된 오브젝트가 NGUI Root 이거나
						hoverObject.GetComponent<MainCamera>() != null		//클릭된 오브젝트가 카메라일 때
						) {
						// Any facility being dragged is dropped where it is before the UI is
						// cleared.
						if (CurMovingFacility != null) {
							CurMovingFacility.Land();
						}
						FloatingUI.Instance.HideAll();
						MainCamera.Instance.Release();
						FarmUI.Instance.Hide();
						Instance.CurMovingFacility = null;
						MainCamera.Instance.IsGather = false;

						// Edit Mod #1 : 
						// Edit Mode 가 아닐 때는 : 터치하면 Edit Mode -> Normal Mode 이동
						// Edit Mode 에서는 (FarmUI, FloatingPanelExpandable, Facility) 만 예외적으로 터치 영역으로 동작
						// 그 외 터치 영역은 Edit Mode -> 저장 후 Normal Mode 이동
						EditModeMgr.OnClickFarm();

						// The water ripple plays only for these empty-ground taps.
						WaterTouch();
					}

				}
				yield return null;
			}
		}

		/// <summary>
		/// Plays a water ripple on the tapped cell if that cell belongs to area "0" of the farm
		/// area data. Each cell shows at most one ripple, which is destroyed after the prefab's
		/// longest animation length.
		/// </summary>
		private void WaterTouch() {
			var mousePosition = Input.mousePosition;
			int col = 0, row = 0;
			Coordinate.GetIndexByScreenPoint(mousePosition, out col, out row);

			// Maps the screen point to a cell, then keeps only cells listed in area "0"; taps
			// elsewhere do nothing.
			var positions = ConstData.Instance.FarmArea["0"].Positions;
			var data = positions.Where(x => x.Col == col && x.Row==row).FirstOrDefault();
			if (data == null) {
				return;
			}
			var touchedData = new AreaPositionData { Col = col, Row = row };
			// A ripple still playing on the same cell blocks a new one, so repeated taps don't
			// stack effects.
			if (waterEffectDic.ContainsKey(touchedData)) {
				return;
			}
			
			var go = Assets.Load<GameObject>("Effect/water_touch.prefab");
			if (go == null) {
				return;
			}

			var instantiatedObject = Instantiate(go);
			if (instantiatedObject == null) {
				return;
			}

			float length = 0.0f;
			// The length is read from the loaded prefab, not from the new instance. If the prefab
			// has no WaterEffect, the length stays 0 and the ripple is removed after a zero-second
			// wait.
			WaterEffect wEffect = go.GetComponent<WaterEffect>();
			if (wEffect != null) {
				length = wEffect.GetAnimationLongestLength();
			}
			Vector3 position = Coordinate.CalcStructPosition(col, row, 1, 1);
			// Lowers the effect below the cell position returned by CalcStructPosition.
			position.y = -0.5f;
			instantiatedObject.transform.position = position;

			// Second check for an entry added since the first one; the new instance is discarded
			// rather than replacing the existing entry.
			if (waterEffectDic.ContainsKey(touchedData)) {
				Destroy(instantiatedObject);
				return;
			}
			waterEffectDic.Add(touchedData, instantiatedObject);

			// Runs on this component, so disabling or destroying the Farm also stops the scheduled
			// cleanup.
			StartCoroutine(DestroyWaterEffect(length, touchedData));
		}

		/// <summary>
		/// Waits the given delay, then destroys the effect registered for the cell and drops the
		/// entry. The entry is removed even if the object is already gone, so the cell can ripple
		/// again.
		/// </summary>
		private IEnumerator DestroyWaterEffect(float delayTime, AreaPositionData areaData) {
			yield return new WaitForSeconds(delayTime);
			if (waterEffectDic.ContainsKey(areaData)) {
				if (waterEffectDic[areaData] != null) {
					Destroy(waterEffectDic[areaData]);
				}
				waterEffectDic.Remove(areaData);
			}
		}

		/// <summary>
		/// Active water ripples keyed by cell.
		/// </summary>
		private Dictionary<AreaPositionData, GameObject> waterEffectDic = new Dictionary<AreaPositionData, GameObject>();

		/// <summary>
		/// Visiting, 마이팜 초기화시 공용으로 사용됩니다.
		/// </summary>
		public void Load() {
			Load(false);
		}

		/// <summary>
		/// The helper decides which setup runs for the own farm or a visited one.
		/// </summary>
		public void Load(bool isOpenRoadsideShop) {
			farmHelper.Load(isOpenRoadsideShop);
		}

		/// <summary>
		/// Draws the current farm user's facilities and then marks the farm as loaded. It always
		/// reloads user from CurrentFarmUser, because the draw routines and GetFacilityModelName
		/// read that field.
		/// </summary>
		public IEnumerator RenderObjects(bool isFirstDraw, Texture2D screenshot = null) {
			user = User.Instance.CurrentFarmUser;

			Terrain.Tiles.CheckWorld();

			//맵 밖으로 나갔던 퀘스트 오브젝트는 귀신이 물어갈 수 있으므로 귀신이 놓쳤을 경우 다시 팜에 등장시킨다
			if (Farm.Instance.MonthlyQuestObject != null) {
				// Redraws the monthly quest object before the other facilities.
				Farm.Instance.MonthlyQuestObject.DrawMonthlyQuestObject();
			}

			// Raised before any facility is drawn.
			GameEvent.GameEvent.OnFarmRender(null, null);

			//마이팜일 때는 상점 활성화 상태를 유지해야 해서 여기서 상태를 변경한다.
			if (StaticObjects.Instance.FloatingProductPanel != null) {
				// The product panel stays active on the own farm and is hidden while visiting.
				StaticObjects.Instance.FloatingProductPanel.gameObject.SetActive(!User.Instance.IsVisiting);
			}

			if (screenshot != null) {
				//레이지 로딩 : Island 밑에 있는 lazy 스프라이트 렌더러에 스크린샷을 출력합니다. 
				ScreenshotSprite.sprite = Sprite.Create(screenshot, new Rect(0, 0, screenshot.width, screenshot.height), new Vector2(0, 0));
				CameraPreset PresetEntire = ScreenshotUI.PresetEntire;
				Camera mainCamera = MainCamera.Instance.GetComponent<Camera>();
				//카메라 확대 수치 재정의
				mainCamera.orthographicSize = PresetEntire.Zoom;
				//카메라 의존 : 카메라와 일정 거리를 유지하는 스크린샷.
				mainCamera.transform.position = PresetEntire.Pos;
				var width = ScreenshotSprite.sprite.bounds.size.x;
				var height = ScreenshotSprite.sprite.bounds.size.y;
				// An orthographic size is half the visible height. Example: Zoom 10 on a 1920x1080
				// screen gives a height of 20 and a width of 20/1080*1920, about 35.6 world units,
				// and each axis is scaled by that size over the sprite's own size.
				float worldScreenHeight = PresetEntire.Zoom * 2;
				float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
				ScreenshotSprite.transform.localScale = new Vector3(worldScreenWidth / width, worldScreenHeight / height, 1);
				Vector3 bottomleft = mainCamera.ScreenToWorldPoint(new Vector3(0, 0, Vector3.Distance(gameObject.transform.position, mainCamera.transform.position)));
				ScreenshotSprite.transform.position = bottomleft;
				// Moves the sprite 70 units along its own forward axis, keeping it at a fixed
				// depth in front of the camera.
				Vector3 vec = ScreenshotSprite.transform.rotation * new Vector3(0, 0, 70);
				ScreenshotSprite.transform.position = ScreenshotSprite.transform.position + vec;
				// Not awaited: the rest of RenderObjects runs at once, so IsFarmLoaded becomes
				// true while DrawFarmLazy is still creating objects.
				StartCoroutine(DrawFarmLazy(isFirstDraw));

			} else {
				//레이지 로딩 스크린샷이 없을 때 사용기존 방식을 이용
				MelvatorManager.SetInfoBase();
				yield return StartCoroutine(DrawFarm(isFirstDraw));
			}
			//활성화 배치 끝났을 때 매 번 실행되는 공용 함수
			Instance.HideGrid();
			//보드 갯수 세팅
			Instance.Board.GetComponent<BoardQuestObject>().SetInfo();
			// Reconnecting polls this flag to know that a redraw has finished before calling Load.
			Instance.IsFarmLoaded = true;

			titleUI = null;

			if (isFirstDraw) {
				// The tutorial is set up only on the first draw, not on the redraws done after a
				// reconnect.
				Tutorial.Tutorial.Instance.Init();
			}
		}

		/// <summary>
		/// Tears down the drawn farm but keeps the pools. Terrain entries are cleared, objects not
		/// meant for reuse are destroyed, destroyed entries are dropped from the pools, and the
		/// used counts are reset so the next CreateFacility calls reuse pooled objects from index
		/// 0.
		/// </summary>
		public void RemoveObjects() {
			//에리아관련 매니저 클리어
			if (AreaManager != null) {
				AreaManager.Clear();
			}

			// Remove Tree Group Objects
			TreeGroupMgr.RemoveAllGroups();

			// Remove All Facility Objects in Terrain
			if (Terrain == null) {
				Terrain = new FarmTerrain(Define.FarmColSize, Define.FarmRowSize);
				Terrain.Init();
			}

			if (Terrain.Facilities != null) {
				foreach (var pair in Terrain.Facilities) {
					if (pair.Value == null || pair.Value.gameObject == null) {
						continue;
					}
					// Coroutines on each facility are stopped before the terrain forgets it, so
					// none keep running on an object no longer tracked.
					pair.Value.StopAllCoroutines();
				}

				Terrain.Clear();
			}

			// Remove Non Reusable Facility Objects
			if (facilityRemovableObjects == null) {
				facilityRemovableObjects = new List<GameObject>();
			}

			// Destroy only schedules removal; the list is emptied right after the loop.
			for (int i = facilityRemovableObjects.Count - 1; i >= 0; i--) {
				if (facilityRemovableObjects[i] != null) {
					Destroy(facilityRemovableObjects[i]);
				}
			}

			facilityRemovableObjects.Clear();

			// Remove Destroyed Reusable Facility Objects
			if (facilityObjects == null) {
				facilityObjects = new Dictionary<string, List<GameObject>>();
			}

			foreach (var pair in facilityObjects) {
				if (pair.Value == null) {
					continue;
				}

				// Destroyed Unity objects compare equal to null, so this drops pooled entries
				// whose objects no longer exist and keeps the pool indices valid.
				pair.Value.RemoveAll(item => { return item == null; });
			}

			if (facilityUsedCount == null) {
				facilityUsedCount = new Dictionary<string, int>();
			}

			// Resets every name's count to 0 so the next draw hands out pooled objects from the
			// start of each list.
			facilityUsedCount.Clear();

			// 이펙트 용
			Effect.Effect.Clear();
			HappySecondsIndicator.Clear();
			HappySecondsRecommendIndicator.Instance.Clear();
			HelpRequestIndicator.Clear();

			if (MelvatorManager != null && MelvatorManager.Qltons != null) {
				// Runs only when the manager and its Qltons collection exist.
				MelvatorManager.ClearExceptBase();
			}

			StaticObjects staticObjects = StaticObjects.Instance;
			if (staticObjects != null) {
				if (staticObjects.FenceList == null) {
					staticObjects.FenceList = new List<Fence>();
				}
				// Only the tracking list is emptied; the fence objects themselves belong to the
				// pooled or removable objects handled above.
				staticObjects.FenceList.Clear();
			}
		}

		/// <summary>
		/// On loads other than the first, touch comes back after 2 s; on the first load
		/// EndingFirstEnterFarmEffect enables it instead. In both cases unused assets are unloaded
		/// 2 s after the UI-hidden timer is reset.
		/// </summary>
		IEnumerator WaitTouchable(bool isfirstload) {
			if (!isfirstload) {
				yield return new WaitForSeconds(2f);
				IsTouchable = true;
				MainCamera.Instance.IsTouchable = true;
			}
			MainCamera.Instance.UIHiddenStartTime = Time.time;

			//로딩 후 불필요하고 메모리를 잡아먹는 리소스를 제거
			yield return new WaitForSeconds(2f);
			Assets.UnloadUnusedResources();
		}

		/// <summary>
		/// Marks the review as done so the review routines stop offering it, then shows the result
		/// alert if one could be opened.
		/// </summary>
		void GetReviewReward() {
			GameSettings.IsReviewDone = true;

			AlertUI alert = UIManager.Instance.Open<AlertUI>();
			if (alert != null) {
				alert.Show(L.Get("Text.Review.Result"));
			}
		}

		/// <summary>
		/// Clears pending actions and starts the reconnect sequence. IsMovingToOtherFarm is set so
		/// that resume checks stay off until Load runs again.
		/// </summary>
		public void Reconnect() {
			IsReconnecting = true;

			// Reconnecting 으로 다른 농장 이동이 끝난 것으로 판단. 기존 코드와의 호환성을 위한 코드.
			IsMovingToOtherFarm = true;
			ActionHelper.Clear();

			StartCoroutine(Reconnecting());
		}

		/// <summary>
		/// First renews the session. Only when a new session id arrives does it reset the UI and
		/// gameplay locks, poll the server, tear down and redraw the farm, wait for the redraw and
		/// then call Load.
		/// </summary>
		IEnumerator Reconnecting() {
			ReconnectAction reconnectAction = new ReconnectAction(User.Instance.Context, NetworkBehaviour.Instance.SessionId);
			ActionHelper<ResponseReconnect> helper = new ActionHelper<ResponseReconnect>(reconnectAction, true, false);
			bool isReceivedNewSessionId = false;
			yield return helper.StartCoroutine(
												response => {                           // success
													// The clock is synced to server time even if no new
													// session id comes back.
													Timer.Init(response.ServerTime);
													if (response.SessionId != null) { // 세션Id 가 있을 때만
														NetworkBehaviour.Instance.SessionId = response.SessionId;
														isReceivedNewSessionId = true;
													}

													return true;
												},
												response => {                           // fail
													Log.Logger.Instance.LogError("ReconnectAction", response.Result.ToString());
													NetworkBehaviour.Instance.SessionId = null; // 재접속 실패의 경우 Session Id가 없으므로 로그인 시에는 Session Id를 제거한다.										
													User.Instance.Logout();

													return true;
												}, false);

			UIManager.Instance.ClearIndicator();

			// Without a new session id the sequence stops here; the failure callback has already
			// logged the user out.
			if (!isReceivedNewSessionId) {
				yield break;
			}

			// Creates the cloud overlay and closes it again straight away.
			VisitClouds.Create(false);
			VisitClouds.Close(false);

			Tutorial.Tutorial.Instance.Pause();
			UIManager.Instance.CloseAll();

			//재 로그인 하기 전에 강제로 Edit Mode 해제
			if (EditModeMgr.IsOnEditMode()) {
				// Leaves edit mode through the same toggle the UI uses, so its exit handling runs
				// as well.
				FarmUI.Instance.OnToggleEditMode();
			}
			FarmUI.Instance.Hide();
			FloatingUI.Instance.HideAll();

			FarmUI.Instance.storageGauge.SyncCount(); // 재접속시 창고갯수 다시계산

			//재접속시 잠금 초기화
			StaticObjects.Instance.FieldGatherLock = false;
			StaticObjects.Instance.FieldProduceLock = false;
			StaticObjects.Instance.LivestockGatherLock = false;
			StaticObjects.Instance.LivestockProduceLock = false;
			// Polls with its first flag set to true, unlike the periodic poll in FarmHelperMine,
			// which passes false.
			PollingAction action = new PollingAction(User.Instance.Context, true, GameSettings.Locale);
			ActionHelper<ResponsePolling> helper2 = new ActionHelper<ResponsePolling>(action, true, false);
			yield return helper2.StartCoroutine(
												response => {
													Timer.Init(helper2.Response.ServerTime);

													// Order matters: objects are removed and
													// IsFarmLoaded is cleared before the redraw starts,
													// so the wait loop below blocks until RenderObjects
													// sets the flag again.
													RemoveObjects();
													Instance.IsFarmLoaded = false;
													StartCoroutine(RenderObjects(false, null));
													return true;
												},
												response => { // fail
													Debug.LogError("Reconnect ERROR : " + response.Result.ToString());
													return false;
												}, false);

			// Checks the flag every half second.
			while (!Instance.IsFarmLoaded) {
				yield return new WaitForSeconds(0.5f);
			}

			// Runs the current helper's Load, as after a normal farm switch, and only then allows
			// reconnects again.
			Load();

			IsReconnecting = false;
		}

		// 로딩 화면 등에 있을 때 핸드폰 종료 후 다시 들어오면 팜 객체들이 다소실 되는 문제로 임시조치
		private void OnApplicationPause(bool pause) {
			// Pause and resume are ignored until the farm has finished loading.
			if (!Instance.IsFarmLoaded) { // removeobject, renderobject 중간에서 문제가 생기는 경우 발생하므로 팜이 로드된 이후에만 따지도록 체크
				return;
			}

			if (Application.isEditor) { // 유니티에서 테스트 시 맵이 삭제되지 않도록 pause 체크 워닝 무시하도록 처리
				return;
			}

			if (pause) {
				// Stores the pause moment as a timestamp string in PlayerPrefs, where the resume
				// branch reads it back.
				PlayerPrefs.SetString("PausedAt", Timer.GetTimestamp().ToString());
				PlayerPrefs.Save();
				Analytics.Common.StopSession();
			} else { // resume 된 경우 : 사용자 입장으로는 다시 시작한 시점(서버 입장에서는 일정 시간(60초 폴링간격) 이전에 로그인이 되었을 때로 판단)
				long currentTimestamp = Timer.GetTimestamp();

				long pausedAt;
				// A missing or unreadable value counts as "paused now", giving a time difference
				// of 0.
				if (!long.TryParse(PlayerPrefs.GetString("PausedAt", null), out pausedAt)) {
					pausedAt = currentTimestamp;
				}

				// Positive only when the stored pause time is later than the current timestamp.
				// For example, paused at 1000 and resumed at 900 gives 100; above
				// PreventTimeCrackLimit, this forces a reconnect before any other check.
				var crackTime = pausedAt - currentTimestamp;
				if (crackTime > Define.PreventTimeCrackLimit) {
					// 검사 로그인
					Reconnect();
					Melvator.Analytics.Common.StartSession(true);
					return;
				}

				if (IsPreventReconnect) {
					if (isPausedForReview) {
						// 리뷰 리워드 지급
						GetReviewReward();
					}
					// The review flag is used only once, whatever the purchase state is.
					isPausedForReview = false;

					// 리뷰 및 구매 중일 경우 로그인 체크 중지
					IsPreventReconnect = isPausedForPurchase;
				} else {
					// Example: paused at 1000 and resumed at 1700 gives 700 seconds away. If
					// LogoutTime is smaller than that, the user is logged out, and the reconnect
					// check below is skipped.
					var timeDiff = currentTimestamp - pausedAt;
					if (timeDiff > SystemOption.LogoutTime) {
						User.Instance.Logout();
						return;
					}

					var isDoingGacha = (GachaManager != null) && GachaManager.IsDoingGacha;
					// Reconnects only on the own farm, when no farm switch or gacha is running,
					// after more than ReconnectTime seconds away, and once the tutorial has
					// reached End.
					if (!IsMovingToOtherFarm && !User.Instance.IsVisiting && !isDoingGacha) {
						// 튜토리얼 중 재접속이 되면 튜토리얼이 꼬일 수 있어 방지한다.
						if (timeDiff > SystemOption.ReconnectTime && Tutorial.Tutorial.Instance.CurrentStep == TutorialStep.End) {
							Reconnect();
						}
					}
				}

				Analytics.Common.StartSession(true);
			}
		}

		//modelname에 '.prefab' 확장자를 제외한 이름을 반환합니다.
		public string GetFacilityModelName(string objectId, string dataId, FacilityType type, FacilityModel model) {
			// 타입에 따라 모델 번호 적용
			int level = Mathf.Max(model.Level, 1);
			// Builds the prefab file name from the facility type. Most types add a level that is
			// raised to at least 1: for example, a Factory with level 0 gives dataId +
			// "_1.prefab".
			switch (type) {
				case FacilityType.House:
					// NPC 농장 : NPC 농장에 접속했을 때에는, Level 이 0 으로 나와서 Crash 해서 임시로 처리
					if (!Melvator.Util.Helper.IsNPCUserId(user.UserId)) {
						level = user.GetHouseLevel();
					}
					return string.Format("{0}_{1}.prefab", dataId, level);
				case FacilityType.Storage:
					// Storage maps its level to a model level through the warehouse settings, so
					// several levels can share one prefab. Without a matching row it falls back to
					// the raw level.
					var warehouseSetting = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == dataId && x.Level == level);
					if (warehouseSetting != null) {
						return string.Format("{0}_{1}.prefab", dataId, warehouseSetting.FacilityModelLevel);
					}
					return string.Format("{0}_{1}.prefab", dataId, level);
				case FacilityType.Factory:
					return string.Format("{0}_{1}.prefab", dataId, level);
				case FacilityType.FruitTree:
				case FacilityType.FruitBush:
					// Fruit trees and bushes take their name from the current helper.
					return farmHelper.GetFruitTreeModelName(objectId, dataId, level);
				case FacilityType.BasicObj:
					// BasicObj uses model.Level as stored, without raising it to 1.
					return string.Format("{0}_{1}.prefab", dataId, model.Level);
				case FacilityType.Obstacle:
					if (dataId.Equals(Define.ObstacleBushId) || dataId.Equals(Define.ObstacleTreeId) || dataId.Equals(Define.ObstacleMarshId)) {
						// Only variants 0 and 1 exist. An index outside that range is replaced by
						// the column parity and written back to the model, for example Col 5 gives
						// variant 1.
						if (model.PrefabIdx < 0 || model.PrefabIdx > 1) {
							model.PrefabIdx = model.Col % 2;
						}
						return string.Format("{0}_{1}.prefab", dataId, model.PrefabIdx);
					}
					return string.Format("{0}.prefab", dataId);
				default:
					// 랜드마크 데코인 경우 특정 번호로 만올라진다
					LandmarkData data = null;
					// Landmark decos pick their prefab variant from landmark data; other default
					// types use the bare data id.
					if (user.TryGetLandmarkData(model, out data)) {
						return string.Format("{0}_{1}.prefab", dataId, data.PrefabIdx);
					}
					return string.Format("{0}.prefab", dataId);
			}
		}

		//임시 facility 만들때 사용
		//주의 : 이 함수로 만든 Facility는 objectId가 없습니다.
		public Facility CreateTempFacility(string dataId) {
			// Creates a model with only a data id and no position, so the facility has no object
			// id.
			FacilityModel model = new FacilityModel();
			model.DataId = dataId;
			if (dataId == Define.FieldId) {
				// Fields get a random orientation, each way with a chance of one in two.
				model.Rotate = UnityEngine.Random.Range(0, 2) == 0;
			}

			// Passes an empty object id, which is how the pooled or new facility is initialised.
			return CreateFacility(string.Empty, model);
		}

		public Facility CreateFacility(string objectId, FacilityModel model) {
			FacilityData data;
			// An unknown data id gives null, so every caller has to handle a missing facility.
			if (!ConstData.Instance.Facility.TryGetValue(model.DataId, out data)) {
				DebugGUI.Log(string.Format("Data doesn't exists [{0}]", model.DataId));
				return null;
			}

			// The prefab name is also the pool key, so facilities of the same type but different
			// levels or variants are pooled separately.
			var resourceName = GetFacilityModelName(objectId, model.DataId, data.Type, model);

			GameObject newObj = null;
			GameObject prefab = null;
			Facility newFacility = null;

			// 마지막으로 사용한 인덱스 찾기
			if (!facilityUsedCount.ContainsKey(resourceName)) {
				// The first request for a name starts its count at 0.
				facilityUsedCount.Add(resourceName, 0);
			}

			var curUsedCount = facilityUsedCount[resourceName];

			// 기존 비활성화 목록 체크
			if (facilityObjects.ContainsKey(resourceName) && curUsedCount < facilityObjects[resourceName].Count &&
				facilityObjects[resourceName][curUsedCount] != null) {
				// Reuses the next unused pooled object. Init gets false here instead of true, and
				// SetInfo is called again on the specific component because reused objects already
				// carry it.
				newObj = facilityObjects[resourceName][curUsedCount];
				newObj.SetActive(true);
				facilityUsedCount[resourceName]++;

				// 스크립트 재조정
				newFacility = newObj.GetComponent<Facility>();
				newFacility.Init(objectId, model, data, false);

				//재사용 시 스크립트는 이미 컴포넌트에 붙어있으므로 반환하는 인스턴스 설정을 위해 닛침.
				switch (data.Type) {
					case FacilityType.Field:
						newObj.GetComponent<Field>().SetInfo();
						break;
					case FacilityType.Factory:
						newObj.GetComponent<Factory>().SetInfo();
						break;
					case FacilityType.FruitTree:
					case FacilityType.FruitBush:
						newObj.GetComponent<FruitTree>().SetInfo();
						break;
					case FacilityType.Deco:
						newObj.GetComponent<Deco>().SetInfo();
						if (data.DecoType == DecoType.Fence) {
							newObj.GetComponent<Fence>().SetInfo();
						}
						break;
					case FacilityType.Livestock:
						if (model.DataId.Equals(Define.BeeId)) {
							newObj.GetComponent<LivestockBee>().SetInfo();
						} else {
							newObj.GetComponent<Livestock>().SetInfo();
						}
						break;

					case FacilityType.BasicObj:
						newObj.GetComponent<BasicObj>().SetInfo();
						break;
					default:
						//아직 SetInfo가 구현되지 않은 상점류입니다.
						break;
				}
				return newFacility;
			}
			// 킬 수 있는 오브젝트가 없을 경우
			if (data.Type == FacilityType.Obstacle) {
				return null;
			}
			// Prefab 로드
			if (StaticObjects.Instance.UnloadPrefabs.ContainsKey(resourceName)) {
				// A prefab kept in the UnloadPrefabs table is preferred over loading from the
				// asset folders.
				GameObject unloadPrefab = StaticObjects.Instance.UnloadPrefabs[resourceName];
				newObj = Instantiate(unloadPrefab);
				newObj.SetActive(true);
			} else {
				// Deco prefabs are loaded from the "deco" folder, and all other types from
				// "facility".
				string emodel = data.Type == FacilityType.Deco ?
								 "deco" : "facility";
				prefab = Assets.Load<GameObject>(string.Format("{0}/{1}", emodel, resourceName));
				if (prefab == null) {
					// A missing prefab still produces an object: a test object in the editor and
					// on the DEV target, otherwise a default facility object.
					if (Application.isEditor || Version.DeployTarget.Equals(DeployTarget.DEV)) {
						newObj = Instantiate(Resources.Load<GameObject>("Test/Test"));
					} else {
						newObj = Instantiate(Resources.Load<GameObject>("DefaultFacility"));
					}
				} else {
					newObj = Instantiate(prefab);
				}
			}

			bool isReuseObject = false;
			// Obstacle 은 CreateFacility 에서 처리하지 않는다.
			// 농장 초기화 시 InitObstacle에서 처리한다.
			// InitObstacle 은 임시로 비활성화된 gameobject를 재사용한다.

			if ((data.Type == FacilityType.Deco || data.Type == FacilityType.FruitBush || data.Type == FacilityType.FruitTree) && User.Instance.IsVisiting) {
				// 잠깐 들어간 경우에는 facilityObjects(재사용 객체) 리스트에 남기지 않고 삭제 대상에만 넣어서 관리함
				if (prefab != null) {
					// Only objects made from a freshly loaded prefab are tracked for destruction;
					// objects from UnloadPrefabs or from a fallback are neither tracked nor
					// pooled.
					facilityRemovableObjects.Add(newObj);
				}
			} else {
				if (!facilityObjects.ContainsKey(resourceName)) {
					facilityObjects.Add(resourceName, new List<GameObject>());
				}

				// Deco is pooled only when it came from a real resource, Melvator objects are
				// never pooled, and every other type is always pooled; the count goes up because
				// this new object is now in use.
				var isDecoAndHaveResource = (data.Type == FacilityType.Deco) && (StaticObjects.Instance.UnloadPrefabs.ContainsKey(resourceName) || prefab != null);
				var isNotDecoAndNotMelvator = (data.Type != FacilityType.Deco) && (data.Type != FacilityType.Melvator);

				if (isDecoAndHaveResource || isNotDecoAndNotMelvator) {
					isReuseObject = true;
					facilityObjects[resourceName].Add(newObj);
					facilityUsedCount[resourceName]++;
				}
			}

			// The GameObject is named after the data id, not the prefab name.
			newObj.name = model.DataId;
			newObj.transform.parent = transform;

			// New objects get the component that matches their type; Deco also records whether its
			// prefab actually loaded and its resource name.
			switch (data.Type) {
				case FacilityType.Field:
					newFacility = newObj.AddComponent<Field>();
					break;
				case FacilityType.Factory:
					newFacility = newObj.AddComponent<Factory>();
					break;
				case FacilityType.FruitTree:
				case FacilityType.FruitBush:
					newFacility = newObj.AddComponent<FruitTree>();
					break;
				case FacilityType.Cage:
					newFacility = newObj.AddComponent<Cage>();
					break;
				case FacilityType.Livestock:
					if (model.DataId.Equals(Define.BeeId)) {
						newFacility = newObj.AddComponent<LivestockBee>();
					} else {
						newFacility = newObj.AddComponent<Livestock>();
					}
					break;
				case FacilityType.Deco:
					newFacility = newObj.AddComponent<Deco>();
					(newFacility as Deco).Loaded = prefab != null;
					(newFacility as Deco).ResourceName = resourceName;

					if (data.DecoType == DecoType.Fence) {
						newObj.AddComponent<Fence>();
					}
					break;
				case FacilityType.Melvator:
					newFacility = newObj.AddComponent<ShopMelvator>();
					break;
				case FacilityType.BasicObj:
					newFacility = newObj.AddComponent<BasicObj>();
					break;
				case FacilityType.Treasure:
					newFacility = newObj.AddComponent<TreasureBox>();
					break;
				default:
					newFacility = newObj.AddComponent<Facility>();
					break;
			}

			// Tells the facility whether it sits in a pool; Init gets true for newly created
			// objects.
			newFacility.isReuseObject = isReuseObject;
			newFacility.Init(objectId, model, data, true);

			return newFacility;
		}

		/// <summary>
		/// Does nothing for a missing id. Otherwise it waits the delay in seconds and then replaces
		/// the object at its current model level.
		/// </summary>
		public IEnumerator UpgradeFacilityDelay(string objectId, float delaytime) {
			if (string.IsNullOrEmpty(objectId)) {
				yield break;
			}

			yield return new WaitForSeconds(delaytime);
			UpgradeFacility(objectId);
		}

		/// <summary>
		/// Ids not on the terrain are ignored; otherwise the model is pushed into the existing
		/// object without recreating it.
		/// </summary>
		public void UpdateFacility(string objectId, FacilityModel model) {
			if (!Terrain.Facilities.ContainsKey(objectId)) {
				return;
			}
			var facility = Terrain.Facilities[objectId];
			facility.UpdateModel(model);
		}

		/// <summary>
		/// Replaces a facility's object with one built from the user's current model for the same
		/// id. Tree-group membership and landmark green points move to the new object, the old
		/// object is destroyed, and the new one is registered on the terrain under the same id.
		/// </summary>
		public void UpgradeFacility(string objectId) {
			Facility oldObj = null; FacilityModel model = null;
			if (!Terrain.Facilities.TryGetValue(objectId, out oldObj)) {
				return;
			}

			if (!User.Instance.CurrentFarmUser.Facility.TryGetValue(objectId, out model)) {
				return;
			}

			// The new object is created while the old one still exists, so the two never share a
			// pooled object.
			Facility newObj = CreateFacility(objectId, model);

			// Fruit - TreeGroup 
			if (oldObj.Data.Type == FacilityType.FruitBush || oldObj.Data.Type == FacilityType.FruitTree) {

				FruitTree oldTreeObj = oldObj as FruitTree;
				if (oldTreeObj == null) {
					return;
				}

				FruitTree newTreeObj = newObj as FruitTree;
				if (newTreeObj == null) {
					return;
				}

				if (oldTreeObj.TreeGroup != null) {
					// The group swaps the old member for the new one and is rebuilt. If either
					// object is not a FruitTree, the method returns here, and the old object is
					// neither destroyed nor replaced on the terrain.
					oldTreeObj.TreeGroup.ChangeMemberComponent(oldTreeObj, newTreeObj);
				}

				if (newTreeObj != null && newTreeObj.TreeGroup != null) {
					TreeGroupMgr.ReMakeGroup(newTreeObj.TreeGroup);
				}
			}

			if (oldObj.Data.DecoType == DecoType.Landmark) {
				// Removes the old level's green points and adds the new level's points, but only
				// when data for both levels exists.
				LandmarkData curClientData = ConstData.Instance.Landmark.Find(t => t.DataId == oldObj.Model.DataId && t.Level == oldObj.Model.Level);
				LandmarkData nextClientData = ConstData.Instance.Landmark.Find(t => t.DataId == oldObj.Model.DataId && t.Level == newObj.Model.Level);
				if (curClientData != null && nextClientData != null) {
					FarmUI.Instance.bottom.UpdateDP(-1, curClientData.GreenPoint);
					FarmUI.Instance.bottom.UpdateDP(1, nextClientData.GreenPoint);
				}
			}

			// 업그레이드시 기존 오브젝트 제거
			Destroy(oldObj.gameObject);
			// Destroy completes at the end of the frame. RemoveFacilityObject waits 0.5 s, by
			// which time the destroyed pool entry compares equal to null and can be pruned.
			RemoveFacilityObject(oldObj.Model, oldObj.Data);

			// Registering under the same id replaces the old object's place on the terrain.
			Terrain.AddFacility(objectId, newObj, newObj.Col, newObj.Row);
		}

		// 일반 모드
		IEnumerator DrawFarm(bool isFirstDraw) {
			// Batched drawing: the routine yields one frame after every 20 created objects so that
			// loading doesn't freeze a single frame.
			int drawOnce = 20;
			int drawCount = 0;

			// 생산류 최적화
			Dictionary<string, FacilityModel> livestocks = new Dictionary<string, FacilityModel>();
			List<Facility> trees = new List<Facility>();

			if (titleUI != null) titleUI.ProgressStr = L.Get("Loading.Farm.1");
			var farmUI = FarmUI.Instance;

			// Iterates over a copy of the keys, because the facility dictionary can change during
			// the yields.
			var facilityIds = new List<string>(user.Facility.Keys);
			
			foreach (var facilityId in facilityIds) {
				if (!user.Facility.ContainsKey(facilityId)) {
					continue;
				}

				FacilityModel facilityModel = user.Facility[facilityId];
				FacilityData facilityData = null;
				// Skips records with unknown data, deleted records and records kept in storage.
				if (!ConstData.Instance.Facility.TryGetValue(facilityModel.DataId, out facilityData) || facilityModel.DeletedAt > 0 || facilityModel.IsStored) {
					continue;
				}

				// Treasure boxes are skipped while visiting, and also when both coordinates are
				// negative, which marks a box that is not on the map.
				if (facilityData.Type == FacilityType.Treasure && (User.Instance.IsVisiting|| (facilityModel.Col < 0 && facilityModel.Row < 0))) {
					continue;
				}

				if (facilityData.Type == FacilityType.Livestock) {
					// Livestock is created only after all other facilities and the tree groups.
					livestocks[facilityId] = facilityModel;
				} else {
					//동기화함수
					if (isFirstDraw) {
						//첫 로딩 때 보유 데코 & 퀼톤 & 인테리어 NP 갱신
						if (facilityData.Type == FacilityType.Deco) {
							farmUI.bottom.UpdateInstalledDeco(1, facilityData.DecoType);
						} else if (facilityData.Type == FacilityType.Melvator) {
							farmUI.bottom.UpdateInstalledMelvator(1);
						}
						// Installed counts and green points are added only on the first draw, so
						// redraws after a reconnect don't count them twice.
						farmUI.bottom.UpdateDP(1, facilityData.GreenPoint);

						if (facilityData.DecoType == DecoType.Landmark) {
							LandmarkData landmarkData;
							if (User.Instance.TryGetLandmarkData(facilityModel, out landmarkData)) {
								farmUI.bottom.UpdateDP(1, landmarkData.GreenPoint);
							}
						}
					}

					// 퀼톤 처리
					if (facilityData.Type == FacilityType.Melvator) {
						// Melvator entries whose state is not normal get no facility object here.
						if (user.Qltons != null && user.Qltons.ContainsKey(facilityId) && user.Qltons[facilityId].State != MelvatorState.normal) {
							continue;
						}
					}

					// 퀼톤 이외의 facilityType 은 facility 주요 데이타 (type, format, col, row, data_id) 로 초기화 한다.
					Facility obj = CreateFacility(facilityId, facilityModel);
					if (obj == null) {
						continue;
					}

					Terrain.AddFacility(facilityId, obj, obj.Col, obj.Row);
					//나무면 TreeGroupMgr에 넣어주기.
					if (facilityData.Type == FacilityType.FruitBush || facilityData.Type == FacilityType.FruitTree) {
						trees.Add(obj);
					}

					drawCount++;
					// Example: the 20th, 40th, 60th object and so on each end a frame, and the
					// livestock loop below continues the same count.
					if (drawCount % drawOnce == 0) {
						yield return null;
					}

					// The progress text changes once the house has been drawn.
					if (titleUI != null && facilityModel.DataId.Equals(Define.HouseId)) {
						titleUI.ProgressStr = L.Get("Loading.Farm.2");
					}
				}
			}

			//나무 정리 시키고.
			trees.Sort(
					(x, y) => {
						// Sorts trees by Col + Row in ascending order, so groups are built
						// starting from the lowest diagonal; trees with equal sums keep no
						// guaranteed order.
						if (x.Col + x.Row > y.Col + y.Row) {
							return 1;
						}

						if (x.Col + x.Row == y.Col + y.Row) {
							return 0;
						}

						return -1;
					}
				);
			//나무 정리된 순서 대로 트리그룹 만들기
			for (int i = 0; i < trees.Count; i++) {
				if (trees[i] != null) {
					// Groups are built in that sorted order.
					TreeGroupMgr.MakeGroup(trees[i]);
				}
			}

			// 생산 애들 비활성
			if (titleUI != null) titleUI.ProgressStr = L.Get("Loading.Farm.3");

			facilityIds = new List<string>(livestocks.Keys);
			foreach (var facilityId in facilityIds) {
				if (!livestocks.ContainsKey(facilityId)) {
					continue;
				}
				FacilityModel facilityModel = livestocks[facilityId];
				Facility obj = CreateFacility(facilityId, facilityModel);
				if (obj == null) {
					continue;
				}
				Terrain.AddFacility(facilityId, obj, obj.Col, obj.Row);
				drawCount++;
				if (drawCount % drawOnce == 0) {
					yield return null;
				}
			}

			// Every pooled object past the used count was not handed out in this draw and is
			// deactivated. Example: 5 pooled objects with a used count of 3 deactivate indices 3
			// and 4.
			facilityIds = new List<string>(facilityObjects.Keys);
			foreach (var resourceName in facilityIds) {
				if (!facilityObjects.ContainsKey(resourceName)) {
					continue;
				}
				List<GameObject> objs = facilityObjects[resourceName];
				var usedCount = facilityUsedCount.ContainsKey(resourceName) ? facilityUsedCount[resourceName] : 0;
				for (int i = usedCount; i < objs.Count; i++) {
					if (objs[i] != null) {
						objs[i].SetActive(false);
					} else {
						Debug.LogErrorFormat(" objs[i] is null {0}", i);
					}
				}
			}
		}

		//지정 된 영역 보다 프레임 히트가 매우 높기 때문에 코루틴 시 팜 안에 있는 오브젝트 객체 및 메쉬 생성은 점차적으로 이루어지고 있습니다.
		IEnumerator DrawFarmLazy(bool isFirstDraw) {

			//팜 생성
			GameEvent.GameEvent.OnLazyLoadStart(null, null);

			//just loading screenshot only. not loading mesh, etc.
			isLazyLoading = true;

			// Lazy drawing: livestock is created first without yielding, then every other facility
			// is created one per frame while the screenshot covers the scene.
			List<Facility> trees = new List<Facility>();
			if (titleUI != null) {
				titleUI.ProgressStr = L.Get("Loading.Farm.1");
			}
			var farmUI = FarmUI.Instance;

			var facilityIds = new List<string>(user.Facility.Keys);
			foreach (var facilityId in facilityIds) {
				if (!user.Facility.ContainsKey(facilityId)) {
					continue;
				}

				FacilityModel facilityModel = user.Facility[facilityId];
				FacilityData facilityData = null;
				if (!ConstData.Instance.Facility.TryGetValue(facilityModel.DataId, out facilityData) || facilityModel.DeletedAt > 0 || facilityModel.IsStored) {
					continue;
				}

				// First pass: livestock only. Unlike DrawFarm, this pass has no treasure filter
				// and adds no first-draw counts.
				if (facilityData.Type == FacilityType.Livestock) {
					//동기화함수
					Facility obj = CreateFacility(facilityId, facilityModel);
					if (obj == null) {
						continue;
					}
					Terrain.AddFacility(facilityId, obj, obj.Col, obj.Row);
				}
			}

			// Second pass over the same key copy for everything that is not livestock.
			foreach (var facilityId in facilityIds) {
				if (!user.Facility.ContainsKey(facilityId)) {
					continue;
				}

				FacilityModel facilityModel = user.Facility[facilityId];
				FacilityData facilityData = null;
				if (!ConstData.Instance.Facility.TryGetValue(facilityModel.DataId, out facilityData) || facilityModel.DeletedAt > 0 || facilityModel.IsStored) {
					continue;
				}

				if (facilityData.Type == FacilityType.Treasure && (User.Instance.IsVisiting || (facilityModel.Col < 0 && facilityModel.Row < 0))) {
					continue;
				}

				if (facilityData.Type == FacilityType.Livestock) {
					continue;
				}

				//동기화함수
				if (isFirstDraw) {
					//첫 로딩 때 보유 데코 & 퀼톤 & 인테리어 NP 갱신
					if (facilityData.Type == FacilityType.Deco) {
						farmUI.bottom.UpdateInstalledDeco(1, facilityData.DecoType);
					} else if (facilityData.Type == FacilityType.Melvator) {
						farmUI.bottom.UpdateInstalledMelvator(1);
					}
					farmUI.bottom.UpdateDP(1, facilityData.GreenPoint);

					if (facilityData.DecoType == DecoType.Landmark) {
						LandmarkData landmarkData;
						if (User.Instance.TryGetLandmarkData(facilityModel, out landmarkData)) {
							farmUI.bottom.UpdateDP(1, landmarkData.GreenPoint);
						}
					}
				}

				// 퀼톤 처리
				if (facilityData.Type == FacilityType.Melvator) {
					if (user.Qltons != null && user.Qltons.ContainsKey(facilityId) && user.Qltons[facilityId].State != MelvatorState.normal) {
						continue;
					}
				}

				// 퀼톤 이외의 facilityType 은 facility 주요 데이타 (type, format, col, row, data_id) 로 초기화 한다.
				Facility obj = CreateFacility(facilityId, facilityModel);
				if (obj == null) {
					continue;
				}

				Terrain.AddFacility(facilityId, obj, obj.Col, obj.Row);
				//나무면 TreeGroupMgr에 넣어주기.
				if (facilityData.Type == FacilityType.FruitBush || facilityData.Type == FacilityType.FruitTree) {
					trees.Add(obj);
				}

				// Yields after every object, which spreads the draw over more frames than the
				// batches of 20 in DrawFarm.
				yield return null;


				if (titleUI != null && facilityModel.DataId.Equals(Define.HouseId)) {
					titleUI.ProgressStr = L.Get("Loading.Farm.2");
				}
			}

			//나무 정리 시키고.
			trees.Sort(
					(x, y) => {
						if (x.Col + x.Row > y.Col + y.Row) {
							return 1;
						}

						if (x.Col + x.Row == y.Col + y.Row) {
							return 0;
						}

						return -1;
					}
				);

			//나무 정리된 순서 대로 트리그룹 만들기
			for (int i = 0; i < trees.Count; i++) {
				if (trees[i] != null) {
					TreeGroupMgr.MakeGroup(trees[i]);
				}
			}

			// 생산 애들 비활성
			if (titleUI != null) titleUI.ProgressStr = L.Get("Loading.Farm.3");

			// Deactivates the pooled leftovers just as DrawFarm does, then ends lazy mode, hides
			// the screenshot and sets the base info.
			facilityIds = new List<string>(facilityObjects.Keys);
			foreach (var resourceName in facilityIds) {
				if (!facilityObjects.ContainsKey(resourceName)) {
					continue;
				}

				List<GameObject> objs = facilityObjects[resourceName];
				var usedCount = facilityUsedCount.ContainsKey(resourceName) ? facilityUsedCount[resourceName] : 0;
				for (int i = usedCount; i < objs.Count; i++) {
					if (objs[i] != null) {
						objs[i].SetActive(false);
					} else {
						Debug.LogErrorFormat(" objs[i] is null {0}", i);
					}
				}
			}


			//end lazy load.
			GameEvent.GameEvent.OnLazyLoadEnd(null, null);
			//lazyloadcomplete
			isLazyLoading = false;

			//hide squaresprite
			ScreenshotSprite.gameObject.SetActive(false);
			//팜 로딩 끝났으니 MelvaTor 정보를 보여줌
			MelvatorManager.SetInfoBase();
		}
		// 일반 모드
		public void RemoveFacilityObject(FacilityModel model, FacilityData data) {
			// Runs as a coroutine, so the pruning happens half a second later.
			StartCoroutine(RemoveFacilityObjectAsync(model, data));
		}

		// 주요 시점의 부하(장애물 구매 시)를 낮추기 위해 0.5초를 쉬고 비활성화 객체 리스트에서 삭제한다. 
		IEnumerator RemoveFacilityObjectAsync(FacilityModel model, FacilityData data) {
			// The name is computed before the wait and with an empty object id; for fruit trees
			// both helpers ignore the object id when building the name.
			var resourceName = Instance.GetFacilityModelName("", model.DataId, data.Type, model);

			yield return new WaitForSeconds(0.5f);

			if (!facilityObjects.ContainsKey(resourceName)) {
				yield break;
			}

			List<GameObject> objs = Instance.facilityObjects[resourceName];
			// Removes only the first null entry and stops, which matches one destroyed object per
			// call.
			for (int i = 0; i < objs.Count; i++) {
				if (objs[i] == null) {
					objs.RemoveAt(i);
					yield break;
				}
			}
		}

		/// <summary>
		/// Stored facilities are not placed on the terrain; the helper then decides whether the
		/// object is tracked for destruction.
		/// </summary>
		public void AddFacilityObject(string resourceName, string objectId, Facility facility) {
			if (!facility.Model.IsStored) {
				Instance.Terrain.AddFacility(objectId, facility, facility.Col, facility.Row);
			}

			farmHelper.AddFacilityObject(resourceName, objectId, facility);
		}

		/// <summary>
		/// Lands every terrain facility except the one given. The facilities are collected first,
		/// so if Land changes the terrain dictionary, no enumeration of it is running.
		/// </summary>
		public void LandOthers(Facility facility) {
			List<Facility> facilities = new List<Facility>();
			foreach (var pair in Terrain.Facilities) {
				if (pair.Value == null || pair.Value == facility) {
					continue;
				}
				facilities.Add(pair.Value);
			}
			for (int i = 0; i < facilities.Count; i++) {
				facilities[i].Land();
			}
			facilities.Clear();
		}

		/// <summary>
		/// Lands every facility except obstacles and entries without data.
		/// </summary>
		public void LandAll() {
			List<Facility> facilities = new List<Facility>();
			foreach (var pair in Terrain.Facilities) {
				if (pair.Value == null || pair.Value.Data == null) { //데이터 널 처리용
					continue;
				}
				if (pair.Value.Data.Type == FacilityType.Obstacle) { //장애물인 경우
					continue;
				}
				facilities.Add(pair.Value);
			}

			// The count is read once, so objects added while landing are not visited.
			for (int i = 0, e = facilities.Count; i < e; i++) {
				facilities[i].Land();
			}
		}

		/// <summary>
		/// On the own farm this shows or hides the gift box object; on a visited farm it does
		/// nothing.
		/// </summary>
		public void SetPostBox() {
			farmHelper.SetPostBox();
		}

		//리뷰 팝업 처리
		//global only
		IEnumerator ShowAppReviewDialog() {
			// Waits one second and then until no UI is open, the user is on the own farm, no visit
			// clouds exist and touch is enabled. Only then does it record the showing and open the
			// native rating popup.
			IsTryToShowReview = true;
			yield return new WaitForSeconds(1.0f);
			// Checked every frame, so the popup never covers other UI or a farm transition.
			while (UIManager.Instance.GetOpenUICount() > 0 ||
				User.Instance.IsVisiting ||
				VisitClouds.Instance != null ||
				!IsTouchable
			) {
				yield return null;
			}

			// Both values feed the checks in the non-global review routine: how many times the
			// popup was shown and at which login count.
			GameSettings.ReviewDialogShowCount++;
			GameSettings.ReviewDialogShowLoginCount = User.Instance.LoginCount;
			IsTryToShowReview = false;

			var ratePopUp = new MobileNativeRateUs(L.Get("Title.Review"), L.Get("Text.Review"));
			ratePopUp.SetAppleId(SystemOption.AppStoreURL);
			ratePopUp.SetAndroidAppUrl(SystemOption.AndroidMarketURL);
			string feedbackUrl = SystemOption.OptionContactURL;
			// The contact URL is a format string: global publishing targets fill in a parameter
			// from SystemOption, and other global SDK builds fill in the support locale.
			if (Version.DeployTarget == DeployTarget.PRODUCTION_GLOBAL_PUB ||
				Version.DeployTarget == DeployTarget.QA_GLOBAL_PUB) {
				feedbackUrl = string.Format(feedbackUrl, SystemOption.GogogameParam);
			} else if (SDKTypeUtil.GetSdkType() == SDKType.GLOBAL) {
				feedbackUrl = string.Format(feedbackUrl, GameSettings.GetZendeskLocale());
			}
			ratePopUp.SetFeedbackUrl(feedbackUrl);

			// The handler decides from the result whether to prevent reconnects or to stop asking.
			ratePopUp.OnComplete += OnRatePopUpClose;
			ratePopUp.Start();
		}

		/// <summary>
		/// Does nothing while a review routine is already pending or when reviews are disabled.
		/// </summary>
		public void TryToShowAppReviewDialogForGlobal() {
			if (IsTryToShowReview) {
				return;
			}
			if (!SystemOption.IsAppReviewEnabled) {
				return;
			}

			CoroutineManager.Instance.StartCoroutine(TryToShowAppReviewDialogRoutineForGlobal());
		}

		public void TryToShowAppReviewDialogForKakao() {
			if (IsTryToShowReview) {
				return;
			}
			if (!SystemOption.IsAppReviewEnabled) {
				return;
			}

			CoroutineManager.Instance.StartCoroutine(TryToShowAppReviewDialogRoutineForKakao());
		}

		//글로벌을 위한 지정 레벨 도달 시 팝업 시스템.
		IEnumerator TryToShowAppReviewDialogRoutineForGlobal() {
			// Runs only in the global SDK. The setting is a comma-separated list of levels.
			if (SDKTypeUtil.GetSdkType() != SDKType.GLOBAL) {
				yield break;
			}
			string listStr = SettingData.GetSettingValue("AppReviewLevels", null);
			if (string.IsNullOrEmpty(listStr)) {
				yield break;
			}
			string[] list = listStr.Split(',');
			if (list.Length == 0) {
				yield break;
			}

			for (int i = 0; i < list.Length; i++) {
				int level = 9;
				// An entry that is not a number ends the check, so later entries are never
				// examined.
				if (!int.TryParse(list[i], out level)) {
					yield break;
				}
				// Example: with the setting "10,20,30", a user at level 20 gets the popup, and a
				// user at level 15 does not.
				if (level == (int)user.Info.Level) {
					StartCoroutine(ShowAppReviewDialog());
					yield break;
				}
			}
		}

		//카카오 전용 팝업 시스템. 기존에 로직을 따름
		IEnumerator TryToShowAppReviewDialogRoutineForKakao() {
			// Default thresholds are 10 logins and 5 showings when the settings are missing.
			var loginCountForReview = SettingData.GetSettingValueAsInteger("LoginCountForReview", 10);
			var reviewDialogShowCount = SettingData.GetSettingValueAsInteger("ReviewDialogShowCount", 5);
			// Example with a threshold of 10: at login 25, with the last showing at login 18, the
			// gap is 7 < 10, so there is no popup. The popup also never appears after the user
			// refused, reviewed, or was shown it the maximum number of times.
			if (User.Instance.LoginCount < loginCountForReview ||
				User.Instance.LoginCount - GameSettings.ReviewDialogShowLoginCount < loginCountForReview ||
				GameSettings.IsNeverReview ||
				GameSettings.IsReviewDone ||
				GameSettings.ReviewDialogShowCount >= reviewDialogShowCount) {
				yield break;
			}

			StartCoroutine(ShowAppReviewDialog());
		}

		/// <summary>
		/// RATED sets both flags, so the next resume grants the review reward instead of running
		/// the logout and reconnect checks. REMIND changes nothing, and both refusal results stop
		/// future prompts.
		/// </summary>
		private void OnRatePopUpClose(MNDialogResult result) {
			switch (result) {
				case MNDialogResult.RATED:
					IsPreventReconnect = true;
					isPausedForReview = true;
					break;
				case MNDialogResult.REMIND: // 나중에
				break;
				case MNDialogResult.NO: // 아니오
				case MNDialogResult.DECLINED: // 평가하지 않기
				GameSettings.IsNeverReview = true;
				break;
			}
		}

		public void ShowGrid() {
			// Animates the grid from y -0.8 up to -0.02.
			StartCoroutine(GridMove(1, -0.8f, -0.02f));
		}

		public void HideGrid() {
			if (!Instance.EditModeMgr.IsOnEditMode()) {
				// The grid stays visible while edit mode is on.
				StartCoroutine(GridMove(-1, -0.02f, -0.8f));
			}
		}

		/// <summary>
		/// Moves the grid's local y from startY toward endY over about 0.2 s. A call with the
		/// current state does nothing, and a newer call with the other state makes this loop exit
		/// on its next step.
		/// </summary>
		private IEnumerator GridMove(int state, float startY, float endY) {
			if (state == gridMoveState) {
				yield break;
			}

			gridMoveState = state;

			var minY = Mathf.Min(startY, endY);
			var maxY = Mathf.Max(startY, endY);

			var curPos = Grid.transform.localPosition;
			var passedTime = 0f;
			while (passedTime < 0.2f) {
				if (gridMoveState != state) {
					yield break;
				}
				yield return null;

				var deltaTime = Time.deltaTime;
				passedTime += deltaTime;

				// Example for hiding: (-0.8 - -0.02)/0.2 = -3.9 units per second, so a 0.016 s
				// frame moves the grid about -0.062.
				var deltaY = deltaTime * (endY - startY) / 0.2f;

				curPos = Grid.transform.localPosition;
				// Clamping keeps the grid inside the range even when the last frame overshoots, or
				// when a reversed animation starts from a partial position.
				var resY = Mathf.Clamp(curPos.y + deltaY, minY, maxY);
				Grid.transform.localPosition = new Vector3(curPos.x, resY, curPos.z);
			}
		}

		/// <summary>
		/// Saves the quit time that Initialize compares with the screenshot time to decide on lazy
		/// drawing.
		/// </summary>
		void OnApplicationQuit() {
			var now = DateTime.Now;
			ObscuredPrefs.SetLong("lastaccesstime", now.ToBinary());
			ObscuredPrefs.Save();
		}

		/// <summary>
		/// Behaviour for a visited farm: it never destroys the Farm, never touches the post box,
		/// and keeps objects it is given for destruction instead of pooling.
		/// </summary>
		public class FarmHelperFriend : FarmHelper {

			public FarmHelperFriend(Farm farm) : base(farm) {

			}

			// Farm Refactoring : Farm Refactoring #6 : 방문농장 홈화면 처음 로딩시에 Edit Mode 진입 방법 제거
			public override bool IsFarmInitiated() {
				// A visited farm counts as initiated as soon as an instance exists.
				return _instance != null;
			}

			// Farm Refactoring #3 
			public override void DestroyFarm() {
				// 아무것도 하지 않는다.
			}

			/// <summary>
			/// Setup after drawing a visited farm: obstacles are bound without first-load handling,
			/// touch is disabled until WaitTouchable, the UI and clouds are prepared, assets are
			/// unloaded and the camera is reset. Then the load flags are cleared.
			/// </summary>
			public override void Load(bool isOpenRoadsideShop) {                                                              
                bool isFirstLoad = Farm.IsFirstLoad;
				// Always passes false, so obstacles on a visited farm never get first-load
				// initialisation.
				Farm.InitObstacles(false);

				Farm.IsTouchable = false;

				// Use object from pool instead of create new ones.
				HappySecondsObject.Instance.FarmInit();

				InitHappySecondsDecos();

				FarmUI.Instance.Init();

				// The second argument to Open is true here and false in the own-farm Load.
				VisitClouds.Create(true);
				VisitClouds.HideTip();
				VisitClouds.SetActiveLoadingPercent(false);
				VisitClouds.Open(isFirstLoad, true);

				// Uses the first-load flag read at the start, before it is cleared below.
				CoroutineManager.Instance.StartCoroutine(Farm.WaitTouchable(isFirstLoad));

				// 메모리 부하 줄이기
				Assets.UnloadAll();
				// UnloadAll runs first, then unused resources are released.
				Assets.UnloadUnusedResources();
				CoroutineManager.Instance.StartCoroutine(MainCamera.Instance.InitAngle(isFirstLoad, isOpenRoadsideShop));

				// 방문 농장에서는 농장 BGM 을 재생하고,
				// 마이 농장에서는 팜 BGM을 다시 재생한다.
				if (!Sound.SoundManager.Instance.IsDefaultBGM) {
					// Restarts the default BGM only if something else is playing.
					Sound.SoundManager.Instance.PlayDefaultBGM();
				}


				// 팜 초기화 플래그 처리
				Farm.IsFirstLoad = false;
				// Clearing this lets the resume checks in OnApplicationPause run again.
				Farm.IsMovingToOtherFarm = false;

			}

			// Happy Seconds 조정사항 #5 : 방문 시 하트
			void InitHappySecondsDecos() {
				// Prepares the recommendation markers for visited-farm decos and logs the visit
				// under the visited user's id.
				HappySecondsRecommendIndicator.Instance.InitHappySecondsDecos();
				Farm.isFirstHappySecond = true;

				// Log : Visit Farm
				Analytics.Logger.Farm.Visit(User.Instance.VisitingUserId);
			}

			public override void SetPostBox() {
				// 방문시에는 아무것도 하지 않는다.
			}

			/// <summary>
			/// Same naming as the own-farm helper: data id plus level.
			/// </summary>
			public override string GetFruitTreeModelName(string objectId, string dataId, int level) {
				return string.Format("{0}_{1}.prefab", dataId, level);
			}

			// Warning : Event Handling Related Different
			public override void AddFacilityObject(string resourceName, string objectId, Facility facility) {
				// The object is only tracked for destruction by RemoveObjects, not added to a
				// pool.
				Farm.facilityRemovableObjects.Add(facility.gameObject);
			}
		}

		/// <summary>
		/// Behaviour for the player's own farm, including the first-load startup: the reward timer,
		/// the event manager, polling, the post box, the anniversary check and the treasure push.
		/// </summary>
		public class FarmHelperMine : FarmHelper {
			public FarmHelperMine(Farm farm) : base(farm) {

			}

			public override bool IsFarmInitiated() {
				// 예전에는 _instance 값만으로 했는데, 디버그 로딩화면에서 마이팜 방문 클릭 시, _instance 값이 있어서 초기화되지 않는 문제로 추가함. 
				if (!Farm.IsFirstFarmLoaded) {
					// Also requires IsFirstFarmLoaded, which Initialize sets and DestroyFarm
					// clears.
					return false;
				}

				return _instance != null;
			}

			// Farm Refactoring #3 - No Farm Recreate
			public override void DestroyFarm() {
				// Clears the flag first, so IsFarmInitiated reports false even if another
				// reference to the component remains.
				Farm.IsFirstFarmLoaded = false;

				if (null != _instance) {
					// Destroys the Farm component itself, not its GameObject, and clears the
					// singleton.
					DestroyImmediate(_instance);
					_instance = null;
				}
			}

			/// <summary>
			/// Setup after drawing the own farm. Some steps run only on the first load; the
			/// happy-seconds sequence or the notice, the clouds, the asset unload and the camera
			/// reset run on every load.
			/// </summary>
			public override void Load(bool isOpenRoadsideShop) {
				bool isFirstLoad = Farm.IsFirstLoad;
				Farm.InitObstacles(isFirstLoad);

				Farm.IsTouchable = false;

				// Use object from pool instead of create new ones.
				HappySecondsObject.Instance.FarmInit();

				InitHappySecondsDecos();

				HappySecondsReceiveAllButton.Create();

				// 기타 처리 시점 조정 : 방문도 후딱 처리해버림.
				SetPostMail();

				Tutorial.Tutorial.Instance.Resume();
				FarmUI.Instance.Init();

				// 로딩화면에서 마이팜 방문 클릭시 FirstLoad에 처리될 항목들
				if (isFirstLoad) {
					// These steps register long-lived handlers and coroutines, so running them
					// again on later loads would duplicate them.
					Farm.MelvatorManager.RewardTimer();

					// 밑바닥에 Delegation leak 문제로 인해, 이벤트 전파 시 처리될 수 있으니 루트 object 로 올려서 처리.
					NGUITools.AddMissingComponent<GameEventManager>(Farm.gameObject);

					CoroutineManager.Instance.StartCoroutine(Farm.aimit.Init());

					// 폴링 등록
					CoroutineManager.Instance.StartCoroutine(Polling());

					SetPostBox();
					CheckAnniversary();

					CheckFirstTreasureBoxLocalPush();

					IabPlugin.Instance.Init();

				}

				// Remaining happy seconds take priority: that sequence opens the notice itself
				// after its effects. Without them, the notice opens directly, but only on the
				// first load.
				if (HappySecondsHelper.GetTotalSeconds(User.Instance.HappySeconds) > 0) {
					CoroutineManager.Instance.StartCoroutine(ApplyHappySeconds(isFirstLoad));
				} else if (isFirstLoad) {
					CoroutineManager.Instance.StartCoroutine(OpenNotice());
				}

				// 로딩 화면 셋팅
				VisitClouds.Create(true);
				VisitClouds.HideTip();
				VisitClouds.SetActiveLoadingPercent(false);
				VisitClouds.Open(isFirstLoad, false);

				CoroutineManager.Instance.StartCoroutine(Farm.WaitTouchable(isFirstLoad));

				// 메모리 부하 줄이기
				Assets.UnloadAll();
				Assets.UnloadUnusedResources();
				// On the own farm the second argument is always false, so the roadside shop flag
				// has no effect here.
				CoroutineManager.Instance.StartCoroutine(MainCamera.Instance.InitAngle(isFirstLoad, false));
				// 방문 농장에서는 농장 BGM 을 재생하고,
				// 마이 농장에서는 팜 BGM을 다시 재생한다.
				if (isFirstLoad || !Sound.SoundManager.Instance.IsDefaultBGM) {
					// The first load always starts the default BGM; later loads restart it only if
					// another track is playing.
					Sound.SoundManager.Instance.PlayDefaultBGM();
				}

				// 팜 초기화 플래그 처리
				if (isFirstLoad) {
					// The first load disables touch and slows zooming until
					// EndingFirstEnterFarmEffect takes over; the screen sleep timeout is set to 60
					// seconds.
					MainCamera.Instance.movingzoomSensitive = 0.02f;
					Farm.IsTouchable = false;
					MainCamera.Instance.IsTouchable = false;
					CoroutineManager.Instance.StartCoroutine(EndingFirstEnterFarmEffect());
					Screen.sleepTimeout = 60;
				}
				// Clearing both flags ends the first-load phase and lets resume checks run again.
				Farm.IsFirstLoad = false;

				Farm.IsMovingToOtherFarm = false;
			}

			/// <summary>
			/// Shows the mail object when gift coins exist. Its indicator lights up only when there
			/// is a previously stored update time that is older than the newest gift, and then the
			/// stored time is moved forward.
			/// </summary>
			private void SetPostMail() {
				if (Farm.PostMail == null) {
					return;
				}
				var post = Farm.PostMail.GetComponent<UIPost>();
				if (post == null || post.Mail == null) {
					return;
				}

				var isNewMail = User.Instance.GiftCoinList != null && User.Instance.GiftCoinList.Count > 0;

				post.Mail.SetActive(isNewMail);
				if (isNewMail) {
					// Sorts by ReceivedAt in descending order, so index 0 is the newest gift.
					User.Instance.GiftCoinList.Sort((x, y) => {
						return y.ReceivedAt.CompareTo(x.ReceivedAt);
					});

					// Example: a stored time of 500 and a newest gift at 800 turn the indicator on
					// and store 800; a stored time of 0 never lights it.
					post.SetActiveIndicator(post.UpdatedTime > 0 && post.UpdatedTime < User.Instance.GiftCoinList[0].ReceivedAt);
					post.UpdatedTime = User.Instance.GiftCoinList[0].ReceivedAt;
				} else {
					post.SetActiveIndicator(false);
				}
			}

			void InitHappySecondsDecos() {
				Analytics.Logger.Farm.Visit(User.Instance.UserId);
			}

			/// <summary>
			/// The gift box object is active only while at least one gift box item exists.
			/// </summary>
			public override void SetPostBox() {
				bool isNewBox = User.Instance.GiftBoxItem != null && User.Instance.GiftBoxItem.Count > 0;

				//편지함 상자 인디케이터 on/off
				if (Farm.PostBox != null) {
					Farm.PostBox.SetActive(isNewBox);
				}
			}

			/// <summary>
			/// Compares days since joining with each anniversary achievement's count. It completes
			/// at most one achievement whose current level has not been collected; under the global
			/// production target it also sends progress increments.
			/// </summary>
			private void CheckAnniversary() {
				int firstDate = Timer.GetDayCount(User.Instance.Info.JoinAt);
				int currentDate = Timer.GetDayCount(Timer.GetTimestamp());
				// Example: joined on day count 100 and today is day count 465, so
				// currentAnniversary is 365.
				int currentAnniversary = currentDate - firstDate;
				MissionType anniversaryType = MissionType.Anniversary;
				var products = ConstData.Instance.Achievement;
				if (products == null ||
					products.Index == null ||
					!products.Index.ContainsKey("Type") ||
					!products.Index["Type"].ContainsKey(anniversaryType)) {
					return;
				}
				var allAnniversaryAchievementIdList = products.Index["Type"][anniversaryType];
				foreach (var achievementId in allAnniversaryAchievementIdList) {
					if (!products.ContainsKey(achievementId)) {
						continue;
					}
					var achievementData = products[achievementId];
					if (achievementData == null || achievementData.Type != anniversaryType) {
						continue;
					}
					var achievementDataModel = User.Instance.GetAchievement(achievementId);
					// Skips achievements without a user record, and those whose level has already
					// reached the number of defined levels.
					if (achievementDataModel == null || achievementData.Levels == null || achievementData.Levels.Count <= achievementDataModel.Level) {
						continue;
					}

					if (Version.DeployTarget == DeployTarget.PRODUCTION_GLOBAL) {
						// Sends one increment per level, from the highest level down, each with
						// Count times that level's Scale truncated to an integer.
						for (var i = achievementData.Levels.Count - 1; i >= 0; i--) {
							GameEvent.GameEvent.OnAchievementIncrement(
								null, 
								new AchievementIncrementEventArgs(achievementId, achievementData.Levels[i].Code, (int)(achievementDataModel.Count * achievementData.Levels[i].Scale))
							);
						}
					}

					if (achievementDataModel.Level == 0) {
						continue;
					}
					if (achievementDataModel.Collected == null) {
						continue;
					}

					// Completes only when the count equals today's anniversary and the flag for
					// the current level is false. The length check keeps the index Level - 1
					// inside the list.
					if (achievementDataModel.Count == currentAnniversary && achievementDataModel.Collected.Count > achievementDataModel.Level - 1 && !achievementDataModel.Collected[achievementDataModel.Level - 1]) {
						GameEvent.GameEvent.OnAchievementComplete(Farm.gameObject, new AchievementEventArgs(achievementData.Id, AchievementType.Main));
						// Stops after the first completion.
						break;
					}

				}
			}

			/// <summary>
			/// Marks every happy-seconds entry as used, hides the farm UI, waits 2 s and sends the
			/// apply request. With a reduction, it applies it, plays the effects and moves the
			/// camera to the house; afterwards it waits 4 s and opens the notice on the first load.
			/// </summary>
			private IEnumerator ApplyHappySeconds(bool isFirstLoad) {
				User user = User.Instance;

				foreach (var t in user.HappySeconds) {
					t.Value.Used = true;
				}

				//로딩 동안 FarmUI panel 및 tween을 숨기기
				UIPanel panel = FarmUI.Instance.GetComponent<UIPanel>();
				// The UI stays invisible until a tween plays forward again: at once if nothing is
				// reduced or the request fails, otherwise at the end of HappySecondsEffects.
				panel.alpha = 0.0f;
				TweenAlpha tween = FarmUI.Instance.GetComponent<TweenAlpha>();
				tween.ResetToBeginning();

				//2초간 애니메이션 멈추기
				yield return new WaitForSeconds(2.0f);

				var action = new HappySecondsApplyAction(User.Instance.Context) {
					GameObject = Farm.gameObject,
				};
				ActionHelper<ResponseHappySeconds> helper = new ActionHelper<ResponseHappySeconds>(action, false, false);

				yield return helper.StartCoroutine(
						response => {
							// A reduction of 0 or less means nothing to apply; the UI simply fades
							// back in.
							if (response.ReduceTime <= 0) {
								tween.PlayForward();
								return true;
							}
							user.UpdateTodayHappySeconds(response.UpdateHappySeconds);
							HappySecondsHelper.ApplyHappySecondsReduceTime(user, response.ReduceTime);

							Farm.StartCoroutine(HappySecondsEffects(response.ReduceTime));

							//사무동 찾기
							Facility house = null;
							// Takes the first terrain facility whose data id is the house; without
							// one, the camera does not move.
							foreach (KeyValuePair<string, Facility> facility in Farm.Terrain.Facilities) {
								if (facility.Value.DataId == Define.HouseId) {
									house = facility.Value;
									break;
								}
							}

							//사무동으로 카메라 이동
							if (null != house) {
								MainCamera.Instance.movingzoomSensitive = 0.1f;
								MainCamera.Instance.MoveTo(house.transform.position, 2.0f, 6.5f);
							}
							return true;
						},
						response => {
							tween.PlayForward();
							return false;
						}, false);

				// Gives the effects time to finish before the notice popup.
				yield return new WaitForSeconds(4.0f);

				if (isFirstLoad) {
					CoroutineManager.Instance.StartCoroutine(OpenNotice());
				}
			}

			//하트휘발시 카메라 움직임 및 이펙트
			private IEnumerator HappySecondsEffects(int reduceTime) {

				//이펙트 생성
				yield return null;
				// The effects start one frame after being scheduled; after 3 s the farm UI fades
				// back in.
				Effect.UIEffect.Create("HappySecondsRainbow", Vector3.zero, Vector3.zero);
				Effect.Effect.Create("HappySecondsRain.prefab", Vector3.zero);
				Melvator.Sound.SoundManager.Instance.PlayEffectSoundWithSettingBGMVolumeVeryLow("se156_happy_tap_add.ogg");

				//3초간 멈추기
				yield return new WaitForSeconds(3.0f);

				TweenAlpha tween = FarmUI.Instance.GetComponent<TweenAlpha>();
				tween.PlayForward();
			}

			/// <summary>
			/// Requests the popup resource, waits 2 s, then shows a popup named "qltonk_" plus the
			/// lower-case deploy target name.
			/// </summary>
			private IEnumerator OpenNotice() {
				IgaworksUnity.IgaworksUnityWrapper.LiveOps.requestPopupResource();
				yield return new WaitForSeconds(2.0f);
				string str = String.Format("qltonk_{0}", Version.DeployTarget.ToString().ToLower());
				IgaworksUnity.IgaworksUnityWrapper.LiveOps.showPopUp(str);
			}

			/// <summary>
			/// Finishes the first entry: touch and the camera come back, assets are unloaded, the
			/// quest list waits until it is active before Init, and after 2.3 s the treasure story
			/// runs. Only after its callback do the discounts, the event boards and the push check
			/// continue.
			/// </summary>
			private IEnumerator EndingFirstEnterFarmEffect() {
				Farm.IsTouchable = true;

				FarmUI.Instance.InitRecommend();
				MainCamera.Instance.IsTouchable = true;
				MainCamera.Instance.movingzoomSensitive = 0.1f;
				MainCamera.Instance.UIHiddenStartTime = Time.time;
				Assets.UnloadAll();
				Assets.UnloadUnusedResources();

				// Checks every frame until the quest list component is active and enabled.
				while (!FarmUI.Instance.questList.isActiveAndEnabled) {
					yield return null;
				}
				FarmUI.Instance.questList.Init();

				User.Instance.CheckAllAchievement();

				if (SDKTypeUtil.GetSdkType() == SDKType.GLOBAL) {
					Farm.UnityAdsManager.TryToShowObject();
				}

				yield return new WaitForSeconds(2.3f);

				// The flag is cleared only by the callback, and the loop below checks it every 0.1
				// s.
				bool check = true;
				CheckFirstTreasureBoxAppeared(() => {
					check = false;
				});

				while (check) {
					yield return new WaitForSeconds(0.1f);
				}

				FarmUI.Instance.InitCashDiscount();

				// Event Board Process
				Farm.EventBoard.TryToShowEventBoardAll();

				//#579 : 동기화 게시자 처리 가능 false 인 경우, 업데이트 타임 초기화 (버그방지)
				CoroutineManager.Instance.StartCoroutine(PushConfirmChecker.OnInitFarm());
			}

			// 마이팜, 친구팜 공통 : 로딩 시점 조율 
			private void CheckLoginReward() {
				// Stops when the tutorial reports that it is not enabled for this farm.
				if (!Tutorial.Tutorial.Instance.IsEnable(Farm)) {
					return;
				}

				// 로그인 회차 확인
				if (User.Instance.HasLoginMonthlyReward && PlayerPrefs.GetInt(string.Format("{0}.LoginMonthly.{1}", User.Instance.UserId, User.Instance.LastRefreshedDay), 0) == 0) {
					// The monthly popup is pushed only if the per-user, per-day PlayerPrefs flag
					// is still 0.
					UIManager.Instance.Push<LoginMonthlyRewardUI>();
				}

				// 구) 로그인 날짜 확인
				// 신) 로그인 회차 업그레이드
				if (User.Instance.HasLoginReward && PlayerPrefs.GetInt(string.Format("{0}.LoginWeekly.{1}", User.Instance.UserId, User.Instance.LastRefreshedDay), 0) == 0) {
					// Normal rewards push no UI here; only new and returning users get the reward
					// screen.
					switch (User.Instance.LoginRewardType) {
						case LoginRewardType.Normal: {
							break;
						}
						case LoginRewardType.NewUser:
						case LoginRewardType.ReturnedUser:
							UIManager.Instance.Push<LoginRewardForNewReturnedUserUI>();
							break;
					}
				}
			}

			/// <summary>
			/// Schedules one local push for the first treasure box, if the etc notice option is on.
			/// </summary>
			private void CheckFirstTreasureBoxLocalPush() {
				if (GameSettings.IsNoticeEtc == false) {
					return;
				}

				var now = Timer.GetTimestamp();
				var secondToNextTreasureBox = SettingData.GetSettingValueAsInteger("PushTreasureBoxTime", 86400); // 1 Day
				// Example: joined at 1000 and now 50000, with the default of 86400, leaves 37400
				// seconds. A result of 0 or less schedules nothing.
				var remainTime = User.Instance.Info.JoinAt + secondToNextTreasureBox - now;
				if (remainTime > 0) {
					// Cancels any earlier reservation with the same id first, so the push is never
					// scheduled twice.
					LocalPushNotification.Cancel(Define.PushEtcTreasureBoxId);
					LocalPushNotification.Reserve(Define.PushEtcTreasureBoxId, L.Get("Push.Title.General"), L.Get("Push.TreasureBox"), (int)remainTime);
				}
			}

			// 튜토리얼 아이템 지급. 보물상자 지급 시점이 로컬이며, 연출이 필요해 게임 로직에서 처리.
			private void CheckFirstTreasureBoxAppeared(System.Action callback) {
				// The callback runs at once if a box already appeared, the tutorial is off, no
				// placed treasure exists or the story UI cannot open. Otherwise it runs when the
				// story's delegate fires, after the camera move starts.
				var appeared = User.Instance.Status.TotalTreasureBox > 0;
				if (appeared || !Tutorial.Tutorial.Instance.IsEnable(Farm)) {
					callback.Invoke();
					return;
				}

				// Looks for a treasure that is not stored and has no negative coordinate.
				var treasure = Farm.Terrain.Facilities.Values.Where(
					x => x.DataId == Define.TreasureId && x.Model.IsStored == false && x.Model.Col >= 0 && x.Model.Row >= 0
				).FirstOrDefault();

				if (treasure == null) {
					callback.Invoke();
					return;
				}

				var storyUI = UIManager.Instance.Open<StoryUI>();
				if (storyUI == null) {
					callback.Invoke();
					return;
				}

				storyUI.Show("Story.TreasureBox.1", null, new EventDelegate(() => {
													MainCamera.Instance.MoveTo(treasure.transform.position, 1.5f, 2f);

													callback.Invoke();
												}));
			}

			// 폴링 서버 호출
			private IEnumerator Polling() {
				// Waits 3.3 s after the first load, then polls every PollingInterval seconds, with
				// a default of 45, for as long as this coroutine runs.
				yield return new WaitForSeconds(3.3f);

				int pollingInterval = SettingData.GetSettingValueAsInteger("PollingInterval", 45);

				while (true) {
					// While the tutorial is off, a reconnect is running or the user is visiting,
					// it only waits for the next interval.
					if (!Tutorial.Tutorial.Instance.IsEnable(Farm) || Farm.IsReconnecting || User.Instance.IsVisiting) {
						yield return new WaitForSeconds(pollingInterval);
						continue;
					}

					if (User.Instance == null) {
						yield break;
					}

					// Each success callback updates indicators, followers, gifts, help requests,
					// event states and status from the response.
					var action = new PollingAction(User.Instance.Context, false, GameSettings.Locale) { GameObject = Farm.gameObject };
					ActionHelper<ResponsePolling> helper = new ActionHelper<ResponsePolling>(action, false, false);
					yield return helper.StartCoroutine(
							response => {
								int newNoticeCount = 0;
								User user = User.Instance;
								FarmUI farmUI = FarmUI.Instance;

								//공지 인디케이터
								if (PollingHelper.CheckPrivateBoard(response.PrivateBoardLastId)) {
									farmUI.SetMenuNew(true, farmUI.newBoard);
								}

								//친구 팔로워 수 업데이트
								if (response.FollowerCount != 0) {
									// A count of 0 is treated as "no update" and keeps the
									// previous value.
									User.Instance.FollowerCount = response.FollowerCount;
								}

								//친구 인디케이터 처리
								if (response.FollowerMaxId != 0) {
									User.Instance.FollowerMaxId = response.FollowerMaxId;
								}

								if (response.FollowersNew != null && response.FollowersNew.Count > 0) {
									foreach (var followerNew in response.FollowersNew) {
										UserPartInfo follower = followerNew.Value;
										if (!user.Followers.Contains(follower.UserId)) {
											user.Followers.Add(follower.UserId);
										}

										user.UserInfo[follower.UserId] = follower;

										// 상단 표시 친구 새로고침 목록에 추가
										if (FriendsUI.NewUserFollowerList != null) {
											FriendsUI.NewUserFollowerList.Add(follower);
										}
									}

									// New-follower counts add up in PlayerPrefs per user. Example:
									// 2 stored plus 3 new shows 5 and stores 5.
									string key = string.Format ("{0}:FollowerNewCount", user.UserId);
									int count = PlayerPrefs.GetInt (key, 0);
									newNoticeCount = count + response.FollowersNew.Count;
									farmUI.SetMenuNewCount (false, farmUI.newFriend, farmUI.LabelNewFriend, newNoticeCount);
									PlayerPrefs.SetInt (key, newNoticeCount);
									PlayerPrefs.Save ();
								}

								//받은선물 인디케이터
								if (response.GiftBoxListMaxId > 0) {
									User.Instance.GiftBoxListMaxId = response.GiftBoxListMaxId;
								}

								if (response.UpdateGiftBox != null && response.UpdateGiftBox.Count > 0) {
									// Creates the gift list on first use; entries are overwritten
									// by key.
									if (user.GiftBoxList == null) {
										user.GiftBoxList = new Dictionary<long, GiftInfo>();
									}
									foreach (var giftBoxInfo in response.UpdateGiftBox) {
										user.GiftBoxList[giftBoxInfo.Key] = giftBoxInfo.Value;
									}

									string key = string.Format ("{0}:GiftBoxNewCount", user.UserId);
									int count = PlayerPrefs.GetInt (key, 0);
									newNoticeCount = count + response.UpdateGiftBox.Count;
									farmUI.SetMenuNewCount (true, farmUI.newGift, farmUI.LabelNewGift, newNoticeCount);
									PlayerPrefs.SetInt (key, newNoticeCount);
									PlayerPrefs.Save ();
								}

								//HelpRequest 관련 처리
								if (response.ReceivedHelpRequests != null) {
									// The received help requests are always stored; reviving them
									// and the quest help checks run only on the own farm.
									user.UpdateHelpRequestReceived(response.ReceivedHelpRequests);
									if (!user.IsVisiting) {
										Util.Helper.ReviveHelpRequest(User.Instance, response.ReceivedHelpRequests);

										Farm.AdvManager.CheckHelp(response.AdvQuest);
										Farm.NpcQuestManager.CheckHelp(response.NpcQuest);
									}
								}

								if (response.UpdateFriendNeedHelpRequest != null) {
									if (user.FriendNeedHelpRequest == null) {
										user.FriendNeedHelpRequest =
											new Dictionary<string, bool>(response.UpdateFriendNeedHelpRequest.Count);
									}

									foreach (var item in response.UpdateFriendNeedHelpRequest) {
										user.FriendNeedHelpRequest[item.Key] = item.Value;
									}
								}

								//상점 업데이트 인디케이터
								User.Instance.UpdateUserShopIndicator(response.UserShop);

								//추천 인디케이터
								if (response.Recommend != null) {
									User.Instance.Recommend = response.Recommend;
								}

								// Saves PlayerPrefs again when either indicator is active.
								if (farmUI.newMenu.activeSelf || farmUI.newFriend.activeSelf) {
									PlayerPrefs.Save();
								}

								user.CurrentHarvest = response.CurrentEventHarvest;
								// The event board is shown only when the harvest state actually
								// changes.
								if (response.HarvestInfo != null && user.HarvestInfo.State != response.HarvestInfo.State) {
									user.HarvestInfo = response.HarvestInfo;
									user.SetEventFirstState(Types.EventType.Harvest);

									Farm.EventBoard.TryToShowEventBoard( Types.EventType.Harvest );
								}

								user.CurrentCowork = response.CurrentEventCowork;
								// The cowork state change is handled just like the harvest one
								// above.
								if (user.EventCoworkInfo.State != response.CoworkInfo.State) {
									user.EventCoworkInfo = response.CoworkInfo;
									user.SetEventFirstState(Types.EventType.Cowork);

									Farm.EventBoard.TryToShowEventBoard( Types.EventType.Cowork );
								}

								if (response.CoworkInfo.State == EventState.Main) {
									CoworkSettingData clientData;
									if (EventConstData.Instance.CoworkSetting.TryGetValue(response.CoworkInfo.Number, out clientData)) {
										// Example: a global total of 2500 against a goal of 10000
										// gives 25.0, stored as 25 after truncation.
										float percent = ((float)response.EventCoworkGlobalTotalEP / (float)clientData.AchieveGlobalEP) * 100;
										user.EventCoworkTotalEPPercent = (int)percent;
									}
								}

								if (response.OpenEventStatus != null) {
									user.EventState.Init(response.OpenEventStatus);
								}

								farmUI.SetEventModules();

								//노동일지 & 생산품 정보 갱신
								if (response.Status != null) {
									user.Status = response.Status;
								}

								//공지 팝업 갱신
								farmUI.SetNoticeMsg(response.NoticeMsg);

								return true;
							},
							response => {
								Debug.LogError("Polling ERROR : " + response.Result.ToString());

								// These result types return false and all other failures return
								// true.
								switch (response.Result) {
									case ResultType.UpdateMandatory:
									case ResultType.ClientTypeDisabled:
									case ResultType.InvalidRoute:
									case ResultType.UnderMaintenance:
									case ResultType.ChangedToken:
										return false;						// polling stop
								}

								return true;
							}, false);

					// The interval wait follows every request, whether it succeeded or failed.
					yield return new WaitForSeconds(pollingInterval);
				}
			}

			/// <summary>
			/// Uses the data id plus the level that GetFacilityModelName has already raised to at
			/// least 1.
			/// </summary>
			public override string GetFruitTreeModelName(string objectId, string dataId, int level) {
				return string.Format("{0}_{1}.prefab", dataId, level);
			}

			// Warning : Event Handling Related Different
			public override void AddFacilityObject(string resourceName, string objectId, Facility facility) {
				// 아무것도 하지 않는다.
			}
		}

		/// <summary>
		/// Strategy base for the own-farm and visited-farm variants. Each helper holds the Farm it
		/// was created for, and Farm always calls through its current helper.
		/// </summary>
		public abstract class FarmHelper {
			/// <summary>
			/// The owning Farm. The helpers read and change its flags and collections directly.
			/// </summary>
			protected Farm Farm;

			public abstract bool IsFarmInitiated();

			public abstract void DestroyFarm();

			//마이팜 친구팜 구분없이 함수화
			public abstract void Load(bool isOpenRoadsideShop);

			public abstract void SetPostBox();

			public abstract string GetFruitTreeModelName(string objectId, string dataId, int level);

			public abstract void AddFacilityObject(string resourceName, string objectId, Facility facility);

			public FarmHelper(Farm farm) {
				this.Farm = farm;
			}
		}
	}
}
