/*
 * Drives one farm animal inside a cage: placing it from the shop, feeding it, timing its
 * production and gathering the result. Setting State stops the coroutine named by the previous
 * state and starts Idle, InProgress or Complete by name, so those method names must match
 * FacilityState. Feeding goes OnMenuDragOver, Produce, a server request, then the Producing
 * countdown, which ends in ProduceComplete. Locks in StaticObjects, shared by all animals,
 * serialise feeding and gathering, while dragSemaphore and waitServerBuy block repeated input on
 * one animal.
 */
using UnityEngine;
using Melvator;
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Data;
using Melvator.GameAction.Common;
using Melvator.GameAction.Livestock;
using Melvator.Model;
using Melvator.Response;
using Melvator.Challenge;
using Melvator.Tutorial;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.UnityUtils;
using Melvator.Sound;
using Melvator.Farm.Unit;
using Melvator.Action.Tutorial;
using Melvator.Action.Challenge;

namespace Melvator.Farm
{
	public class Livestock : Facility {
		/// <summary>
		/// Name used to start the countdown. The countdown is started apart from State, so the
		/// State setter never stops it.
		/// </summary>
		protected const string CoroutineProducing = "Producing";
		
		/// <summary>
		/// Added in Start. The State setter reads unit.currentState, so State must not be set
		/// before Start has run.
		/// </summary>
		protected LivestockUnit unit = null;
		/// <summary>
		/// Set by PauseWalk while the cage is being moved, and separate from the base IsDragging
		/// used when the animal itself is dragged. While it is true, InProgress plays only idle
		/// animations and cuts walks short.
		/// </summary>
		protected bool isDragging;
		/// <summary>
		/// Seconds left in the current production. Producing refreshes it each frame, and SetInfo
		/// sets it once on a visited farm; it goes negative once the time is overdue.
		/// </summary>
		protected int remainTime;
		/// <summary>
		/// Stays above zero while a produce request is waiting on the server, and OnMenuDragOver
		/// refuses drops until it falls back.
		/// </summary>
		protected int dragSemaphore;	// 드래그 중에 다른 짓을 하는가
		
		/// <summary>
		/// Cached recipe for this animal; it is looked up again only when empty or when it belongs
		/// to another facility.
		/// </summary>
		private ItemData itemData;
		/// <summary>
		/// True while an InProgress loop runs, so Complete does not start a second one. The State
		/// setter clears it when leaving InProgress.
		/// </summary>
		private bool isInProgress;

		public FacilityState State {
			get {
				return Model.GetLivestockState();
			}
			set {
				// Stopping by name reaches only coroutines started by name, which is how this
				// setter starts them.
				if(!string.IsNullOrEmpty(unit.currentState))StopCoroutine(unit.currentState);
				if(unit.currentState == FacilityState.InProgress.ToString()) isInProgress = false;
				unit.currentState = value.ToString();
				StartCoroutine(unit.currentState);
			}
		}
		
		void Start()
		{
			unit = gameObject.AddComponent<LivestockUnit>() as LivestockUnit;
			if (null != unit) {
				unit.OwnerCage = GetCage();
				
			}
				unit.minMoveDistance = 0.5f;
				// The cow id gets a wider radius and slower moving and turning than every other
				// animal; SetInfo then places it and picks its state.
				if (DataId.Equals(Define.CowId))
				{
					unit.radius = 1f;
					unit.moveSpeed = 0.2f;
          			unit.turnSpeed = 2f;
				}
				else
				{
					unit.radius = 0.6f;
	          		unit.moveSpeed = 0.3f;
	          		unit.turnSpeed = 5f;
				}
            SetInfo();
		}
		
