/*
 * Implements a farm decoration with two start paths. When not yet loaded, it builds a prefab path,
 * loads that prefab asynchronously, registers a freshly created facility in its place and destroys
 * itself. When loaded, it binds child transforms as seats and walk tiles, marks those tiles and
 * shows any pending happy-seconds indicator; flowers also start a repeating butterfly loop. A
 * click goes to edit mode, to a happy-seconds touch with a server round trip when visiting, to
 * collecting a gift when an indicator exists, or otherwise to sending the nearest melvator and
 * showing the info panel. Landing is refused once per-kind placement limits are reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Melvator.UI.FloatingUI;
using Melvator.UI.Screen;
using Melvator.UI.Screen.Popup;
using Melvator.UnityUtils;
using Melvator.Effect;
using Melvator.Util;
using Melvator.Action;
using Melvator.GameAction.HappySeconds;
using Melvator.Data;
using Melvator.Types;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Helper;
using Melvator.Sound;

namespace Melvator.Farm
{
	public class Deco : Facility
	{
		//
		// Fields
		//
		public DecoUseType decoType;

		/// <summary>
		/// Children whose name contains the chosen decoType name; entry i is the seat for whichever
		/// melvator sits in qltons[i].
		/// </summary>
		private List<Transform> useObjects = new List<Transform>();
		/// <summary>
		/// Runs parallel to useObjects, one entry per seat; a null entry marks a free seat, filled
		/// by Use and cleared by Unuse.
		/// </summary>
		private List<Melvator.Farm.Unit.FarmMelvator> qltons = new List<Melvator.Farm.Unit.FarmMelvator>();
		/// <summary>
		/// Children whose name contains "Walk"; MarkWorld marks the tile under each one.
		/// </summary>
		private List<Transform> roads = new List<Transform>();

		private const string Walk = "Walk";

		public string ResourceName;

		/// <summary>
		/// Looping happy-seconds effect; while it is non-null, HappySecondsTouchAsync refuses
		/// further touches on this object.
		/// </summary>
		private Effect.Effect effect;
		/// <summary>
		/// Only the most recently created butterfly; ClearButterfly destroys this one.
		/// </summary>
		private Effect.Effect butterfly;
		
		//
		// Properties
		//
		public bool IsFull
		{
			get
			{
				// Also true when there are no seats at all, because IndexOf on an empty list
				// returns -1, so Use then always returns false.
				return qltons.IndexOf(null) < 0;
			}
		}
		
		/// <summary>
		/// Chooses the Start branch: false means this object is a placeholder that loads and
		/// replaces itself, true means it binds its children.
		/// </summary>
		public bool Loaded
		{
			get;
			set;
		}
		
		//
		// Methods
		//
		private IEnumerator Start()
		{
			if (!Loaded)
			{
				// 비동기로 로딩
				var strb = new StringBuilder("deco/");
				// Path takes the form "deco/<DataId>[_<PrefabIdx>].prefab"; for example, DataId
				// 3001 with landmark PrefabIdx 2 gives "deco/3001_2.prefab".
				strb.Append(DataId);

				LandmarkData landmarkData;
				if (User.Instance.TryGetLandmarkData(Model, out landmarkData))
				{
					strb.AppendFormat("_{0}", landmarkData.PrefabIdx);
				}

				strb.Append(".prefab");

				// Polls once per frame until no cache-or-download loads are pending before
				// requesting the prefab.
				while (AssetLoader.Instance.LoadFromCacheOrDownloadCount > 0)
				{
					yield return null;
				}

				Assets.LoadAsync<GameObject>(strb.ToString(), delegate (GameObject prefab)
				{
					// If the prefab cannot be loaded, the placeholder removes itself and no
					// replacement is created.
					if (null == prefab)
					{
						Destroy(gameObject);
						return;
					}

					var instance = Farm.Instance.CreateFacility(ObjectId, Model);
					
					// If this floor tile is the one floating in floor edit mode, the marks are
					// cleared and floor mode is given the new instance, so the selection follows
					// the replacement.
					if (Data.DecoType == Types.DecoType.Floor)
					{
						if (Farm.Instance.EditModeMgr.CurModeState == EditModeState.Floor &&
						    Farm.Instance.EditModeMgr.FloorMode.FloatingFacility == this)
						{
							// Floor 변경
							Farm.Instance.EditModeMgr.ClearSelectedMarks(this);
							Farm.Instance.EditModeMgr.FloorMode.OnReload(instance);
						}
					}

					// 시설 화면에 추가
					Farm.Instance.AddFacilityObject(ResourceName, ObjectId, instance);
					
					// The placeholder is destroyed only after the new instance has been
					// registered.
					if (null != gameObject)
					{
						Destroy(gameObject);
					}
				});
			}
			else
			{
				// 자식 객체 중에 Use로 시작되는 객체 바인딩
				var children = new List<Transform>(this.GetComponentsInChildren<Transform>());
				// Tries DecoUseType values 0 to 3 in order; the first value whose name starts any
				// child's name wins. If none match, decoType keeps its serialized value.
				const int max = 4;
				for (var i = 0; i < max; i++)
				{
					var find = children.Find(x => x.name.StartsWith(((DecoUseType)i).ToString()));
					if (null == find)
					{
						continue;
					}

					decoType = (DecoUseType)i;
					break;
				}

				var count = children.Count;
				for (var i = 0; i < count; i++)
				{
					var child = children[i];

					// This uses a contains test rather than StartsWith. Each match adds a null
					// slot, which keeps qltons the same length as useObjects.
					if(child.name.IndexOf(decoType.ToString()) > -1)
					{
						useObjects.Add(child);
						qltons.Add(null);
					}

					if(child.name.IndexOf(Deco.Walk) > -1)
					{
						roads.Add(child);
					}
				}
				
				// A decoration with no matching seat children is treated as unusable.
				if (useObjects.Count == 0)
				{
					decoType = DecoUseType.None;
				}

				// Waits one frame before marking and building indicators.
				yield return null;
				
				SetInfo();
			}
		}

		/// <summary>
		/// Called from Start after the bindings are made. It relies on roads already being filled,
		/// because MarkWorld iterates over that list.
		/// </summary>
		public void SetInfo()
		{
			// 월드에 마킹한다.
			MarkWorld();

			// 행복 초
			var info = new List<HappySecondsInfo>();

			var user = User.Instance;
			// When visiting, entries for this object are shown unless the farm is an NPC's. The
			// loop effect is created once if an entry was sent by the current user or the farm
			// belongs to an NPC.
			if (user.IsVisiting)
			{
				if (user.VisitingUserReceivedHappySeconds != null)
				{
					var happySecondsList = user.VisitingUserReceivedHappySeconds.Where(x => x.ObjectId == ObjectId).ToList();
					
					foreach (var happySeconds in happySecondsList)
					{
						if (!User.Instance.IsVisitingNpc)
						{
							info.Add(happySeconds);
						}
						
						if (happySeconds.FriendUserId == user.UserId || User.Instance.IsVisitingNpc)
						{
							if (effect == null)
							{
								effect = Effect.Effect.Create("HappySecondsLoop.prefab", transform.position);
								effect.transform.localScale = new Vector3(RowSize, Data.Height, ColSize);
							}
						}
					}
				}
			}
			else if (user.ReceivedHappySeconds != null)
			{
				foreach (var receivedHappySeconds in user.ReceivedHappySeconds)
				{
					// On the user's own farm, only entries that have not been received (ReceivedAt
					// == 0) and that belong to this object are collected.
					if (receivedHappySeconds.Value.ReceivedAt != 0)
					{
						continue;
					}
					
					if (receivedHappySeconds.Value.ObjectId != ObjectId)
					{
						continue;
					}

					info.Add(receivedHappySeconds.Value);
				}
			}

			if (info != null && info.Count > 0)
			{
				// An indicator is created only when at least one entry was collected; otherwise
				// Indicator keeps its previous value.
				Indicator = HappySecondsIndicator.Create(this, info);	
			}

			// Resets the shared counter so HappySecondsSound restarts its clip cycle at the first
			// clip.
			StaticObjects.Instance.happySecondsSoundCount = 0;

			StartCoroutine(Butterfly());

		}
		
		private void OnDestroy()
		{
			roads.Clear();
		}
		
		/// <summary>
		/// 나비 생성
		/// </summary>
		/// <returns></returns>
		IEnumerator Butterfly()
		{
			// 꽃이 아닌 경우 로직을 타지 않는다.
			if (Data.DecoType != DecoType.Flower)
				yield break;
			
			// 나비가 최대 갯수인 경우 로직을 타지 않는다.
			if(StaticObjects.Instance.butterflyList.Count >= StaticObjects.Instance.butterflyLimit)
				yield break;
			
			// Polls every second while the decoration is stored or has no ObjectId yet. The
			// butterfly limit is checked only once, before this wait.
			while (Model.IsStored || string.IsNullOrEmpty(ObjectId))
			{
				yield return new WaitForSeconds(1f);
			}
			
			const string obj = "ButterflyPosition";
			// Fraction of the facility height used to lift the butterfly when no ButterflyPosition
			// child exists; the default is 0.8.
			var ratio = SettingData.GetSettingValueAsFloat("ButterflyFlyingPositionRatio", 0.8f);
			Transform butterflyPositionObject = null;

			if (transform.childCount != 0)
			{	
				var child = new List<Transform>(GetComponentsInChildren<Transform>());
				butterflyPositionObject = child.Find(x => x.name == obj);	
			}
			
			while (true)
			{
				// start delay
				yield return new WaitForSeconds(Random.Range(0f, 10f));
			
				// The integer Random.Range excludes its maximum, so this yields 1, 2 or 3,
				// selecting Butterfly01 to Butterfly03.
				int rand = Random.Range(1, 4);

				// If there is a marker child, its localPosition is added to this offset. Otherwise
				// y is raised by height times ratio; for example, height 2 with ratio 0.8 lifts it
				// by 1.6 to 2.09 above the object.
				Vector3 defaultButterflyPosition = new Vector3(-0.6f, 0.49f, -0.6f) + transform.position;
				Vector3 butterflyPosition = defaultButterflyPosition;

				if (butterflyPositionObject != null)
				{
					butterflyPosition = defaultButterflyPosition + butterflyPositionObject.localPosition;
				}
				else
				{
					// calculated by Facility High
					butterflyPosition.y += Data.Height * ratio;
				}
				
				// Creation is asynchronous; the callback stores the butterfly and adds it to the
				// shared list that the limit check counts.
				Effect.Effect.CreateAsync(string.Format("Butterfly0{0}.prefab", rand), butterflyPosition,
					delegate(Effect.Effect effect)
					{
						butterfly = effect;
						StaticObjects.Instance.butterflyList.Add(butterfly.gameObject);
					});
				// end delay
				yield return new WaitForSeconds(Random.Range(10f, 30f));

				// 나비 삭제
				ClearButterfly();
				
				// next delay
				yield return new WaitForSeconds(Random.Range(5f, 25f));
			}
		}

		/// <summary>
		/// Removes the butterfly from the shared list and destroys it. The loop runs this 10 to 30
		/// seconds after each spawn, then waits 5 to 25 seconds before the next one.
		/// </summary>
		public void ClearButterfly()
		{
			if(null != butterfly)
			{
				if(StaticObjects.Instance.butterflyList.Contains(butterfly.gameObject))
				{
					StaticObjects.Instance.butterflyList.Remove(butterfly.gameObject);
				}
				
				Destroy(butterfly.gameObject);
			}
		}
		
		/// <summary>
		/// Order of precedence: edit mode, then visiting, then a pending indicator, and only then
		/// the normal info behaviour.
		/// </summary>
		public void OnClick()
		{
			if (Farm.Instance.EditModeMgr.IsOnEditMode())
			{
				base.OnClick();
				return;
			}
			
			if (User.Instance.IsVisiting)
			{
				OnClickHappySeconds();
			}
			else
			{
				// On the user's own farm, a pending happy-seconds indicator turns the click into
				// collecting the gift instead of showing info.
				if (Indicator != null)
				{
					ReceiveGiftCoin();
				}
				else
				{
					// 클릭한 시설에 따른 사운드 재생 
					PlaySoundByClick();

					// 시설을 배치 중일 경우 수행하지 않는다.
					if (IsFloating)
						return;

					var melvator = Farm.Instance.MelvatorManager.GetNearestMelvator(Col, Row);
					
					if (null != melvator)
					{
						melvator.MoveToDeco(this);
					}

					var arg = gameObject.transform.position;
					Melvator.UnityUtils.MainCamera.Instance.MoveCamera(arg, Types.FloatingType.Menu);
					
					// Cover color
					var isDecorationStore = (Data.Rank == Deco_Rank.SRare);
					var colorId = 0;
					if (isDecorationStore || Data.DecoType == DecoType.Landmark)
					{
						if (Data.IntParams != null && Data.IntParams.Count > 0)
						{
							colorId = Data.IntParams[0];
						}
					}
					
					FloatingUI.Instance.DecoInfo.Show(gameObject, ObjectId, Data, isDecorationStore, colorId);
				}	
			}
		}
		
		private void OnClickHappySeconds()
		{
			// 행복 초 개방 레벨 체크
			SettingData settingData;
			// A missing unlock setting ignores the click; int.Parse throws if the stored value is
			// not an integer.
			ConstData.Instance.Setting.TryGetValue("HappySecondsUnlockLevel", out settingData);
			if (settingData == null)
			{
				return;
			}
			
			var openLevel = int.Parse(settingData.Value);
			if ((int)User.Instance.Info.Level < openLevel)
			{
				return;
			}

			// Only visits to real users are limited per object. For example, with
			// HappySecondTouchLimitCnt 3 and three received entries for this ObjectId, the touch
			// is ignored.
			if (!User.Instance.IsVisitingNpc)
			{
				var touchCount = 0;
				var receivedHappySeconds = User.Instance.VisitingUserReceivedHappySeconds;
				if (receivedHappySeconds != null)
				{
					touchCount = receivedHappySeconds.Count(x => x.ObjectId == ObjectId);
				}

				var maxCount = 0;
				var facilityData = (FacilityData)null;
				if (!ConstData.Instance.Facility.TryGetValue(DataId, out facilityData))
				{
					return;
				}

				if (facilityData == null)
				{
					return;
				}
				
				maxCount = facilityData.HappySecondTouchLimitCnt;

				if (touchCount >= maxCount)
				{
					return;
				}
			}
			
			// Runs on the shared CoroutineManager rather than on this object.
			CoroutineManager.Instance.StartCoroutine(HappySecondsTouchAsync());
		}

		public void ReceiveGiftCoin()
		{
			if (User.Instance.IsVisiting)
			{
				return;
			}
			
			StartCoroutine(HappySecondsReceiveAsync());
		}
		
		/// <summary>
		/// Deco 교유객채
		/// </summary>
		/// <param name="melvator"></param>
		/// <returns></returns>
		public bool Use(Melvator.Farm.Unit.FarmMelvator melvator)
		{
			if (IsFull)
			{
				return false;
			}
			
			// Fills the first free seat; the melvator's seat transform is then found through
			// GetUseObject at the same index.
			int index = qltons.IndexOf(null);
			qltons[index] = melvator;
			
			return true;
		}

		/// <summary>
		/// Deco 교유객채 해제
		/// </summary>
		/// <param name="melvator"></param>
		public void Unuse(Melvator.Farm.Unit.FarmMelvator melvator)
		{
			// Does nothing if the melvator holds no seat here.
			int index = qltons.IndexOf(melvator);

			if (index < 0)
			{
				return;
			}

			qltons[index] = null;
		}

		public Transform GetUseObject(Melvator.Farm.Unit.FarmMelvator melvator)
		{
			// Returns the seat transform at the same index as the melvator in qltons, or null if
			// it is not seated here.
			int index = qltons.IndexOf(melvator);

			if (index < 0)
			{
				return null;
			}

			return useObjects[index];
		}

		/// <summary>
		/// Refuses when not floating. When over the limit, the object is reset and destroyed
		/// instead of landing. Road tiles are marked after base.Land so that they reflect the
		/// landed position.
		/// </summary>
		public override bool Land()
		{
			if (!IsFloating)
			{
				return false;
			}
			
			// 배치 가능한 수를 초과하는 지 체크
			if (!CheckLandableCount())
			{
				ClearState();
				Destroy(gameObject);
				
				return false;
			}

			// 배치
			var ret = base.Land();
			
			// 월드에 마킹한다.
			MarkWorld();
			
			return ret;
		}

		/// <summary>
		/// Resets the drag and placement flags, clears selection marks, restores the grid and
		/// bottom UI, and unlinks any Fence component.
		/// </summary>
		private void ClearState()
		{
			IsPressed = false;
			IsFloating = false;
			IsDragging = false;
			IsMoving = false;
			Farm.Instance.EditModeMgr.ClearSelectedMarks(this);
			
			// Interaction Mode가 아닌 경우 그리드를 Hide 시킨다.
			if (!Farm.Instance.EditModeMgr.IsOnMarkingMode())
			{
				Farm.Instance.HideGrid();
			}
			
			// 배치 버튼 Hide, Bottom 버튼 Show
			FloatingUI.Instance.building.Hide();
			FarmUI.Instance.bottom.SlideUp();
			
			var fence = GetComponent<Fence>();
			if (null != fence)
			{
				fence.Unlink();
			}
		}

		/// <summary>
		/// Non-Deco facilities and the QA_GLOBAL target always pass. While IsMoving, nothing is
		/// counted and the check passes.
		/// </summary>
		private bool CheckLandableCount()
		{
			// 배포 환경이 개발 환경인 경우
			if (Version.DeployTarget == DeployTarget.QA_GLOBAL)
			{
				return true;
			}
			
			// Deco가 아닌 경우
			if (Data.Type != FacilityType.Deco)
			{
				return true;
			}

			// 각각의 배치 갯수
			var fencecnt = 0;
			var decocnt = 0;
			var floorcnt = 0;
			
			// 이동 중이 아닌 경우 
			if (!IsMoving)
			{
				// Counts Deco facilities on the terrain, skipping stored ones, into three groups;
				// fences and roads share one group.
				foreach (var pair in Farm.Instance.Terrain.Facilities)
				{
					if (pair.Value.Data.Type != FacilityType.Deco)
					{
						continue;
					}
					
					if (pair.Value.Model.IsStored)
					{
						continue;
					}
					
					// Fence인 경우
					if (pair.Value.Data.DecoType == DecoType.Fence ||
					    pair.Value.Data.DecoType == DecoType.Road)
					{
						++fencecnt;
					}
					// Floor인 경우
					else if (pair.Value.Data.DecoType == DecoType.Floor)
					{
						++floorcnt;
					}
					else
					{
						++decocnt;
					}
				}
					
				// Default limits are 200 for fences and roads, 150 for floors and 100 for all
				// other types. A count at or above the limit refuses the placement; for example,
				// 100 placed ordinary decorations block the 101st.
				if (Data.DecoType == DecoType.Fence ||
				    Data.DecoType == DecoType.Road)
				{
					var limitCount = SettingData.GetSettingValueAsInteger("FenceLandLimit", 200);
					
					if (fencecnt >= limitCount)
					{
						FloatingMessage.Create(L.Get("Limit.Land.Fence"));
						return false;
					}
				}
				else if (Data.DecoType == DecoType.Floor)
				{
					var limitCount = SettingData.GetSettingValueAsInteger("FloorLandLimit", 150);
					
					if (floorcnt >= limitCount)
					{
						FloatingMessage.Create(L.Get("Limit.Land.Floor"));
						return false;
					}
				}
				else
				{
					var limitCount = SettingData.GetSettingValueAsInteger("DecoLandLimit", 100);

					if (decocnt >= limitCount)
					{
						FloatingMessage.Create(L.Get("Limit.Land.Deco"));
						return false;
					}
				}
			}
				
			return true;
		}

		/// <summary>
		/// Deco 월드에 마킹하기
		/// </summary>
		public void MarkWorld()
		{
			// 각각의 길 오브젝트 마킹
			foreach (var road in roads)
			{
				// Converts each walk child's world position to a tile index before marking that
				// tile with this decoration.
				int x, z;
				Coordinate.WorldToIndex(road.position, out x, out z);
				
				Farm.Instance.Terrain.Tiles.MarkWorld(this, x, z, false);
			}
		}
		
		/// <summary>
		/// 행복 초 누른 시간 체크 비동기
		/// </summary>
		/// <returns></returns>
		private IEnumerator HappySecondsTouchAsync()
		{
			// 친구가 아니라면 행초누 하지않는다. 수행해도 데이터는 저장되지 않는다.
			if (User.Instance.Follows == null || !User.Instance.Follows.Contains(User.Instance.VisitingUserId))
			{
				yield break;
			}
			
			var helper = HappySecondsObject.Instance;
			var recommendIndicatorHelper = HappySecondsRecommendIndicator.Instance;
			
			// 초기화가 되지 않았거나(튜토리얼 제외) Effect 재생중이거나 버튼이 숨겨진 경우 
			if (helper == null || effect != null || helper.TouchRemains <= 0)
			{
				// Plays the no-seconds sound and stops when the helper is missing, this object's
				// loop effect already exists, or no touches remain.
				SoundManager.Instance.PlaySound("se155_happy_tap_noSec.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
				yield break;
			}

			// 클릭한 시설에 따른 사운드 재생 
			PlaySoundByClick();

			//  행초누 시간 카운팅 수행
			var decrease = helper.TryTouch();
			if (!decrease)
			{
				yield break;
			}

			var userId = User.Instance.VisitingUserId;
			if (User.Instance.HappySecondsTouchCountOnToday == null)
			{
				User.Instance.HappySecondsTouchCountOnToday = new Dictionary<string, int>();
			}

			if (!User.Instance.HappySecondsTouchCountOnToday.ContainsKey(userId))
			{
				User.Instance.HappySecondsTouchCountOnToday[userId] = 0;
			}
			
			User.Instance.HappySecondsTouchCountOnToday[userId]++;

			if (FarmUI.Instance.friendState != null &&
			    FarmUI.Instance.friendState.labelTouchCount != null)
			{
				FarmUI.Instance.friendState.labelTouchCount.text = helper.TouchRemains.ToString();	
			}

			// 화면 타겟 갱신
			if (recommendIndicatorHelper != null)
			{
				recommendIndicatorHelper.OnSuccessHappySeconds(ObjectId);
			}
				
			// Value shown in the "+N" label; it stays 0 without a recommend indicator.
			var reduceTime = 0;
			if (recommendIndicatorHelper != null)
			{
				reduceTime = recommendIndicatorHelper.GetReduceTime(ObjectId);
			}
			
			// 이펙트 재생
			HappySecondsEffect(reduceTime);

			// 사운드 재생
			HappySecondsSound();

			var visitingUserId = User.Instance.VisitingUserId;
			var actionParameter = new HappySecondsTouchAction(User.Instance.Context, visitingUserId, ObjectId, DataId, GameSettings.Locale);
			actionParameter.GameObject = gameObject;

			var helper2 = new ActionHelper<ResponseHappySeconds>(actionParameter);
			// The first delegate handles a successful response and the second handles a failure.
			yield return helper2.StartCoroutine(
				delegate(ResponseHappySeconds response)
				{
					// 응답이 실패인 경우
					if (response == null)
						return true;
							
					// 행초 누르기 성공 후 처리
					var user = User.Instance;

					// NPC인지 여부에 따라 숫자가 달라진다. 그래서 행초누 시간을 구하는 부분을 수정하도록 한다.
					user.UpdateTodayHappySeconds(response.UpdateHappySeconds);

					// 누른 이후에 잔여 값을 별도로 설정합니다.
					if (response.HappySecondsRemainCountOnToday >= 0)
						user.HappySecondsRemainCountOnToday = response.HappySecondsRemainCountOnToday;
					
					// The object may have been destroyed while waiting for the server; Unity's
					// overloaded null comparison reports destroyed objects as null, so the reward
					// calls then receive null.
					var gameObject = this != null && this.gameObject != null ? this.gameObject : null;

					// 확장 재화 획득
					if (!string.IsNullOrEmpty(response.ExpandMaterialId))
					{
						user.EventEarnItem(gameObject, response.ExpandMaterialId, 1, true, true);
					}
					
					// 2019 신년 이벤트 캐릭터 획득
					if (response.EventNewYearCharacter >= 0)
					{
						user.EventNewYear = response.EventNewYear;
						EventNewYearDropItem.EarnNewYearCharacter(gameObject, response.EventNewYearCharacter);
					}
					
					// 2019 화이트데이
					if (response.IsGetWhiteDayRandomBox)
					{
						EventWhiteDayDropItem.EarnWhiteDayRandomBox(gameObject);
						user.IsGetWhiteDayRandomBox = true;
					}
					
					// Tutorial Bgm
					if (Farm.Instance.isFirstHappySecond)
					{
						SoundManager.Instance.ChangeTemporaryBGM("bgm_f011_happy_tap.ogg", false, true);
						Farm.Instance.isFirstHappySecond = false;
					}
					
					return true;
				},
				delegate(ResponseHappySeconds response)
				{
					// 행초누 시간을 저장하는 값에서 1을 뺍니다.
					var user = User.Instance;
					// Rolls back the optimistic increment made before the request.
					if (user.HappySecondsTouchCountOnToday != null && user.HappySecondsTouchCountOnToday.ContainsKey(user.VisitingUserId))
					{
						user.HappySecondsTouchCountOnToday[user.VisitingUserId]--;
					}
					if (helper != null)
					{
						// 서버에 통신이 실패했기 때문에 행초누 카운팅 미수행
						helper.TryTouchReverse();
						
						if (FarmUI.Instance.friendState != null &&
						    FarmUI.Instance.friendState.labelTouchCount != null)
						{
							FarmUI.Instance.friendState.labelTouchCount.text = helper.TouchRemains.ToString();	
						}
					}
					
					// 이펙트 제거
					if (null != effect)
					{
						// Once Unity completes the destroy, the effect != null check in later
						// touches no longer blocks them.
						Destroy(effect.gameObject);
					}
					
					// 행초받기 런타임 에러제거
					if (response.Result == ResultType.AlreadyCompleted)
					{
						if (this != null && this.gameObject != null)
						{
							// An AlreadyCompleted result shows the decoration-full message only if
							// this object still exists.
							FloatingMessage.Create(L.Get("Msg.HappySeconds.DecoFull"), gameObject);
						}
						
						return true;
					}
					
					return false;
				});

			// 행초누기 성공 후 처리
			if (helper2.Response != null && helper2.Response.Result == ResultType.Success)
			{
				// On success, waits 0.5 s, plays the add sound, waits another 0.7 s, then raises
				// the added event if this object still exists.
				yield return new WaitForSeconds(0.5f);
				SoundManager.Instance.PlaySound("se156_happy_tap_add.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
				yield return new WaitForSeconds(0.7f);
				
				if (this != null && gameObject != null)
				{
					Melvator.GameEvent.GameEvent.OnHappySecondsAdded(gameObject,
						new Melvator.GameEvent.CommonEventArgs(DataId));
				}
			}
		}

		/// <summary>
		/// 행복초 보상 비동기
		/// </summary>
		/// <returns></returns>
		private IEnumerator HappySecondsReceiveAsync()
		{
			var happySeconds = Indicator as HappySecondsIndicator;
			// A locked indicator or a missing one ignores the click.
			if (null == happySeconds || happySeconds.Lock)
			{
				yield break;
			}

			// Takes one entry from the indicator. The indicator is cleared once its list is empty,
			// even when the returned entry is null.
			var info = happySeconds.Receive();
			if (happySeconds.infoList.Count == 0)
			{
				Indicator = null;
			}
				
			if (info == null)
			{
				yield break;
			}
				
			// 클릭한 시설에 따른 사운드 재생 
			PlaySoundByClick();
			
			var actionParameter = new HappySecondsReceiveAction(User.Instance.Context, info.Key);
			actionParameter.GameObject = gameObject;

			var helper = new ActionHelper<ResponseBase>(actionParameter); 
			// The success handler returns true. The failure handler calls SpendCurrency with the
			// fixed id and a count of 1 in every failure case, then treats only AlreadyCompleted
			// as handled.
			yield return helper.StartCoroutine(response => true, delegate(ResponseBase response)
			{
				// 코인 지급 처리
				User.Instance.SpendCurrency("10500000", 1, "happyseconds_receive_error");
				
				// 이미 행초받아서 처리완료
				if (response.Result == ResultType.AlreadyCompleted)
				{
					return true;
				}

				return false;
			});
		}

		private void HappySecondsEffect(int reduceTime)
		{
			// Replaces the effect reference and scales the loop effect to the footprint: RowSize
			// by Height by ColSize.
			effect = Effect.Effect.Create("HappySecondsLoop.prefab", transform.position);
			effect.transform.localScale = new Vector3(RowSize, Data.Height, ColSize);

			// +카운팅 이펙트도 출력한다.
			var pos = MainCamera.Instance.WorldToUIPoint(transform.position);
			// Raises the label by 0.06 UI units per unit of facility height.
			pos.y += Data.Height * 0.06f;

			UIEffect uiEffect = null;
			// Particle prefab chosen by rank: SRare, Rare, or the normal one for every other rank.
			if (Data.Rank == Deco_Rank.SRare)
			{
				uiEffect = UIEffect.Create("HappySecondsParticlesSrare", pos, pos);
			}
			else if (Data.Rank == Deco_Rank.Rare)
			{
				uiEffect = UIEffect.Create("HappySecondsParticlesRare", pos, pos);
			}
			else
			{
				uiEffect = UIEffect.Create("HappySecondsParticlesNormal", pos, pos);
			}

			if (null != uiEffect)
			{
				var label = uiEffect.GetComponentInChildren<UILabel>();
				if (null != label)
				{
					// Shows the reduce time, so reduceTime 5 displays "+5".
					label.text = string.Format("+{0}", reduceTime);
				}
			}
		}

		/// <summary>
		/// Cycles through three clips using the shared counter modulo 3: counts 0, 1 and 2 play
		/// sec1, sec2 and sec3, and count 3 plays sec1 again. SetInfo resets the counter.
		/// </summary>
		private static void HappySecondsSound()
		{
			// 사운드 재생
			if (StaticObjects.Instance.happySecondsSoundCount % 3 == 0)
			{
				SoundManager.Instance.PlaySound("se152_happy_tap_sec1.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
			}
			else if (StaticObjects.Instance.happySecondsSoundCount % 3 == 1)
			{
				SoundManager.Instance.PlaySound("se153_happy_tap_sec2.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
			}
			else if (StaticObjects.Instance.happySecondsSoundCount % 3 == 2)
			{
				SoundManager.Instance.PlaySound("se154_happy_tap_sec3.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
			}

			StaticObjects.Instance.happySecondsSoundCount++;
		}
	}
}
