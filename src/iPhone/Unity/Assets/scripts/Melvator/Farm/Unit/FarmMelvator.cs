/*
 * Runs one wandering farm creature: building it from a prefab, placing it on a walkable tile, and
 * moving it through coroutines named after the State values. Most of these coroutines end by
 * setting another state, usually Wait. The Wait coroutine keeps drawing weighted random actions,
 * such as idling, walking, heading to a deco or showing an emotion. Static farm events subscribed
 * in Awake make a creature that is not busy react when the event lies within index distance 4 of
 * its col/row. Those grid fields are shared by every step and refreshed from the transform at
 * several points. Eye textures come from a lazily filled static cache keyed by creature type and
 * eye type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator;
using Melvator.Data;
using Melvator.Helper;
using Melvator.GameEvent;
using Melvator.Sound;
using Melvator.Types;

namespace Melvator.Farm.Unit
{
	public class FarmMelvator : FarmUnit
	{
		/// <summary>
		/// Set by FindEye in Awake to the first child SkinnedMeshRenderer whose object name
		/// contains "eye" (ordinal, case-sensitive). It stays null if no child name matches.
		/// </summary>
		private SkinnedMeshRenderer eyeRenderer;

		public MelvatorType Type { get; set; }
		public Farm Farm { get; set; }
		public WayPoint MovePath { get; protected set; }

		public Deco TargetDeco { get; set; }
		
		/// <summary>
		/// When true, the next Land keeps the current col/row instead of choosing a tile, and Land
		/// then resets the flag to false.
		/// </summary>
		public bool IsLandPositionFixed;
		
		/// <summary>
		/// Grid indices of the creature. Wait, Walk, Use and OnFacilityAdded overwrite them, and
		/// the distance checks in the event handlers read them.
		/// </summary>
		public int col;
		public int row;
		
		public bool ForceWait { get; set; }
		/// <summary>
		/// The creature counts as free only when ForceWait is off and the state is Wait or Walk.
		/// Every other state, including RewardReady, counts as busy. Reading this while in Wait
		/// also calls ClearTarget and releases any claimed deco.
		/// </summary>
		public bool IsBusy {
			get {
				if (!ForceWait) {
					if (currentState == State.Wait.ToString() || currentState == State.Walk.ToString()) {
						if (currentState == State.Wait.ToString()) {
							ClearTarget();
						}
						return false;
					}
				}
				return true;
			}
		}
		
		/// <summary>
		/// Covers a 6x6 tile window around each bridge entry. For a bridge at col 10, cols 7 to 12
		/// match, and rows are checked the same way.
		/// </summary>
		private bool OnBridge {
			get {
				foreach(var b in ConstData.Instance.FarmBridge)
				{
					if(col >= b.Value.Col - 3 && col < b.Value.Col + 3
						&& row >= b.Value.Row - 3 && row < b.Value.Row + 3)
					{
						return true;
					}
				}
				
				return false;
			}
		}
		
		/// <summary>
		/// Sets up the shared action selector first, so Wait can rely on it. Random.Range(1, 5) on
		/// ints excludes 5, so one of Base1 to Base4 is loaded. Returns null if the prefab is
		/// missing or cannot be instantiated.
		/// </summary>
		public static FarmMelvator CreateBase(Farm farm)
		{
			InitActionSelector();
			
			var prefName = string.Format("Melvator/Melvator/Base{0}.prefab", UnityEngine.Random.Range(1, 5));
			var pref = Assets.Load<GameObject>(prefName);
			if (null == pref) {
				return null;
			}
			
			var go = (GameObject)GameObject.Instantiate(pref);
			if (null == go) {
				return null;
			}
			go.SetActive(true);
			
			var q = NewComponent<FarmMelvator>(go);
			q.Type = MelvatorType.Base;
			q.Farm = farm;

			var collider = NewComponent<BoxCollider>(go);
			collider.isTrigger = true;
			// With centre y 0.4 and height 0.8, the trigger spans from the creature's origin up to
			// 0.8.
			collider.size = new Vector3(0.4f, 0.8f, 0.4f);
			collider.center = new Vector3(0, 0.4f, 0);
			
			var p = NewComponent<WorldHitPriority>(go);
			p.value = 3;
			
			return q;
		}
		
		#region ActionStateMachine
		
		/// <summary>
		/// Every member after MoveToDeco is turned into an EmotionType by name in Wait. Enum.Parse
		/// throws if EmotionType has no member of the same name.
		/// </summary>
		public enum Action
		{
			Wait
			, MoveToRandom
			, MoveToDeco
			, Absentminded
			, Sleep
			, Tension
			, Flash
			, Flash2
			, Curious
			, Flush
			, Love
			, Happy
			, Fear
		}
		
		/// <summary>
		/// IsBusy and SetInfo compare currentState against these names as strings, so renaming a
		/// member changes those checks.
		/// </summary>
		public enum State
		{
			Wait
			, Walk
			, LookAround
			, Sleep
			, Sit
			, Bath
			, Sad
			, RandomHappy
			, BigHappy
			, Surprise
			, Dance
			, RewardReady
			, Count
		}
		
		/// <summary>
		/// Shared by all instances and filled once. The weights sum to 33: Wait has 20,
		/// MoveToRandom 2, and the other eleven actions 1 each.
		/// </summary>
		static WeightedSelector<Action> ActionSelector = null;
		
		public static void InitActionSelector()
		{
			if(ActionSelector != null){ return; }
			
			ActionSelector = new WeightedSelector<Action>();
			ActionSelector.Add(Action.Wait, 20);
			ActionSelector.Add(Action.MoveToRandom, 2);
			ActionSelector.Add(Action.MoveToDeco, 1);
			ActionSelector.Add(Action.Absentminded, 1);
			ActionSelector.Add(Action.Sleep, 1);
			ActionSelector.Add(Action.Tension, 1);
			ActionSelector.Add(Action.Flash, 1);
			ActionSelector.Add(Action.Flash2, 1);
			ActionSelector.Add(Action.Curious, 1);
			ActionSelector.Add(Action.Flush, 1);
			ActionSelector.Add(Action.Love, 1);
			ActionSelector.Add(Action.Happy, 1);
			ActionSelector.Add(Action.Fear, 1);
		}
		
		/// <summary>
		/// Instantiates the emotion prefab, moves each of its children under the same-named
		/// transform in this creature's hierarchy and destroys them 2.3 seconds later. It then
		/// destroys the emptied root. The loop always takes child 0, because reparenting removes
		/// that child from the root. Local position is reset, but the prefab's local rotation is
		/// kept.
		/// </summary>
		public void SetEmotion(EmotionType emotionType)
		{
			var pref = Assets.Load<GameObject>(string.Format("Melvator/MelvatorEmotion/{0}.prefab", emotionType.ToString()));
			if (null == pref) {
				return;
			}
			var go = (GameObject)GameObject.Instantiate(pref);
			if (null == go) {
				return;
			}
			
			
			while (go.transform.childCount > 0) {
				var child = go.transform.GetChild(0);
				var rot = child.localRotation;
				child.parent = FindChild(child.gameObject.name);
				child.localPosition = Vector3.zero;
				child.localRotation = rot;
				GameObject.Destroy(child.gameObject, 2.3f);
			}
			GameObject.Destroy(go);
			
		}
		
		/// <summary>
		/// Returns the first match in GetComponentsInChildren order, which includes this object's
		/// own transform. Returns null when nothing matches.
		/// </summary>
		private Transform FindChild(string name)
		{
			Transform[] children = GetComponentsInChildren<Transform>();
			
			foreach (var child in children) {
				if (child.gameObject.name == name) {
					return child;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Base creatures never swap eyes. When the cache has no texture, the current eye is left
		/// unchanged.
		/// </summary>
		public void SetEye(EyeType emotion)
		{
			if (MelvatorType.Base == Type) {
				return;
			}

			Texture tex = FarmMelvatorEyeCache.Get(Type, emotion);
			if (tex == null) {
				return;
			}
				
			eyeRenderer.material.mainTexture = tex;
		}
		
		private void FindEye()
		{
			var r = GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (var re in r) {
				if (re.gameObject.name.IndexOf("eye", StringComparison.Ordinal) >= 0) {
					eyeRenderer = re;
					break;
				}
			}
		}
		
		#endregion
		
		#region ActorControllerBehaviour
		
		/// <summary>
		/// These static events hold a reference to this instance until OnDestroy removes the same
		/// four handlers, so both lists must change together.
		/// </summary>
		void Awake()
		{
			GameEvent.GameEvent.FacilityAdded += OnFacilityAdded;
			GameEvent.GameEvent.FacilityGather += OnFacilityGather;
			GameEvent.GameEvent.FacilityRest += OnFacilityRest;
			GameEvent.GameEvent.HappySecondsAdded += OnHappySecondsAdded;
			
			SetAnimator(GetComponentInChildren<Animator>());
			FindEye();
			CreateShadow();
			
			moveSpeed = UnityEngine.Random.Range(0.7f, 0.9f);
			turnSpeed = 3;
			
			UseForce = false;
			ForceWait = false;
		}
		
		void OnDestroy()
		{
			GameEvent.GameEvent.FacilityAdded -= OnFacilityAdded;
			GameEvent.GameEvent.FacilityGather -= OnFacilityGather;
			GameEvent.GameEvent.FacilityRest -= OnFacilityRest;
			GameEvent.GameEvent.HappySecondsAdded -= OnHappySecondsAdded;
		}
		
		/// <summary>
		/// Does nothing while ForceWait is on or the object is inactive. Land(null) runs as a
		/// coroutine, so with no facility it may take several frames to find a random walkable
		/// tile. RewardReady is kept, so a pending reward is not lost.
		/// </summary>
		public void SetInfo()
		{
			if (ForceWait) {
				return;
			}
			if (!gameObject.activeSelf) {
				return;
			}
			
			StartCoroutine(Land(null));
			if (currentState != State.RewardReady.ToString()) {
				SetState(State.Wait);
			}
		}
		
		/// <summary>
		/// Calls Unuse so the deco can count this creature out before the reference is dropped.
		/// </summary>
		public void ClearTarget()
		{
			if (null != TargetDeco) {
				TargetDeco.Unuse(this);
			}
			TargetDeco = null;
		}
		
		/// <summary>
		/// If the new facility's footprint covers this creature's tile, Land moves it to the
		/// facility's border. When that border search succeeds, the move happens before Land's
		/// first yield. col/row are then re-read from the transform. Within index distance 4 the
		/// creature shows Surprise for a moved facility and RandomHappy otherwise. Farther away it
		/// is reset to Wait.
		/// </summary>
		void OnFacilityAdded (object sender, FacilityEventArgs e)
		{
			if (!gameObject.activeSelf) {
				return;
			}
			if (IsBusy) {
				return;
			}
			
			var go = sender as GameObject;
			if (go != null) {
				var f = go.GetComponent<Facility>();
				if (null != f &&  f.Col <= col && col < f.Col + f.ColSize && f.Row <= row && row < f.Row + f.RowSize) {
					StartCoroutine(Land(go));
				}
			}
			State state = State.Wait;
			
			Coordinate.WorldToIndex(transform.position, out col, out row);
			int dist = Coordinate.IndexDistance(col, row, e.Col, e.Row);
			if (dist < 4) {
				state = e.IsMove ? State.Surprise : State.RandomHappy;
			}
			SetState(state);
		}
		
		/// <summary>
		/// Within index distance 4 of the gathered facility, a free creature jumps with BigHappy.
		/// Otherwise nothing changes.
		/// </summary>
		void OnFacilityGather (object sender, FacilityEventArgs e)
		{
			if (!gameObject.activeSelf) {
				return;
			}
			if (IsBusy) {
				return;
			}
			
			var dist = Coordinate.IndexDistance(col, row, e.Col, e.Row);
			if (dist < 4) {
				SetState(State.BigHappy);
			}
		}
		
		/// <summary>
		/// Same distance rule as OnFacilityGather, but switches to Sad.
		/// </summary>
		void OnFacilityRest (object sender, FacilityEventArgs e)
		{
			if (!gameObject.activeSelf) {
				return;
			}
			if (IsBusy) {
				return;
			}
			
			var dist = Coordinate.IndexDistance(col, row, e.Col, e.Row);
			if (dist < 4) {
				SetState(State.Sad);
			}
		}
		
		/// <summary>
		/// Ignores senders that are not GameObjects carrying a Deco. Unlike the facility handlers,
		/// it does not check IsBusy.
		/// </summary>
		void OnHappySecondsAdded (object sender, CommonEventArgs e)
		{
			if (!gameObject.activeSelf) {
				return;
			}
			if (null == sender) {
				return;
			}
			
			var go = sender as GameObject;
			if (null == go) {
				return;
			}
			var next = go.GetComponent<Deco>();
			if (null == next) {
				return;
			}
			var dist = Coordinate.IndexDistance(col, row, next.Col, next.Row);
			if (dist < 4) {
				SetState(State.RandomHappy);
			}
		}
		
		/// <summary>
		/// A busy creature ignores the click. Otherwise it turns toward the diagonal and plays its
		/// type-specific reaction.
		/// </summary>
		void OnClick()
		{
			if (IsBusy) {
				return;
			}
			
			SetState(State.LookAround);
		}
		
		public void LandTo(GameObject go)
		{
			StartCoroutine(Land(go));
		}
		
		/// <summary>
		/// First tries a walkable tile on the facility's border. If that fails and the position is
		/// not fixed, it draws random tiles over the whole farm, one try per frame, until one is
		/// walkable. With IsLandPositionFixed set, even a found border tile is ignored and col/row
		/// stay as they are. ForceWait makes the creature face the back-left diagonal; otherwise
		/// its yaw is random.
		/// </summary>
		IEnumerator Land(GameObject from)
		{
			int landCol = 0;
			int landRow = 0;
			bool success = false;
			if (from != null) {
				Facility facility = from.GetComponent<Facility>();
				if (facility != null) {
					success = IsWalkableNearbyFacility(facility, out landCol, out landRow);
				}
			}

			if (!IsLandPositionFixed)
			{
				while (!success) {
					landCol = UnityEngine.Random.Range(0, Define.FarmColSize);
					landRow = UnityEngine.Random.Range(0, Define.FarmRowSize);
					
					if(Farm.Terrain.Tiles.IsWalkable(landCol, landRow, this)) {
						break;
					}
					
					yield return null;
				}
				col = landCol;
				row = landRow;
			}
			IsLandPositionFixed = false;
			
			transform.position = Coordinate.IndexToWorldPoint(col, row);
			
			if (ForceWait) {
				transform.rotation = Quaternion.LookRotation(Vector3.back + Vector3.left);
			} else {
				transform.eulerAngles = new Vector3(0f, UnityEngine.Random.Range(0f, 360f), 0f);
			}
		}

		/// <summary>
		/// Returns the first walkable border tile, or false with 0,0. Example for a facility at
		/// (10,5) with ColSize 2 and RowSize 3: it checks (10,4), (11,4), then (9,5), (9,6), (9,7),
		/// then (12,5), (12,6), then (10,8), (11,8), (12,8). Corner tiles such as (9,4) are never
		/// checked.
		/// </summary>
		private bool IsWalkableNearbyFacility(Facility facility, out int targetCol, out int targetRow)
		{
			targetCol = 0;
			targetRow = 0;
			if (null == facility) {
				return false;
			}

			// （col,row）が原点
			for (int i = 0; i < facility.ColSize; i++) {
				targetCol = facility.Col + i;
				targetRow = facility.Row - 1;
				if (Farm.Terrain.Tiles.IsWalkable(targetCol, targetRow, this)) {
					return true;
				}
			}
			for (int i = 0; i < facility.RowSize; i++) {
				targetCol = facility.Col - 1;
				targetRow = facility.Row + i;
				if (Farm.Terrain.Tiles.IsWalkable(targetCol, targetRow, this)) {
					return true;
				}
			}
			// （col,row）が-x-z方向
			for (int i = 0; i < facility.ColSize; i++) {
				targetCol = facility.Col + facility.ColSize;
				targetRow = facility.Row + i;
				if (Farm.Terrain.Tiles.IsWalkable(targetCol, targetRow, this)) {
					return true;
				}
			}
			for (int i = 0; i < facility.RowSize; i++) {
				targetCol = facility.Col + i;
				targetRow = facility.Row + facility.RowSize;
				if (Farm.Terrain.Tiles.IsWalkable(targetCol, targetRow, this)) {
					return true;
				}
			}

			targetCol = 0;
			targetRow = 0;
			return false;
		}

		/// <summary>
		/// Integer Random.Range excludes its maximum, so targets fall in col-20 to col+19 and
		/// row-20 to row+19. A non-walkable draw waits 0.1 seconds before retrying. Wait yields on
		/// this coroutine, so its action loop pauses until a target is found.
		/// </summary>
		public IEnumerator MoveRandom()
		{
			int targetCol;
			int targetRow;
			while (true) {
				targetCol = UnityEngine.Random.Range(col - 20, col + 20);
				targetRow = UnityEngine.Random.Range(row - 20, row + 20);
				
				if(Farm.Terrain.Tiles.IsWalkable(targetCol, targetRow, this)) {
					break;
				}
				
				yield return new WaitForSeconds(0.1f);
			}
			
			MovePath = Farm.Terrain.Tiles.FindPath(col, row, targetCol, targetRow);
			SetState(State.Walk);
		}
		
		/// <summary>
		/// Only decos that are not full are candidates, and each is equally likely. With none
		/// available, the creature stays in Wait.
		/// </summary>
		public void MoveRandomDeco()
		{
			var targets = new List<Deco>();
			
			foreach (var f in Farm.Terrain.Facilities) {
				if (null == f.Value) {
					continue;
				}
				var target = f.Value.GetComponent<Deco>();
				if (null == target || target.IsFull) {
					continue;
				}
				targets.Add(target);
			}
			if (0 == targets.Count) {
				return;
			}
			
			int idx = UnityEngine.Random.Range(0, targets.Count);
			var t = targets[idx];
			
			MoveToDeco(t);
		}
		
		/// <summary>
		/// TargetDeco is assigned before the reachability checks, so it stays set if the method
		/// returns without walking. If the deco's own tile is blocked, the deco's border tiles are
		/// tried, as in Land.
		/// </summary>
		public void MoveToDeco(Deco target)
		{
			if (IsBusy) {
				return;
			}
			
			TargetDeco = target;

			int x, y;
			Coordinate.GetIndexByWorldPoint(target.transform.position, out x, out y);

			if (!Farm.Terrain.Tiles.IsWalkable(x, y, this)) {
				if (!IsWalkableNearbyFacility(target, out x, out y)) {
					return;
				}
			}

			MovePath = Farm.Terrain.Tiles.FindPath(col, row, x, y);
			SetState(State.Walk);
		}
		
		/// <summary>
		/// No IsBusy check here. For a facility, the first goal is one row before its origin, or
		/// half its ColSize rounded up to the left when rotated. For example, ColSize 3 gives
		/// (3+1)/2 = 2. If that tile is blocked, the goal moves forward from the facility's
		/// world-point tile by half its RowSize or ColSize, rounded up. The walk starts only if the
		/// final tile is walkable.
		/// </summary>
		public void MoveTo(GameObject target)
		{
			int x, y;
			Facility targetFacility = target.GetComponent<Facility>();
			if (null == targetFacility) {
				Coordinate.GetIndexByWorldPoint(target.transform.position, out x, out y);
			} else {
				x = targetFacility.Col;
				y = targetFacility.Row;
			}
			if (null == targetFacility && !Farm.Terrain.Tiles.IsWalkable(x, y, this)) {
				return;
			}

			if (null != targetFacility) {
				if (!targetFacility.IsRotate) {
					y -= 1;
				} else {
					x -= (targetFacility.ColSize + 1) / 2;
				}
				if (!Farm.Terrain.Tiles.IsWalkable(x, y, this)) {
					Coordinate.GetIndexByWorldPoint(target.transform.position, out x, out y);
					if (!targetFacility.IsRotate) {
						y += (targetFacility.RowSize + 1) / 2;
					} else {
						x += (targetFacility.ColSize + 1) / 2;
					}
				}
			}

			if (Farm.Terrain.Tiles.IsWalkable(x, y, this)) {
				MovePath = Farm.Terrain.Tiles.FindPath(col, row, x, y);
				SetState(State.Walk);
			}
		}
		
		/// <summary>
		/// Releases any deco claim, then after one frame resets the eye, re-reads col/row and sets
		/// weight to 0. Under ForceWait it only turns to the back-left diagonal and ends without
		/// choosing actions. Otherwise it picks one action per iteration. MoveToDeco adds no delay,
		/// and emotion actions hold for 3 seconds.
		/// </summary>
		IEnumerator Wait()
		{
			InitActionSelector();
			
			ClearTarget();
			PlayAni("Wait");
			yield return null;
			SetEye(EyeType.Normal);
			Coordinate.WorldToIndex(transform.position, out col, out row);
			weight = 0;
			
			if (ForceWait) {
				while (Turn(Vector3.back + Vector3.left)) {
					yield return null;
				}
				yield break;
			}
			
			while (true) {
				yield return null;
				
				Action action = ActionSelector.Select();
				switch (action) {
				case Action.Wait:
					yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 4f));
					break;
				case Action.MoveToRandom:
					yield return StartCoroutine(MoveRandom());
					break;
				case Action.MoveToDeco:
					MoveRandomDeco();
					break;
				default:
					var emotion = (EmotionType)Enum.Parse(typeof(EmotionType), action.ToString());
					SetEmotion(emotion);
					yield return new WaitForSeconds(3f);
					break;
				}
			}
		}
		/// <summary>
		/// Each waypoint's tile is written to col/row before the creature reaches it, so the grid
		/// position runs one step ahead of the body. MovePath is rechecked every frame, so the loop
		/// exits if the path is cleared while moving.
		/// </summary>
		IEnumerator Walk()
		{
			PlayAni("Walk");
			weight = UnityEngine.Random.Range(1f, 30f);
			minMoveDistance = 0.6f;
			yield return null;
			
			while (null != MovePath) {
				Coordinate.WorldToIndex(MovePath.position, out col, out row);
				// Bridge tiles use radius 0, and all other tiles use 0.3.
				radius = OnBridge ? 0 : 0.3f;
				if (null != MovePath.next && null == MovePath.next.next) {
					// ターゲットに近づいたら何でも良いので歩を進める
					minMoveDistance = 0.2f;
				}
				while (null != MovePath && Move(MovePath.position)) {
					yield return null;
				}
				if (null == MovePath) {
					break;
				}
				MovePath = MovePath.next;
				yield return null;
			}
			
			// At the path's end, a target more than 3 tiles away is dropped. Otherwise the deco
			// type picks Sleep, Sit or Bath, and any other type only turns the creature to face
			// it.
			if (null != TargetDeco) {
				var dist = Coordinate.IndexDistance(TargetDeco.Col, TargetDeco.Row, col, row);
				if (dist > 3) {
					ClearTarget();
					SetState(State.Wait);
					yield break;
				}
				switch (TargetDeco.decoType) {
				case DecoUseType.Sleep:
					SetState(State.Sleep);
					break;
				case DecoUseType.Sit:
					SetState(State.Sit);
					break;
				case DecoUseType.Bath:
					SetState(State.Bath);
					break;
				default:
					var look = TargetDeco.IsRotate ? Vector3.back : Vector3.left;
					while (Turn(look)) {
						yield return null;
					}
					SetState(State.Wait);
					break;
				}
			} else {
				SetState(State.Wait);
			}
		}
		
		/// <summary>
		/// Types not listed in the switch, such as Base, show no emotion and play no sound. The
		/// method then waits until the animator is back in its Wait animation before returning to
		/// the Wait state.
		/// </summary>
		IEnumerator LookAround()
		{
			PlayAni("LookAround");
			yield return null;
			while (Turn(Vector3.back + Vector3.left)) {
				yield return null;
			}
			
			string SoundName = null;
			
			switch (Type) {
			case MelvatorType.Red1:
			case MelvatorType.Red2:
			case MelvatorType.Red3:
				SetEmotion(EmotionType.Bighappy);
				SoundName = "se012_qlemo_7.ogg";
				break;
			case MelvatorType.Blue1:
			case MelvatorType.Blue2:
			case MelvatorType.Blue3:
				SetEmotion(EmotionType.Tension);
				break;
			case MelvatorType.Yellow1:
				SetEmotion(EmotionType.Surprise);
				SetEye(EyeType.Surprise);
				SoundName = "se015_qlemo_10.ogg";
				break;
			case MelvatorType.Yellow2:
				SetEmotion(EmotionType.Smiles);
				SetEye(EyeType.Surprise);
				SoundName = "se012_qlemo_7.ogg";
				break;
			case MelvatorType.Yellow3:
				SetEmotion(EmotionType.Smiles);
				SoundName = "se012_qlemo_7.ogg";
				break;
			case MelvatorType.Black1:
			case MelvatorType.Black2:
				SetEmotion(EmotionType.Fear);
				break;
			case MelvatorType.White1:
				SetEmotion(EmotionType.Love);
				SetEye(EyeType.Happy);
				SoundName = "se010_qlemo_5.ogg";
				break;
			case MelvatorType.White2:
				SetEmotion(EmotionType.Bighappy);
				SoundName = "se012_qlemo_7.ogg";
				SetEye(EyeType.Happy);
				break;
			case MelvatorType.Wing1:
				SetEmotion(EmotionType.Smiles);
				SoundName = "se012_qlemo_7.ogg";
				break;
			case MelvatorType.Drill1:
				SetEmotion(EmotionType.Flash2);
				SoundName = "se007_qlemo_2.ogg";
				break;
			}
			
			if (SoundName != null)
				SoundManager.Instance.PlaySound(SoundName, SoundType.E_EFFECT_TYPE, gameObject, 1f, false, false, true);
			
			while (!IsAni("Wait")) {
				yield return null;
			}
			SetEye(EyeType.Normal);
			SetState(State.Wait);
		}
		
		IEnumerator RandomHappy()
		{
			PlayAni("Jump");
			AnimatorStateInfo info = _ani.GetCurrentAnimatorStateInfo(0);
			Jump(info.length);
			// Integer Range(0, 3) yields 0, 1 or 2, so each of the three emotions has a
			// one-in-three chance.
			int r = UnityEngine.Random.Range(0, 3);
			if (0 == r) {
				SetEmotion(EmotionType.Smiles);
			} else if (1 == r) {
				SetEmotion(EmotionType.Happy);
			} else {
				SetEmotion(EmotionType.Bighappy);
			}
			SetEye(EyeType.Happy);
			
			yield return null;
			while (Turn(Vector3.back + Vector3.left)) {
				yield return null;
			}
			yield return new WaitForSeconds(3f);
			
			SetEye(EyeType.Normal);
			SetState(State.Wait);
		}
		
		IEnumerator BigHappy()
		{
			PlayAni("Jump");
			AnimatorStateInfo info = _ani.GetCurrentAnimatorStateInfo(0);
			Jump(info.length);
			
			SetEmotion(EmotionType.Bighappy);
			SetEye(EyeType.Happy);
			
			yield return null;
			while (Turn(Vector3.back + Vector3.left)) {
				yield return null;
			}
			yield return new WaitForSeconds(3f);
			
			SetEye(EyeType.Normal);
			SetState(State.Wait);
		}
		
		IEnumerator Surprise()
		{
			PlayAni("Wait");
			SetEmotion(EmotionType.Surprise);
			SetEye(EyeType.Surprise);
			
			yield return new WaitForSeconds(1f);
			SetEye(EyeType.Normal);
			SetState(State.Wait);
		}
		
		/// <summary>
		/// The shadow is hidden for the whole dance and shown again once the animator reaches Wait.
		/// </summary>
		IEnumerator Dance()
		{
			PlayAni("Dance");
			_shadow.SetActive(false);
			
			while (Turn(Vector3.back + Vector3.left)) {
				yield return null;
			}
			
			while (!IsAni("Wait")) {
				yield return null;
			}
			
			_shadow.SetActive(true);
			SetState(State.Wait);
		}
		
		IEnumerator Sad()
		{
			PlayAni("Wait");
			SetEmotion(EmotionType.Fear);
			SetEye(EyeType.Sad);
			
			yield return null;
			while (Turn(Vector3.back + Vector3.left)) {
				yield return null;
			}
			yield return new WaitForSeconds(2f);
			SetEye(EyeType.Normal);
			SetState(State.Wait);
		}
		
		/// <summary>
		/// Use does the deco occupation, so the sleep eye stays until Use finishes.
		/// </summary>
		IEnumerator Sleep()
		{
			PlayAni("SleepStart");
			SetEmotion(EmotionType.Sleep);
			SetEye(EyeType.Sleep);
			
			yield return StartCoroutine(Use());
			SetEye(EyeType.Normal);
			SetState(State.Wait);
		}
		
		IEnumerator Sit()
		{
			PlayAni("SitStart");
			
			yield return StartCoroutine(Use());
			SetState(State.Wait);
		}
		
		IEnumerator Bath()
		{
			PlayAni("BathStart");
			
			SoundManager.Instance.PlaySound("se128_deco_melvator_in_water.ogg", SoundType.E_EFFECT_TYPE, gameObject, 1f, false, false, true);

			yield return StartCoroutine(Use());
			SetState(State.Wait);
		}
		
		/// <summary>
		/// If the deco accepts the creature, it is snapped to the deco's use object every frame
		/// until the animation returns to Wait. If the deco or use object is destroyed, or the deco
		/// is floating, it stops early and shows anger. Afterwards the original position, rotation
		/// and col/row are restored. A refused deco shows sadness for 1 second instead. This method
		/// does not release the claim; ClearTarget at the start of the next Wait does that.
		/// </summary>
		IEnumerator Use()
		{
			_shadow.SetActive(false);
			bool isAngry = false;
			if (null != TargetDeco && TargetDeco.Use(this)) {
				
				Transform useObject = TargetDeco.GetUseObject(this);
				
				Vector3 originPos = transform.position;
				Quaternion originRotation = transform.rotation;
				if (TargetDeco.IsRotate) {
					transform.rotation = Quaternion.LookRotation(Vector3.back);
				} else {
					transform.rotation = Quaternion.LookRotation(Vector3.left);
				}
				Coordinate.WorldToIndex(useObject.position, out col, out row);
				transform.position = useObject.position;
				while (!IsAni("Wait")) {
					if (null == TargetDeco || null == useObject || TargetDeco.IsFloating) {
						isAngry = true;
						break;
					}
					transform.position = useObject.position;
					yield return null;
				}
				transform.position = originPos;
				transform.rotation = originRotation;
				Coordinate.GetIndexByWorldPoint(originPos, out col, out row);
			} else {
				PlayAni("Wait");
				SetEmotion(EmotionType.Sad);
				SetEye(EyeType.Sad);
				yield return new WaitForSeconds(1f);
				SetEye(EyeType.Normal);
			}
			_shadow.SetActive(true);
			
			if (isAngry) {
				transform.rotation = Quaternion.LookRotation(Vector3.back + Vector3.left);
				PlayAni("Wait");
				SetEmotion(EmotionType.Angry);
				SetEye(EyeType.Tear);
				yield return new WaitForSeconds(1f);
				SetEye(EyeType.Normal);
			}
		}
		
		/// <summary>
		/// Never ends by itself. It repeats the Bighappy emotion every 3 seconds until another
		/// state is set from outside, and SetInfo preserves this state.
		/// </summary>
		IEnumerator RewardReady()
		{
			PlayAni("Recover");
			SetEmotion(EmotionType.Bighappy);
			SetEye(EyeType.Happy);
			
			yield return null;
			while (Turn(Vector3.back + Vector3.left)) {
				yield return null;
			}
			
			while (true) {
				yield return new WaitForSeconds(3f);
				SetEmotion(EmotionType.Bighappy);
			}
		}
		
		#endregion
	}
	
	/// <summary>
	/// Textures are loaded on first request for each type and eye pair, then served from memory.
	/// </summary>
	public static class FarmMelvatorEyeCache
	{
		/// <summary>
		/// Init creates an inner dictionary only for enum values 0 to 15. Get only works for types
		/// whose underlying value lies in that range.
		/// </summary>
		private static Dictionary<MelvatorType, Dictionary<EyeType, Texture>> cache = null;
		
		private static void Init()
		{
			if (null != cache) {
				return;
			}
			cache = new Dictionary<MelvatorType, Dictionary<EyeType, Texture>>();
			for (int i = 0; i < 16; ++i) {
				var type = (MelvatorType)i;
				cache[type] = new Dictionary<EyeType, Texture>();
			}
		}
		
		public static Texture Get(MelvatorType type, EyeType emotion)
		{
			Init();
			
			// Whatever Assets.Load returns is stored as is, so a pair is loaded only once. For
			// example, Red1 with an eye value of 3 loads "Melvator/MelvatorEye/Red1_eye03.png",
			// because D2 pads the number to two digits.
			if (!cache[type].ContainsKey(emotion)) {
				
				string typeStr;
				if (type == MelvatorType.Base) {
					typeStr = "nohelmet"; //base is an old name of nohelmet
				} else {
					typeStr = type.ToString();
				}
				
				var key = string.Format("Melvator/MelvatorEye/{0}_eye{1:D2}.png", typeStr, (int)emotion);
				var tex = Assets.Load<Texture>(key); 
				cache[type].Add(emotion, tex);
			}
			
			return cache[type][emotion];
		}
	}

}