		public void SetInfo() {
			
			// Resets the per-animal drag guards and releases the shared gather lock.
			dragSemaphore = 0;
			isDragging = false;
			
			StaticObjects.Instance.LivestockGatherLock = false;
			
			// 이동 처리
			transform.position = GetPosition();
			
			// UpdateNeighbors
			Cage cageObj = GetCage();
			if (null != cageObj) cageObj.UpdateNeighbors();
			
			// 상태 처리 
			if (User.Instance.IsVisiting) {
				StopAllCoroutines(); 	// WalkAround를 종료하기 위하여
				
				ItemData itemData;
				// A visitor's view works out the state once from timestamps, without a running
				// countdown. Example: ProductionTime 600, ProducingAt 1000 and now 1250 give
				// elapsed 250 and remainTime 350, so InProgress; from now 1600 on it is Complete.
				if (Model.Producing.Count == 0 ||
					ConstData.Instance.Item.TryGetValue(Model.Producing[0], out itemData) == false) {
					State = FacilityState.Idle;
				} else {
					long now = Timer.GetTimestamp();
					int elapsed = (int)(now - Model.ProducingAt);		// 지난 시간   
					remainTime = itemData.ProductionTime - elapsed;		// 남은 시간 = 생산시간 - (현 타임 스탬프 - 저장된 타임 스탬프);
				
					State = (remainTime > 0) ? FacilityState.InProgress : FacilityState.Complete;
				}
			} else {
				// On the owner's own farm, the Producing coroutine picks Idle or InProgress and
				// keeps counting down.
				StartCoroutine(CoroutineProducing);
			}
		
		}
		
		protected void OnClick() {
			// The click is dropped while a purchase is pending or in edit mode, before the sound
			// plays; tutorial blocking and visiting end it after the sound.
			if (waitServerBuy) return;

			if (Farm.Instance.EditModeMgr.IsOnEditMode()) return;

			PlaySoundByClick();
			
			if(Tutorial.Tutorial.Instance.IsEnable(this) == false) return;
			
			if (User.Instance.IsVisiting) return;
			
			
			// Starts a feeding session, so the next ProduceCoroutine reloads the feed count from
			// the inventory.
			StaticObjects.Instance.FirstProduce = true;
			
			Cage cageObj = GetCage();
			if (null != cageObj) {
				// A successful gather ends the click; otherwise the cage's feed menu and the
				// progress popup open.
				if (cageObj.Gather())
				{	
					return;
				}
				cageObj.ShowMenu(true);
			}
			
			ShowProgress();
		}
		
        /// <summary>
        /// Only an unowned animal that is being placed can land. Returns true when a purchase has
        /// been started, not when it has finished. Each refusal after the first check destroys the
        /// object.
        /// </summary>
        public override bool Land()
        {
			if (IsFloating == false 
				|| HasOwnerShip == true)
			{
				return false;
			}

			IsPressed = false;
			IsFloating = false;
			IsDragging = false;
			bool success = true;
            
			int col, row;
			Coordinate.GetIndexByScreenPoint(Input.mousePosition, out col, out row);
            
			string cageId;
			User.Instance.GetFacilityAt(col, row, out cageId);
            
			bool landable = false;
			Cage owner = null;
			if (string.IsNullOrEmpty(cageId) == false) {
				owner = Farm.Instance.Terrain.Facilities[cageId] as Cage;
				if (null != owner) {
					landable = owner.IsLandable(this);
				}
			}
            
			// Clears the drag tint in the way the current display mode needs: translucent, batched
			// original materials, or plain white.
			if (null != color) {
				if (Farm.Instance.EditModeMgr.IsOnTranslucenceMode() && EditModeBase.IsTranslucenceType(Data)) {
					ChangeToTranslucence();
				} else if (BatchObjectManager.Instance.IsDynamicBatchType(Data.Type)) {
					BatchedColorObject bat = color as BatchedColorObject;
					if (null != bat) {
						bat.Set(Color.white);
						bat.SetRenderersOriginalMaterial();
	}
				} else {
					color.Set(Color.white);
}
			}
			if(!Farm.Instance.EditModeMgr.IsOnMarkingMode())Farm.Instance.HideGrid();
			
			if (false == landable) {
				FloatingMessage.Create(ResultType.NotLandableLivestock, gameObject);
				UnityEngine.Object.Destroy(gameObject);
				return false;
			}

			// StrParams[0] of the animal data names the cage type it belongs to, and IntParams[0]
			// of the cage data is its capacity. Example: capacity 3 with 3 animals already inside
			// refuses the drop.
			if (null != owner && owner.DataId == Data.StrParams[0]) {	// data.StrParams[0] = cage.id
				int max = owner.Data.IntParams[0];
				if(max <= owner.Model.Livestocks.Count) {
					FloatingMessage.Create(L.Get("Text.LivestockFull",true), gameObject);
					UnityEngine.Object.Destroy(gameObject);
					return false;
				}
				// ContinueBuy runs once the purchase is confirmed and CancelBuy once it is
				// refused.
				CommonHelper.TryBuyFacility(DataId, ContinueBuy, CancelBuy);
			} else {
				FloatingMessage.Create(ResultType.NotLandableLivestock, gameObject);
				UnityEngine.Object.Destroy(gameObject);
			    FarmUI.Instance.bottom.SlideUp();
			    success = false;
			}
			return success;
        }
		
		/// <summary>
		/// Finds the cage again from where the object now stands and repeats the landing check,
		/// because this runs only after the confirmation step.
		/// </summary>
		public void ContinueBuy(string dataId) {
			int col, row;
			Coordinate.GetIndexByWorldPoint(transform.position, out col, out row);
			
			string cageId;
			User.Instance.GetFacilityAt(col, row, out cageId);
			
			if(string.IsNullOrEmpty(cageId)) return;
			Facility f = null;
			
			if(!Farm.Instance.Terrain.Facilities.TryGetValue(cageId, out f)) return;
			
			Cage ow = f as Cage;
			if (null == ow) return;
			
			if (!ow.IsLandable(this)) return;
			StartCoroutine(LivestockBuyAsync(ow));
		}
		
		public void CancelBuy(string dataId) {
			UnityEngine.Object.Destroy(gameObject);
		}
		
		protected IEnumerator LivestockBuyAsync(Cage cage) {
			// Blocks clicks and feed drops on this animal. The server callback clears it on a
			// non-error reply, and the end of this method clears it when the tutorial check
			// passes.
			waitServerBuy = true;
			ActionHelper<ResponseObjectId> actionHelper = new ActionHelper<ResponseObjectId>(new LivestockBuyAction(User.Instance.Context, DataId, cage.ObjectId) { GameObject = gameObject }, false, !Tutorial.Tutorial.Instance.IsEnable(null));
			actionHelper.ServerCallback = (response)=>
			{
				if (response.IsError())
				{
					return;
				}
					
				waitServerBuy = false;
				return;
			};
			
			// On success the animal takes its server object id, is registered on the terrain and
			// joins the cage, and the shop bar slides up only while the cage still has room. On
			// failure the farm reconnects.
			yield return actionHelper.StartCoroutine
			(
				response => {
					ObjectId = actionHelper.Response.objectId;
					HasOwnerShip = true;
					
                            Model = User.Instance.Facility[ObjectId];
                            cage.UpdateModel(User.Instance.Facility[cage.ObjectId]);
                            cage.UpdateNeighbors();

                            if (Data.MoveLevel == 0)
                            {
                                transform.position = GetPosition();
                            }

                            Farm.Instance.Terrain.AddFacility(ObjectId, this, Col, Row);
					
					int max = cage.Data.IntParams[0];
					if (max > cage.Model.Livestocks.Count) {
						FarmUI.Instance.bottom.SlideUp();
					}
					
					if (null != unit) {
						unit.OwnerCage = cage;
					}
					if(Farm.Instance.EditModeMgr.IsOnEditMode()){
						Farm.Instance.EditModeMgr.OnAddFacility(this);
					}
                    
					return true;
				},

				response => 
				{
					Farm.Instance.Reconnect();
					return false;
				}
			);
			
			if(!Tutorial.Tutorial.Instance.IsEnable(null))
			{
				waitServerBuy = false;
			}
		}
		
		/// <summary>
		/// An animal has no floating phase of its own; landing happens at the end of Dragging.
		/// </summary>
		protected override IEnumerator Floating() {
			yield return null;
		}
		
		/// <summary>
		/// Moves the animal with the pointer until the button is released, tinting it white over a
		/// cage that accepts it and warning colour elsewhere, then lands it if it is still unowned.
		/// </summary>
		protected override IEnumerator Dragging() {
			IsDragging = true;
			MainCamera.Instance.Hold();
			
			while (IsDragging) {
				if (Input.GetMouseButtonUp(0)) {
					break;
				}
				
				if (null != color) {
					int col, row;
					Coordinate.GetIndexByScreenPoint(Input.mousePosition, out col, out row);
					
					string cageId;
					User.Instance.GetFacilityAt(col, row, out cageId);
					
					bool landable = false;
					if (string.IsNullOrEmpty(cageId) == false) {
						Facility tmp = null;
									Farm.Instance.Terrain.Facilities.TryGetValue(cageId, out tmp);
						if (null != tmp) {
							Cage owner = tmp as Cage;
							if (null != owner) {
								landable = owner.IsLandable(this);
							}
						}
					}

					if (landable) {
						color.Set(Color.white);
					} else {
						color.Set(ColorObject.NotLandableColor);
					}
				}
				
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				// Projects the pointer ray onto the ground plane y = 0. Example: origin y 10 and
				// direction y -0.5 give origin + 20·direction, whose y is 10 - 10 = 0.
				Vector3 xzIntersect = ray.origin - (ray.origin.y / ray.direction.y) * ray.direction;
				transform.position = xzIntersect;
				
				yield return null;
			}

			if (false == HasOwnerShip) {
				Land();
			}
			
			IsDragging = false;
			MainCamera.Instance.Release();
		}
		
		protected virtual IEnumerator Idle() {

			// Waiting for feed shows the hungry animation with the rotation reset.
			unit.PlayAni(StateType.Hungry.ToString());

			transform.eulerAngles = Vector3.zero;

			yield return null;
		}
		
		protected virtual IEnumerator InProgress() {
			// Loops until the State setter stops it. Random.Range(0, 11) gives 0 to 10, so a walk
			// is chosen about one time in eleven and never while the cage moves. Otherwise it
			// plays Idle1 or Idle2 facing a random side for 2 to 5 seconds.
			isInProgress = true;
			while (true) {
				int motion = UnityEngine.Random.Range(0, 11);
				if (motion > 0 || isDragging) {
					int idleAniType = UnityEngine.Random.Range(1, 3);
					StateType aniType = StateType.Idle1;
					if (idleAniType == 1) {
						aniType = StateType.Idle1;
					}
					else {
						aniType = StateType.Idle2;
					}
					unit.SetAniDir(Convert.ToBoolean(UnityEngine.Random.Range(0, 2)));
					unit.PlayAni(aniType.ToString());
					unit.weight = 10f;
					yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 5f));
				}
				else {
					unit.PlayAni(StateType.Walk.ToString());
					unit.weight = UnityEngine.Random.Range(1f, 5f);
					yield return null;
					
					// A walk ends when Move reports arrival, when the cage starts moving, or after
					// 500 frames, so an unreachable target cannot hold the loop.
					int count = 0;
					var target = GetPosition();
					unit.SetAniDir(target);
					while (true == unit.Move(target)) {
						count++;
						if (isDragging) {
							break;
						}
						if (count > 500) {
							break;
						}
						yield return null;
					}
				}
			}
		}
		
		protected virtual IEnumerator Complete() {
			// A finished animal keeps wandering, and isInProgress prevents a second loop from
			// starting.
			if (false == isInProgress) {
				StartCoroutine(InProgress());
			}
			yield return null;
		}

		protected virtual Vector3 GetPosition() {
			Cage cage = GetCage();
			// Without a cage, the animal is parked below ground at y = -3.
			if (null == cage) {
				return new Vector3(0, -3f, 0);
			}
			return cage.GetMovePosition();
		}

		protected void OnMenuDragOver(string itemId) {
			if (waitServerBuy) {
				return;
			}

			FloatingMenu floatingMenu = FloatingUI.Instance.menu;
			// A drop counts only for the menu opened on this animal's cage or on this animal
			// itself, and only while the animal is idle.
			if (!floatingMenu.GetTargetId().Equals(Model.Cage) && !floatingMenu.IsTarget(ObjectId)) {
				return;
			}
			
			// 중복 생산하는 것 방지
			if (dragSemaphore > 0)
				return;

			// The count drops back as soon as Produce has started its coroutine; ProduceCoroutine
			// raises it again for the length of the server request.
			dragSemaphore++;
			
			if (State == FacilityState.Idle) {
				Produce(itemId);
			}
			
			dragSemaphore--;
		}
		
		public void ShowProgress() {
			// The popup takes one of three forms: hungry with no production, a full bar when
			// complete, or a bar that Producing fills each frame. The instant-complete button is
			// wired only when no produce request is pending.
			if(Tutorial.Tutorial.Instance.IsEnable(null) == false) return;
			
			HasFloatingUI = true;
			
            FloatingProgress progressUI = FloatingUI.Instance.progress;
			
			if (Model.Producing.Count == 0) {
                progressUI.Value = 0f;
				progressUI.Show(gameObject, L.Facility(DataId));
                progressUI.labelTime.text = L.Get("Hungry",true);
			} else {
				string itemId = Model.Producing[0];
                ItemData itemData;
                if (!ConstData.Instance.Item.TryGetValue(itemId, out itemData)) return;
                progressUI.Show(gameObject, L.Item(itemId));
				
				if (State == FacilityState.Complete) {
                    progressUI.Value = 1f;
                    progressUI.labelTime.text = L.Get("Complete",true);
				} else {
					progressUI.Value = 0f;
                    progressUI.Time = itemData.ProductionTime;
                    if(0 >= dragSemaphore)
                    	progressUI.OnInstantComplete = new EventDelegate(OnInstantComplete);
				}
			}
			
            progressUI.SetInterruptCallback(StopProgress);
		}
		
		protected void OnInstantComplete() {
			StartCoroutine(OnInstantCompleteAsync());
		}
		
		protected IEnumerator OnInstantCompleteAsync() {
			if (Model.Producing.Count == 0) {
				yield break;
			}

			string itemId = Model.Producing[0];
            ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(itemId, out itemData)) yield break;

            long now = Timer.GetTimestamp();
            int elapsed = (int)(now - Model.ProducingAt);		// 지난 시간
            int remains = itemData.ProductionTime - elapsed;	// 남은 시간 = 생산시간 - (현 타임 스탬프 - 저장된 타임 스탬프);
			
			// The remaining seconds are priced in cash, using the same timestamp arithmetic as
			// Producing.
			int cash = Calculator.TimeToCashValue(remains);

			// With double-click confirmation on, the first press only shows an alert and sets the
			// flag, and the next press goes ahead. The shop redirect and both server outcomes
			// reset the flag.
			if(cash > 0 && GameSettings.IsDoubleClickToUseCash && !FarmUI.Instance.IsCashUsageAlerted)
			{
				FloatingMessage.Create(L.Get("BuyAlert",true), FloatingUI.Instance.progress.btnComplete.gameObject);
				FarmUI.Instance.IsCashUsageAlerted = true;
				yield break;
			}

			if (!User.Instance.CheckCurrency("10200000", cash)) {
				CashShopUI.OpenCashShop(null, "livestock_instant_complete");
				FarmUI.Instance.IsCashUsageAlerted = false;
				yield break;
			}

			ActionHelper<ResponseBase> actionHelper = new ActionHelper<ResponseBase>(new LivestockInstanceCompleteAction(User.Instance.Context, ObjectId, remains) { GameObject = gameObject }, false, false);
			yield return actionHelper.StartCoroutine
			( 
				response => {
					FarmUI.Instance.IsCashUsageAlerted = false;
					if (Farm.Instance.Terrain.Facilities.ContainsKey(Model.Cage)) {	// server error로 cage가 없을 수 있다. 따라서 체크.
						// After success the model is refreshed and the state set to Complete;
						// reopening the popup switches it to its Complete form.
						Model = User.Instance.Facility[ObjectId];
						State = FacilityState.Complete;
                        Facility f = Farm.Instance.Terrain.Facilities[Model.Cage];
                        Cage cage = f.GetComponent<Cage>();
                        cage.ShowMenu(true);

                        if (HasFloatingUI)
                        {
                            HasFloatingUI = false;
                            FloatingUI.Instance.progress.Hide();
                            ShowProgress();
                        }
						LocalPushNotification.RemoveProductionComplete(ObjectId);
					}
					return true;
				},
				response => {
					FarmUI.Instance.IsCashUsageAlerted = false;
					return false;
				}
			);
		}
		
		protected void StopProgress() {
			// Interrupt callback of the progress popup; it hides the popup only when this animal
			// opened it.
			if (false == HasFloatingUI) {
				return;
			}

            HasFloatingUI = false;
            FloatingUI.Instance.progress.Hide();
		}

		protected void Produce(string menuId) {
			StartCoroutine(ProduceCoroutine(menuId));
		}
		
		private IEnumerator ProduceCoroutine(string menuId) {
			// The shared produce lock lets one animal at a time check and spend feed. It is
			// released on every early exit and before the server call, so other animals do not
			// wait on the network.
			while (StaticObjects.Instance.LivestockProduceLock) {
				yield return null;
			}
			StaticObjects.Instance.LivestockProduceLock = true;
			
			if (Model.Producing.Count > 0) {
				StaticObjects.Instance.LivestockProduceLock = false;
				yield break;
			}
			
			if (null == itemData || itemData.FacilityId != DataId) {
                itemData = ConstData.Instance.Item.Find(x => x.FacilityId == DataId);
            }

			// Only a recipe whose first material is the dropped item can start.
			if (null == itemData || null == itemData.Materials || itemData.Materials.Count <= 0 || menuId != itemData.Materials[0].DataId) {
				StaticObjects.Instance.LivestockProduceLock = false;
				yield break;
			}
			
			string itemId = itemData.Id;
			
			// 보유재료 체크는 젤리 생산이 제일 처음 생산될 때만 체크 하도록 수정
			if (StaticObjects.Instance.FirstProduce) {
				//보유재료 체크
				StaticObjects.Instance.FieldLivestockUsingCount = User.Instance.GetItemCount(menuId);
			}
			
			// OnClick sets FirstProduce, so the first feed of a session reads the inventory and
			// later feeds only lower this shared count. Example: 3 feed gives counts 2, 1, 0 for
			// three animals, and a fourth is refused without another inventory read.
			int spendCount = 1;
			if(!CheckSpendMaterials(menuId, spendCount)) {
				StaticObjects.Instance.LivestockProduceLock = false;
				yield break;
			}
			
			StaticObjects.Instance.FieldLivestockUsingCount -= spendCount;
			StaticObjects.Instance.FirstProduce = false;
			
			// Held until the server replies, which keeps further drops and the instant-complete
			// button away from this animal.
			dragSemaphore++;
			FloatingUI.Instance.tooltip.Hide();
			DropItem.SpendMaterials(itemData.Materials, gameObject);
			// Switches to the wandering InProgress loop at once, before the server has answered.
			State = FacilityState.InProgress;
			
			if (string.IsNullOrEmpty(menuId) == false) {
				FloatingUI.Instance.menu.DecreaseItem(menuId);
			}
			
			SetPriority();

			StaticObjects.Instance.LivestockProduceLock = false;

			SoundManager.Instance.PlaySound("feed_feed.ogg", SoundType.E_EFFECT_TYPE);

			// On success the countdown starts and, when the setting is on, a local completion
			// notification is scheduled.
			ActionHelper<ResponseBase> actionHelper = new ActionHelper<ResponseBase>(new LivestockProduceAction(User.Instance.Context, ObjectId, itemId) { GameObject = Farm.Instance.gameObject }, false, !Tutorial.Tutorial.Instance.IsEnable(null));
			yield return actionHelper.StartCoroutine
			(
				response => {
					dragSemaphore--;
					
					if (HasFloatingUI && State == FacilityState.InProgress) {
                        FloatingUI.Instance.progress.OnInstantComplete = new EventDelegate(OnInstantComplete);
					}
					StartCoroutine(CoroutineProducing);
					
					if (GameSettings.IsNoticeLivestock) {
						LocalPushNotification.ScheduleProductionComplete(itemId, ObjectId);
					}
					
					return true;
				}
			);
		}
		
		private bool CheckSpendMaterials(string menuId, int spendCount) {
			
			// Passes when the session count covers the spend. Otherwise it closes the menu and
			// tooltip, and on a session's first feed offers to buy feed, with Produce as the
			// retry.
			int usingCount = StaticObjects.Instance.FieldLivestockUsingCount;

			if (usingCount >= spendCount) {
				return true;
			}
			else {
				FloatingUI.Instance.menu.Hide();
				FloatingUI.Instance.tooltip.Hide();
			}
			
			if (StaticObjects.Instance.FirstProduce) {
		    		BuyResourceUI buyItemUIScreen = UIManager.Instance.Open<BuyResourceUI>();
					if(null != buyItemUIScreen)
					{
						buyItemUIScreen.SetInfo(menuId, Produce);
						buyItemUIScreen.Show(menuId, spendCount, "livestock_produce");
				}
			}
			return false;
		}
		
		protected IEnumerator Producing() {
			ItemData itemData;
			// Counts down from the model's ProducingAt timestamp every frame. Example:
			// ProductionTime 600 and remainTime 150 put the bar at 1 - 150/600 = 0.75.
			if (Model.Producing.Count == 0 || false == ConstData.Instance.Item.TryGetValue(Model.Producing[0], out itemData)) {
				State = FacilityState.Idle;
				yield break;
			}
			State = FacilityState.InProgress;
			yield return null;
			
			while (true) {
				long now = Timer.GetTimestamp();
				int elapsed = (int)(now - Model.ProducingAt);		// 지난 시간   
				remainTime = itemData.ProductionTime - elapsed;		// 남은 시간 = 생산시간 - (현 타임 스탬프 - 저장된 타임 스탬프);

				if (HasFloatingUI) {
                    FloatingProgress progressUI = FloatingUI.Instance.progress;
                    progressUI.Value = 1 - (float)remainTime / (float)itemData.ProductionTime;
                    progressUI.Time = remainTime;
				}

				if (remainTime <= 0) {
					ProduceComplete();
					yield break;
				}
				
				yield return null;
			}
		}

		protected void ProduceComplete() {
			// Reopening the popup swaps it to its Complete form; the cage's product list is
			// refreshed as well.
			State = FacilityState.Complete;
			if (HasFloatingUI) {
				HasFloatingUI = false;
                FloatingUI.Instance.progress.Hide();
				ShowProgress();
			}

			Cage cageObj = GetCage();
			if (null != cageObj) {
				cageObj.UpdateProductList();
			}
		}

		public void Gather() {
			StartCoroutine(GatherCoroutine());
		}
		
		IEnumerator GatherCoroutine()
		{
			// Gathering has its own shared lock, released before the server request.
			while (StaticObjects.Instance.LivestockGatherLock)
				yield return null;
				
			StaticObjects.Instance.LivestockGatherLock = true;
			
			Cage cage = GetCage();
			if (null == cage || Model.Producing.Count <= 0) {
				StaticObjects.Instance.LivestockGatherLock = false;
				yield break;
			}
			
			if (HasFloatingUI) { // 상세팝업
                FloatingUI.Instance.progress.Hide();
			}

			string itemId = Model.Producing[0];
            ItemData itemData;
            if (ConstData.Instance.Item.TryGetValue(itemId, out itemData) == false) {
				StaticObjects.Instance.LivestockGatherLock = false;
                yield break;
			}

			//====================
			// warehouse 있는지 확인
			//===========================
			string capacityFullWarehouseId = string.Empty;
            // A full warehouse first shows the expansion screen once, then a full-storage message
            // at most every two seconds.
            if (User.Instance.CheckEarnItem(itemId, 1, out capacityFullWarehouseId) == false) {
				if (cage.ShowStorageUI) {
					CommonHelper.ShowStorageExpansion(capacityFullWarehouseId);
					cage.ShowStorageUI = false;
				}
				else if(Time.time - cage.MsgTime > 2f){
					cage.ShowMsg = true;
					cage.MsgTime = Time.time;
					FloatingMessage.Create(ResultType.FullStorage, cage.gameObject);

					
				}
				StaticObjects.Instance.LivestockGatherLock = false;
                yield break;
            }
			
            // The state and the cage display change before the server answers; the reply only
            // refreshes the product list again.
            State = FacilityState.Idle;
            SetPriority();

            Effect.UIEffect.Create("FactoryGather", cage.plate.gameObject);
            cage.UpdateProductList();
			LocalPushNotification.RemoveProductionComplete(ObjectId);
			StaticObjects.Instance.LivestockGatherLock = false;
			
			ActionHelper<ResponseBase> actionHelper = new ActionHelper<ResponseBase>(new LivestockGatherAction(User.Instance.Context, ObjectId) { GameObject = gameObject }, false, !Tutorial.Tutorial.Instance.IsEnable(null));
			yield return actionHelper.StartCoroutine
			(
				response => {
					cage.UpdateProductList();
                        return true;
				}
			);
		}
		
		public void PauseWalk() {
			// While the cage moves, the animal keeps its offset from the cage; after ResumeWalk it
			// is moved to a landable spot if its current one is refused.
			isDragging = true;
			StartCoroutine(FollowCage());
		}
		
		protected IEnumerator FollowCage() {
			Cage cage = GetCage();
			// The offset is taken once, when following starts.
			Vector3 diffPos = transform.position - cage.transform.position;
			while (isDragging) {
				yield return new WaitForEndOfFrame();
				transform.position = cage.transform.position + diffPos;
			}
			LandAtPossiblePosition(cage);
		}
		
		public void ResumeWalk() {
			isDragging = false;
		}
		
		public int GetRemainTime() {
			return remainTime;
		}
		
		public Cage GetCage() {
			// Returns null when the model has no cage id or that cage is not on the terrain.
			if (string.IsNullOrEmpty(Model.Cage)) {
				return null;
			}
			
			if (Farm.Instance.Terrain.Facilities.ContainsKey(Model.Cage) == false) {
				return null;
			}
			
			return Farm.Instance.Terrain.Facilities[Model.Cage] as Cage;
		}
		
		//울타리를 그림에 따라 체크해서 가능할 경우 위치 이동시켜주기.
		public void LandAtPossiblePosition(Cage cage) {
			// A spot the cage already accepts is kept. A Vector3.zero from GetLandablePosition
			// means none was found, and the animal stays where it is.
			if(cage.IsLandable(this)) return;
			
			Vector3 pos = cage.GetLandablePosition(this);
			if(pos == Vector3.zero) return;
			
			transform.position = pos;
		}
	}
}
