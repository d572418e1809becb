/*
 * Drives one fruit tree or bush on the farm. It swaps the "tree" and "fruit" child objects by
 * state and runs a per-frame production timer. It also sends server actions to buy, place, gather,
 * destroy, request help for and revive the tree. Awake finds the children and records the default
 * collider, then SetInfo (from Start, or called again to refresh) resolves the state and starts
 * the Producing coroutine by name. Model.Level rises with each gather; at the max level the tree
 * becomes Disabled and can only be removed with an item or revived by a visiting friend, which
 * lowers Level again. Server replies come back through ActionHelper success and failure callbacks,
 * which reload Model from User.Instance.Facility.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Melvator;
using Melvator.Data;
using Melvator.GameAction.Facility;
using Melvator.GameAction.FruitTree;
using Melvator.GameAction.Friend;
using Melvator.GameAction.Livestock;
using Melvator.Model;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.UnityUtils;
using Melvator.Public.Net;
using Melvator.Action;
using Melvator.Sound;
using Melvator.Tutorial;
using Melvator.Struct;


namespace Melvator.Farm
{
	public class FruitTree : Facility
	{
		/// <summary>
		/// Unity can stop a coroutine by name only if it was started with the same string, so
		/// Producing must always be started through this constant for the StopCoroutine call in
		/// SetInfo to reach it.
		/// </summary>
		private const string CoroutineProducing = "Producing";

		/// <summary>
		/// Although public, tree and fruit are overwritten in Awake by the children named "tree"
		/// and "fruit".
		/// </summary>
		public GameObject tree;
		public GameObject fruit;
		/// <summary>
		/// Child shown only during the removal animation; every State assignment hides it.
		/// </summary>
		private GameObject destroy;
		/// <summary>
		/// The spawned help effect; SetInfo and OnMenuDragOver treat null, or inactive, as no
		/// effect shown.
		/// </summary>
		private GameObject helpObject;

		private BoxCollider boxCollider;
		/// <summary>
		/// Size and center of the root collider as first found, restored when the visible child has
		/// no BoxCollider of its own.
		/// </summary>
		private Vector3 colliderSize;
		private Vector3 colliderCenter;

		/// <summary>
		/// Set while a help request from a visitor is in flight, so repeated clicks do not send it
		/// twice.
		/// </summary>
		private bool isReviving = false;

		public TreeGroup TreeGroup;

		/// <summary>
		/// Item id of the basket that gathers ripe fruit when dragged onto the tree.
		/// </summary>
		private readonly string basketId = "6101";

		private readonly string Ripen = "Ripen";


        /// <summary>
        /// The getter reads the state from the model. The setter never stores the value; it only
        /// updates visuals and the collider, so State may read differently after an assignment.
        /// </summary>
        public FacilityState State
        {
            get
            {
                return Model.GetFruitTreeState();
            }

            set
            {
                if (tree != null)
                {
                    // Tree and fruit are mutually exclusive: the tree shows for every state except
                    // Complete, and the fruit shows only for Complete.
                    tree.SetActive(value != FacilityState.Complete);
                    if (value != FacilityState.Complete)
                    {
                        // The root collider takes the shape of whichever child is visible, so taps
                        // hit that child's outline.
                        BoxCollider col = tree.GetComponent<BoxCollider>();
                        if (col != null)
                        {
                            boxCollider.size = col.size;
                            boxCollider.center = col.center;
                        }
                        else
                        {
                            boxCollider.size = colliderSize;
                            boxCollider.center = colliderCenter;
                        }
                    }
                }

                if (fruit != null)
                {
                    fruit.SetActive(value == FacilityState.Complete);

                    if (value == FacilityState.Complete)
                    {
                        BoxCollider col = fruit.GetComponent<BoxCollider>();
                        if (col != null)
                        {
                            boxCollider.size = col.size;
                            boxCollider.center = col.center;
                        }
                        else
                        {
                            boxCollider.size = colliderSize;
                            boxCollider.center = colliderCenter;
                        }

                        Animator ani = fruit.GetComponent<Animator>();

                        if (null != ani)
                        {
                            ani.Play(Ripen);
                        }

                        // Dynamic-batch types go back to their normal color; other types refresh
                        // their renderer list now that the fruit object has just been enabled.
                        if (BatchObjectManager.Instance.IsDynamicBatchType(Data.Type))
                        {
                            ChangeNormalColor();
                        }
                        else if (null != color)
                        {
                            color.FindRenderers();
                        }

                        SetFruits();
                    }
                }

                if (destroy != null)
                {
                    destroy.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Shows one fruit object per entry in Model.Producing. For example, 5 fruit objects and 3
        /// producing entries leave the first 3 active and the last 2 hidden. Nothing changes while
        /// visiting, or when the fruit has no FruitTreeSlot or an empty list.
        /// </summary>
        void SetFruits()
        {
            if (User.Instance.IsVisiting) return;
            if (State != FacilityState.Complete) return;

            FruitTreeSlot slot = fruit.GetComponent<FruitTreeSlot>();
            if (slot == null) return;

            List<GameObject> fruits = slot.Fruits;
            if (fruits == null || fruits.Count <= 0) return;

            for (int i = 0; i < fruits.Count; ++i)
            {
                fruits[i].SetActive(i < Model.Producing.Count);
            }
        }

        void Awake()
		{
			int count = transform.childCount;

			// Makes sure a BoxCollider exists, because the State setter writes to it
			// unconditionally.
			boxCollider = GetComponent<BoxCollider>();

			if (boxCollider == null)
			{
				boxCollider = gameObject.AddComponent<BoxCollider>();
			}

			colliderSize = boxCollider.size;
			colliderCenter = boxCollider.center;

			// Children are matched by exact name; fruit and destroy start hidden until a state
			// change shows them.
			for (int i = 0; i < count; i++)
			{
				Transform t = transform.GetChild(i);

				if (t.name.Equals("tree"))
				{
					tree = t.gameObject;
				}
				else if (t.name.Equals("fruit"))
				{
					fruit = t.gameObject;
					fruit.SetActive(false);
				}
				else if (t.name.Equals("destroy"))
				{
					destroy = t.gameObject;
					destroy.SetActive(false);
				}
			}
		}

		void Start()
		{
			SetInfo();
		}

		/// <summary>
		/// Resets revive state and stops any running Producing coroutine, so calling this again
		/// never leaves two timers running.
		/// </summary>
		public void SetInfo()
		{
			isReviving = false;

			if (Model.Level >= Model.GetFruitTreeMaxLevel())
			{
				State = FacilityState.Disabled;
			}

			StopCoroutine(CoroutineProducing);

			List<UserHelpRequestInfo> receivedHelpRequests = null;

			// While visiting, no timer runs and the state is computed once from the timestamp. For
			// example, ProductionTime 3600 with production started 1000 seconds ago gives remains
			// 2600, so InProgress.
			if (User.Instance.IsVisiting)
			{
                if (Model.Producing.Count > 0)
                {
                    ItemData data;
                    if (ConstData.Instance.Item.TryGetValue(Model.Producing[0], out data))
                    {
                        long now = Timer.GetTimestamp();
                        int elapsed = (int)(now - Model.ProducingAt);
                        int remains = data.ProductionTime - elapsed;

                        State = remains > 0 ? FacilityState.InProgress : FacilityState.Complete;
                    }
                }

                receivedHelpRequests = User.Instance.VisitingUserReceivedHelpRequest;

				// Visibility here follows the State getter, that is the model, rather than the
				// value just assigned.
				if (fruit != null)
				{
					fruit.SetActive(State == FacilityState.Complete);
				}
				if (tree != null)
				{
					tree.SetActive(State != FacilityState.Complete);
				}
			}
			else
			{
				// On the user's own farm, the indicator and the live production timer are set up
				// instead.
				SetIndicator();

				StartCoroutine(CoroutineProducing);

				receivedHelpRequests = User.Instance.ReceivedHelpRequests;

			}

			// Spawns the help effect once when an unanswered tree help request (no helper UserId
			// yet) exists for this object.
			if (helpObject == null && receivedHelpRequests != null &&
				receivedHelpRequests.Find(x => x.HelpRequestType == HelpRequestType.Tree
					&& x.HelpParamValue == ObjectId
					&& string.IsNullOrEmpty(x.UserId)) != null)
			{
				SetHelpMelvator();
			}
		}

		/// <summary>
		/// Creates the help indicator only on the user's own farm. It also needs a tree help
		/// request for this object that a helper has answered, a helper uid in the model, and the
		/// tree at max level. An existing indicator is kept.
		/// </summary>
		public void SetIndicator()
		{
			User user = User.Instance;
			if (user.IsVisiting)
			{
				return;
			}

			if (user.ReceivedHelpRequests == null)
			{
				return;
			}

			UserHelpRequestInfo data = user.ReceivedHelpRequests.Find(x => x.HelpRequestType == HelpRequestType.Tree
				&& x.HelpParamValue == ObjectId);

			if (data == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(data.UserId))
			{
				return;
			}

			if (string.IsNullOrEmpty(Model.HelperUid))
			{
				return;
			}

			if (Model.Level < Model.GetFruitTreeMaxLevel())
			{
				return;
			}

			if (null == Indicator)
			{
                Indicator = HelpRequestIndicator.Create(this, ObjectId);
			}
		}

		/// <summary>
		/// The order of checks matters: a pending purchase blocks everything, edit mode hands the
		/// click to the base class only, and the tap sound plays before the ownership and tutorial
		/// checks.
		/// </summary>
		void OnClick()
		{
			if (waitServerBuy)
			{
				return;
			}

            if (Farm.Instance.EditModeMgr.IsOnEditMode())
			{
				base.OnClick();
				return;
			}

			PlaySoundFruitTree();

			if (!Farm.Instance.user.Facility.ContainsKey(ObjectId))
			{
				return;
			}

			if (!Tutorial.Tutorial.Instance.IsEnable(this))
			{
				return;
			}

			base.OnClick();

			// On a friend's farm, the only click action is reviving a tree whose help request
			// nobody has answered yet.
			if (User.Instance.IsVisiting)
			{
				if (User.Instance.VisitingUserReceivedHelpRequest != null)
				{
					UserHelpRequestInfo data = User.Instance.VisitingUserReceivedHelpRequest.Find(
						x => x.HelpRequestType == HelpRequestType.Tree
						&& x.HelpParamValue == ObjectId);

					if (data != null && string.IsNullOrEmpty(data.UserId))
					{
						StartCoroutine(Revive());
					}
				}

				return;
			}

			if (IsFloating)
			{
				return;
			}

			// Once a helper has answered this tree's request, clicks on a max-level tree do
			// nothing.
			if (Model.Level >= Model.GetFruitTreeMaxLevel() && User.Instance.ReceivedHelpRequests != null)
			{
				UserHelpRequestInfo data = User.Instance.ReceivedHelpRequests.Find(
					x => x.HelpRequestType == HelpRequestType.Tree
					&& x.HelpParamValue == ObjectId);

				if (data != null && !string.IsNullOrEmpty(data.UserId))
				{
					return;
				}
			}

			// Ripe or exhausted trees open the item menu; any other state shows the progress bar.
			switch (State)
			{
				case FacilityState.Complete:
				case FacilityState.Disabled:
					ShowMenu();
					break;

				default:
					ShowProgress();
					break;
			}
		}

		/// <summary>
		/// Removes the local tree help request before sending the revive action, so the request is
		/// gone even if the server call fails. On success it reloads Model and upgrades the
		/// facility. The callback, which may be null, receives true on success and false on
		/// failure.
		/// </summary>
		public IEnumerator ReviveHelpedTree(Action<bool> callback)
		{
			if (User.Instance.ReceivedHelpRequests != null)
			{
				UserHelpRequestInfo helpInfo = User.Instance.ReceivedHelpRequests.Find(
					x => x.HelpRequestType == HelpRequestType.Tree
					&& x.HelpParamValue == ObjectId);

				if (helpInfo != null)
				{
					User.Instance.ReceivedHelpRequests.Remove(helpInfo);
				}
			}

			FruitTreeReviveAction action = new FruitTreeReviveAction(User.Instance.Context, ObjectId);
			action.GameObject = gameObject;

			var loader = new ActionHelper<ResponseBase>(action);

            yield return loader.StartCoroutine(
                (ResponseBase response) =>
                {
                    Model = User.Instance.Facility[ObjectId];
                    Farm.Instance.UpgradeFacility(ObjectId);
                    if (callback != null)
                        callback(true);
                    return true;
                },
                (ResponseBase response) =>
                {
                    if (callback != null)
                        callback(false);
                    return false;
                }
            );
        }

		/// <summary>
		/// Sent by a visitor to help a friend's exhausted tree. It only proceeds for a Disabled
		/// tree at max level that has not yet received help.
		/// </summary>
		private IEnumerator Revive()
		{
			if (isReviving)
			{
				yield break;
			}
			isReviving = true;

			if (State != FacilityState.Disabled || Model.Level < Model.GetFruitTreeMaxLevel() || Model.HelpReceived > 0)
			{
				yield break;
			}

			if (null != helpObject)
			{
				Destroy(helpObject);
			}

			// The friend whose farm is being visited owns the tree and receives the help.
			string friendUserId = User.Instance.CurrentFarmUser.UserId;

			FruitTreeHelpAction action = new FruitTreeHelpAction(User.Instance.Context, friendUserId, ObjectId);
			action.GameObject = gameObject;

			var helper = new ActionHelper<ResponseFruitTreeHelp>(action);

			// WaitNetwork while the request is pending; a Producing coroutine that starts
			// meanwhile waits on it.
			State = FacilityState.WaitNetwork;

			yield return helper.StartCoroutine(
				(ResponseFruitTreeHelp response) =>
				{
					User.Instance.EventEarnCurrency(gameObject, "10900000", 1, true);

                    if(response.GiftCoinList != null)
                        User.Instance.GiftCoinList = response.GiftCoinList;

                    // Marks the request as answered by this user, so later clicks on this tree no
                    // longer reach Revive.
                    UserHelpRequestInfo info = User.Instance.VisitingUserReceivedHelpRequest.Find(
						x => x.HelpRequestType == HelpRequestType.Tree
						&& x.HelpParamValue == ObjectId);

					if (info != null)
					{
						info.UserId = User.Instance.UserId;
					}

					User.Instance.RefreshHelpState(friendUserId);

					FarmUI.Instance.friendState.CheckBtnHelpTreeAvailable();

					// Mirrors the server locally: one level lower takes the tree below max, and
					// the production cycle restarts from now.
					Model.Level--;
					Model.ProducingAt = Timer.GetTimestamp();

					Farm.Instance.UpgradeFacility(ObjectId);
					return true;
				},
				(ResponseFruitTreeHelp response) =>
                {
					// On failure the request is dropped from the visit list and the tree returns
					// to Disabled.
					UserHelpRequestInfo info = User.Instance.VisitingUserReceivedHelpRequest.Find(
						x => x.HelpRequestType == HelpRequestType.Tree
						&& x.HelpParamValue == ObjectId);

					if (info != null)
					{
						User.Instance.VisitingUserReceivedHelpRequest.Remove(info);
					}

					User.Instance.RefreshHelpState(friendUserId);

					FarmUI.Instance.friendState.CheckBtnHelpTreeAvailable();

					State = FacilityState.Disabled;

					switch (response.Result)
					{
						// The tree no longer exists on the server, so the object is hidden and the
						// result counts as handled.
						case ResultType.NotExistsModel:
							{
								AlertUI alert = UIManager.Instance.Open<AlertUI>();
                                if (alert != null)
                                    alert.Show(L.Get("Msg.TreeDestroyed"));
								gameObject.SetActive(false);
								return true;
							}

						// Already helped is treated like success locally (level drop and new
						// cycle) plus an alert; other failure results return false.
						case ResultType.AlreadyHelped:
							{
                                Model.Level--;
                                Model.ProducingAt = Timer.GetTimestamp();

                                Farm.Instance.UpgradeFacility(ObjectId);

								AlertUI alert = UIManager.Instance.Open<AlertUI>();
                                if (alert != null)
                                    alert.Show(L.Get(string.Format("ResultType.{0}", response.Result)));
                                return true;
							}
					}

					return false;
				}
			);

			isReviving = false;
		}

		/// <summary>
		/// Handles a menu item icon dropped onto the tree. ShowMenu targets ObjectId at max level
		/// and DataId otherwise, which matches the IsTarget checks below.
		/// </summary>
		void OnMenuDragOver(string itemId)
		{
			if (!Farm.Instance.user.Facility.ContainsKey(ObjectId))
			{
				return;
			}

			FloatingMenu menu = FloatingUI.Instance.menu;

			if (User.Instance.IsVisiting)
			{
				return;
			}

			if (Model.Level >= Model.GetFruitTreeMaxLevel())
			{
				if (!menu.IsTarget(ObjectId))
				{
					return;
				}

				// Help can be requested only if none has been received and no help effect is
				// visible.
				if (itemId == Define.TreeHelpRequestId
					&& Model.HelpReceived == 0
					&& (null == helpObject || !helpObject.activeSelf))
				{
					StartCoroutine(RequestHelp());
				}
				else if (Data.StrParams != null && Data.StrParams.Count == 1 && Data.StrParams[0] == itemId)
				{
					if (!User.Instance.CheckSpendItem(itemId, 1))
					{
						BuyResourceUI buyResourceUI = UIManager.Instance.Open<BuyResourceUI>();
                        if (buyResourceUI != null)
                        {
                            buyResourceUI.SetInfo(null, Destroy);
                            buyResourceUI.Show(itemId, 1, "FruitTree.Remove");
                        }

						return;
					}

					Destroy(null);
				}
			}
			else if (itemId == basketId)
			{
				if (!menu.IsTarget(DataId))
				{
					return;
				}

				if (State == FacilityState.Complete)
				{
					Gather();
				}
			}
		}

		/// <summary>
		/// Ends a drag. It returns true only when a landing request for an owned tree was started.
		/// </summary>
		public override bool Land()
		{
			if (!IsFloating)
			{
				return false;
			}

			IsPressed = false;
			IsFloating = false;
            IsDragging = false;
			bool afterLand = false;

			ChangeNormalColor();
			Farm.Instance.EditModeMgr.ClearSelectedMarks(this);

			FloatingUI.Instance.building.Hide();

			if (!Farm.Instance.EditModeMgr.IsOnMarkingMode())
			{
				Farm.Instance.HideGrid();
			}

			if (HasOwnerShip)
			{
				if (User.Instance.IsLandable(floatingCol, floatingRow, ColSize, RowSize, ObjectId, Data))
				{
					StartCoroutine(LandAsync());
					afterLand = true;
				}
				else
				{
					// An owned tree that cannot land snaps back to its old cell and rotation.
					floatingCol = Col;
					floatingRow = Row;
					IsRotate = prevRotate;
					transform.position = Coordinate.CalcStructPosition(Col, Row, ColSize, RowSize);
				}
			}
			else
			{
				if (User.Instance.IsLandable(floatingCol, floatingRow, ColSize, RowSize, ObjectId, Data))
				{
					// A new tree from the shop that can land goes through purchase; one that
					// cannot is discarded and the bottom bar returns.
					Util.CommonHelper.TryBuyFacility(DataId, ContinueBuy, CancelBuy);
				}
				else
				{
					Destroy(gameObject);
					FarmUI.Instance.bottom.SlideUp();
				}
			}

			return afterLand;
		}

		private bool IsPlantable(SalesInformationData data)
		{
			return true;
		}

		public void ContinueBuy(string dataId)
		{
			StartCoroutine(FruitTreeBuyAsync());
		}

		public void CancelBuy(string dataId)
		{
			Destroy(gameObject);
		}

		/// <summary>
		/// prevCol and prevRow are captured before SetColRow so the tree can be removed from its
		/// old terrain cell.
		/// </summary>
		private IEnumerator LandAsync()
		{
			bool after = true;
			int prevCol = Col;
			int prevRow = Row;
			// Records whether the terrain already held this tree, which decides between a move and
			// an add in edit mode.
			bool isLanded = Farm.Instance.Terrain.Facilities.ContainsKey(ObjectId) == after;

			FacilityLandAction action = new FacilityLandAction(
				User.Instance.Context,
				ObjectId,
				DataId,
				IsRotate,
				floatingCol,
				floatingRow,
				null);

			action.GameObject = gameObject;

			var helper = new ActionHelper<ResponseBase>(action);

			yield return helper.StartCoroutine(
				delegate (ResponseBase response)
				{
					Model = User.Instance.Facility[ObjectId];
					Farm.Instance.Terrain.RemoveFacility(ObjectId, prevCol, prevRow);
					SetColRow(floatingCol, floatingRow);
					Farm.Instance.Terrain.AddFacility(ObjectId, this, Col, Row);

				    // Rebuilds the tree's existing group after the move, or forms a new one if it
				    // had none.
				    if (TreeGroup != null)
				    {
				        TreeGroupMgr.ReMakeGroup(TreeGroup);
				    }
				    else
				    {
				        TreeGroupMgr.MakeGroup(this);
				    }

				    SoundManager.Instance.PlaySound("situate_object.ogg", Sound.SoundType.E_EFFECT_TYPE);

					EditModeMgr editModeMgr = Farm.Instance.EditModeMgr;
					if (editModeMgr.IsOnEditMode())
					{
						if (isLanded)
						{
							editModeMgr.OnMoveFacility(this);
						}
						else
						{
							editModeMgr.OnAddFacility(this);
						}
					}

					return true;
				}
			);
		}

		/// <summary>
		/// waitServerBuy blocks clicks and defers the instant-complete binding until the server
		/// answers. On an error reply it stays set, and failure calls Farm.Reconnect.
		/// </summary>
		private IEnumerator FruitTreeBuyAsync()
		{
			Tutorial.Tutorial.Instance.CheckFruitTreeTutorial();
			waitServerBuy = true;
			var action = new FruitTreeBuyAction(User.Instance.Context, DataId, IsRotate, floatingCol, floatingRow);

			action.GameObject = gameObject;

			var helper = new ActionHelper<ResponseFacility>(action);

			helper.ServerCallback = (response) =>
			{
				if (response.IsError())
				{
					return;
				}

				waitServerBuy = false;
				if (HasFloatingUI)
				{
					FloatingProgress progress = FloatingUI.Instance.progress;

					// Binds instant complete here because ShowProgress skipped it while the
					// purchase was pending.
					progress.OnInstantComplete = new EventDelegate(OnInstantComplete);
				}
			};

			yield return helper.StartCoroutine(
				delegate (ResponseFacility response)
				{
					SetColRow(floatingCol, floatingRow);

					// The server-issued ObjectId must be set before the Model lookup and terrain
					// registration that use it.
					ObjectId = response.objectId;

					HasOwnerShip = true;
					Model = User.Instance.Facility[ObjectId];

					Farm.Instance.Terrain.AddFacility(ObjectId, this, Col, Row);

					StartCoroutine(CoroutineProducing);

					FarmUI.Instance.bottom.SlideUp();

					TreeGroupMgr.MakeGroup(this);

					EditModeMgr editMgr = Farm.Instance.EditModeMgr;

					// Floor-type data is not reported to the edit mode manager.
					if (editMgr.IsOnEditMode() && !EditModeBase.IsFloorType(Data))
					{
						editMgr.OnAddFacility(this);
					}

					return true;
				},
				(ResponseFacility response) =>
				{
					Farm.Instance.Reconnect();
					return false;
				}
			);
		}

		/// <summary>
		/// Builds the floating menu. A visitor at max level sees only DataId. The owner at max
		/// level sees the removal item plus a help request entry if no help was received or
		/// requested, and otherwise sees the basket.
		/// </summary>
		private void ShowMenu()
		{
			FloatingMenu menu = FloatingUI.Instance.menu;
			List<string> items = new List<string>();

			string id = DataId;

			if (User.Instance.IsVisiting)
			{
				if (Model.Level >= Model.GetFruitTreeMaxLevel())
				{
					items.Add(DataId);
				}
			}
			else
			{
				if (Model.Level >= Model.GetFruitTreeMaxLevel())
				{
					id = ObjectId;
					if (Data.StrParams != null && Data.StrParams.Count == 1)
					{
						items.Add(Data.StrParams[0]);
					}

					if (Model.HelpReceived == 0
						&& User.Instance.ReceivedHelpRequests != null
                        && User.Instance.ReceivedHelpRequests.Find(x => x.HelpRequestType == HelpRequestType.Tree
                            && x.HelpParamValue == ObjectId) == null)
					{
						items.Add(Define.TreeHelpRequestId);
					}
				}
				else
				{
					id = DataId;
					items.Add(basketId);
				}
			}

            // A marker prefab is instantiated at the tree's position each time the menu opens.
            GameObject obj = Assets.Load<GameObject>("facility/Field/fruittreepos.prefab");
            if (null != obj)
            {
                obj = Instantiate(obj) as GameObject;
                obj.gameObject.transform.position = gameObject.transform.position;

            }

            menu.Show(this, id, items); 
        }

		/// <summary>
		/// Shows the progress bar only when a producing item with known ItemData exists; the
		/// Producing loop fills in its value each frame.
		/// </summary>
		public void ShowProgress()
		{
			ItemData data;
            if (Model.Producing == null || Model.Producing.Count <= 0 || !ConstData.Instance.Item.TryGetValue(Model.Producing[0], out data))
			{
				return;
			}

			HasFloatingUI = true;

			FloatingProgress progress = FloatingUI.Instance.progress;

			progress.Show(gameObject, L.Item(Model.Producing[0]));
			progress.SetInterruptCallback(StopProgress);

			if (!waitServerBuy)
			{
				progress.OnInstantComplete = new EventDelegate(OnInstantComplete);
			}
		}

		private void OnInstantComplete()
		{
			StartCoroutine(OnInstantCompleteAsync());
		}

		/// <summary>
		/// Converts the remaining seconds into a cash cost with Calculator.TimeToCashValue.
		/// </summary>
		private IEnumerator OnInstantCompleteAsync()
		{
			ItemData data;
            if (Model.Producing == null || Model.Producing.Count <= 0 || !ConstData.Instance.Item.TryGetValue(Model.Producing[0], out data))
            {
				yield break;
			}

			long now = Timer.GetTimestamp();
			int elapsed = (int)(now - Model.ProducingAt);
			int remains = data.ProductionTime - elapsed;
			int cash = Calculator.TimeToCashValue(remains);

			// With double-click confirmation on, the first tap only shows a warning and sets the
			// alerted flag, so the second tap proceeds.
			if (cash > 0 && GameSettings.IsDoubleClickToUseCash && !FarmUI.Instance.IsCashUsageAlerted)
			{
				FloatingMessage.Create(L.Get("BuyAlert"), FloatingUI.Instance.progress.btnComplete.gameObject);
				FarmUI.Instance.IsCashUsageAlerted = true;

				yield break;
			}

			// If the user lacks that currency amount, the cash shop opens and the warning flag
			// resets.
			if (!User.Instance.CheckCurrency("10200000", cash))
			{
				CashShopUI.OpenCashShop(null,"fruit_tree_instant_complete");
				FarmUI.Instance.IsCashUsageAlerted = false;
				yield break;
			}

			if (HasFloatingUI)
			{
				FloatingUI.Instance.progress.Hide();
				HasFloatingUI = false;
			}

            // Sends the remaining seconds with the instant-complete action; both outcomes clear
            // the warning flag.
            LivestockInstanceCompleteAction action =
				new LivestockInstanceCompleteAction(User.Instance.Context, ObjectId, remains);

			action.GameObject = gameObject;

			var helper = new ActionHelper<ResponseBase>(action);

			yield return helper.StartCoroutine(
				delegate (ResponseBase response)
				{
					FarmUI.Instance.IsCashUsageAlerted = false;
					Model = User.Instance.Facility[ObjectId];

					return true;
				},
				delegate (ResponseBase response)
				{
					FarmUI.Instance.IsCashUsageAlerted = false;
					return false;
				}
			);
		}

		/// <summary>
		/// Interrupt callback of the progress bar; it does nothing if the bar is not owned by this
		/// tree.
		/// </summary>
		private void StopProgress()
		{
			if (!HasFloatingUI)
			{
				return;
			}

			HasFloatingUI = false;
			FloatingUI.Instance.progress.Hide();
		}

		/// <summary>
		/// Runs every frame until the fruit is ripe. It exits at once for a Disabled tree or when
		/// the first producing item has no data.
		/// </summary>
		IEnumerator Producing()
		{
			ItemData data;
			if (Model.Producing.Count == 0 || !ConstData.Instance.Item.TryGetValue(Model.Producing[0], out data))
			{
				yield break;
			}

			if (State == FacilityState.Disabled)
			{
				yield break;
			}

			// Waits out a pending network request before claiming InProgress.
			while (State == FacilityState.WaitNetwork)
			{
				yield return null;
			}

			State = FacilityState.InProgress;

			while (true)
			{
				long now = Timer.GetTimestamp();
				int elapsed = (int)(now - Model.ProducingAt);
				int remains = data.ProductionTime - elapsed;

				if (HasFloatingUI)
				{
					FloatingProgress progress = FloatingUI.Instance.progress;
					// For example, ProductionTime 600 with remains 150 gives a bar value of 0.75
					// and 150 seconds shown.
					progress.Value = 1.0f - (float)remains / (float)data.ProductionTime;
					progress.Time = remains;
				}

				// Ripening sets Complete and rebuilds the tree group.
				if (remains <= 0)
				{
					ProduceComplete();

					TreeGroupMgr.MakeGroup(this);
					yield break;
				}

				yield return null;
			}
		}

		private void ProduceComplete()
		{
			if (HasFloatingUI)
				FloatingUI.Instance.progress.Hide();
			HasFloatingUI = false;

			State = FacilityState.Complete;
		}

		/// <summary>
		/// prevLevel is read before the request so a level increase on the server can be detected.
		/// Only then does the tree restart (InProgress) or become Disabled at max level. SetFruits
		/// runs after either outcome.
		/// </summary>
		void Gather()
		{
			if (State != FacilityState.Complete)
			{
				return;
			}

			if (HasFloatingUI)
			{
				FloatingUI.Instance.progress.Hide();
			}

			FacilityModel model = User.Instance.Facility[ObjectId];
			int prevLevel = model.Level;

			var action = new FruitTreeGatherAction(User.Instance.Context, ObjectId, DataId);
			action.GameObject = gameObject;

			var loader = new ActionHelper<ResponseBase>(action);

			loader.StartCoroutine(
				delegate (ResponseBase response)
				{
					Model = User.Instance.Facility[ObjectId];
					if (prevLevel < Model.Level)
					{
						State = FacilityState.InProgress;
						if (Model.Level >= Model.GetFruitTreeMaxLevel())
						{
							State = FacilityState.Disabled;
						}

						OnGather();
					}
					SetFruits();

					return true;
				}
			);
		}

		/// <summary>
		/// Starts the next cycle on the facility registered in the terrain under this id after the
		/// upgrade, which may be a different component. At exactly max level the coroutine still
		/// starts but exits on Disabled.
		/// </summary>
		private void OnGather()
		{
            Farm.Instance.UpgradeFacility(ObjectId);

            Facility facility = Farm.Instance.Terrain.Facilities[ObjectId];

            Model = facility.Model;

			int maxLevel = Model.GetFruitTreeMaxLevel();

			if (maxLevel < Model.Level)
			{
				return;
			}

			facility.StartCoroutine(CoroutineProducing);
		}

		/// <summary>
		/// Hides floating UI, sends the friend help request and spawns the help effect on success
		/// if none exists.
		/// </summary>
		private IEnumerator RequestHelp()
		{
            FloatingUI fuUi = FloatingUI.Instance;
            fuUi.HideAll();

			FriendHelpRequestAction action = new FriendHelpRequestAction(User.Instance.Context, ObjectId);
			action.GameObject = gameObject;

			var helper = new ActionHelper<ResponseBase>(action);

			yield return helper.StartCoroutine(
				delegate (ResponseBase response)
				{
					if (null == helpObject)
					{
						SetHelpMelvator();
					}

					return true;
				}
			);
		}

		/// <summary>
		/// Applies the same eligibility rule as Revive: Disabled, at max level and no help received
		/// yet.
		/// </summary>
		private void SetHelpMelvator()
		{
			if (State != FacilityState.Disabled ||
				Model.Level < Model.GetFruitTreeMaxLevel() ||
				Model.HelpReceived > 0)
			{
				return;
			}

			Effect.Effect effect = Effect.Effect.Create("HelpMelvator.prefab", transform.position);

			if (null == effect)
			{
				return;
			}

			effect.transform.parent = transform;
			helpObject = effect.gameObject;

			if (destroy != null)
			{
				Transform trans = destroy.gameObject.transform;

				// Places the effect 0.138 above the destroy child's local position, or above the
				// origin without one.
				Vector3 EffectPos = new Vector3(trans.localPosition.x, trans.localPosition.y + 0.138f, trans.localPosition.z);

				effect.transform.localPosition = EffectPos;
			}
			else
			{
				effect.transform.localPosition = new Vector3(0f, 0.138f, 0f);
			}

			RepositionHelpObject();

			WorldHitPriority WHP = gameObject.GetComponent<WorldHitPriority>();
			if(WHP != null)
			{
				WHP.value = 30;
			}
		}

		/// <summary>
		/// Mirrors the effect on x for a rotated tree and gives it a fixed 40° yaw; public so
		/// rotation code can reapply it.
		/// </summary>
		public void RepositionHelpObject()
		{
			if (helpObject == null)
			{
				return;
			}

			Vector3 scale = new Vector3(1.0f, 1.0f, 1.0f);

			scale.x = IsRotate ? -1 : 1;

			helpObject.transform.localScale = scale;
			helpObject.transform.localEulerAngles = new Vector3(0f, 40.0f, 0f);
		}

		/// <summary>
		/// Matches the purchase UI's callback signature; itemId is unused. A null argument binds to
		/// this overload, while GameObject arguments bind to Unity's Object.Destroy.
		/// </summary>
		private void Destroy(string itemId)
		{
			StartCoroutine(DestroyTree());
		}

		/// <summary>
		/// On success, detaches the tree from its group, starts the removal animation and drops any
		/// local tree help request. A NotEnoughItem failure shows an alert and counts as handled.
		/// </summary>
		private IEnumerator DestroyTree()
		{
			if (null != helpObject)
			{
				Destroy(helpObject);
			}

			FloatingUI fuUi = FloatingUI.Instance;
			fuUi.HideAll();

			var action = new FruitTreeDestroyAction(User.Instance.Context, ObjectId, DataId);
			action.GameObject = gameObject;

			var helper = new ActionHelper<ResponseBase>(action);

			yield return helper.StartCoroutine(
				delegate (ResponseBase response)
				{
					TreeGroup oldGroup = TreeGroup;

					if (TreeGroup != null)
					{
						TreeGroup.ChangeMemberComponent(this, null);
					}

					StartCoroutine(DestroyTreeAnimation(response.EarnedLevel, oldGroup));

					User user = User.Instance;

                    if (user.ReceivedHelpRequests != null)
                    {
                        UserHelpRequestInfo helpinfo = user.ReceivedHelpRequests.Find(
                            x => x.HelpRequestType == HelpRequestType.Tree
                            && x.HelpParamValue == ObjectId);

                        if (helpinfo != null)
                        {
                            user.ReceivedHelpRequests.Remove(helpinfo);
                        }
                    }

					return true;
				},
				delegate (ResponseBase response)
				{
					if (helper.Response.Result == ResultType.NotEnoughItem)
					{
						AlertUI alert = UIManager.Instance.Open<AlertUI>();
                        if (alert != null)
                            alert.Show(L.Get(string.Format("ResultType.{0}", helper.Response.Result)));
                        return true;
					}

					return false;
				}
			);
		}

		/// <summary>
		/// Shows the destroy child for 4.5 seconds, then unregisters the tree, regroups its former
		/// group and destroys the object. Object.Destroy takes effect after the current frame, so
		/// the lines after it still run. The first IntParams entry, if any, feeds the experience
		/// event.
		/// </summary>
		IEnumerator DestroyTreeAnimation(int earnedLevel, TreeGroup treegroup)
		{
			if (tree != null)
			{
				tree.SetActive(false);
			}
			if (destroy != null)
			{
				destroy.SetActive(true);
			}

			yield return new WaitForSeconds(4.5f);

			FloatingUI fuUi = FloatingUI.Instance;
			fuUi.HideAll();

			Farm.Instance.Terrain.RemoveFacility(ObjectId, Col, Row);

			if (treegroup != null)
			{
				TreeGroupMgr.ReMakeGroup(treegroup);
			}

			Destroy(gameObject);
			Farm.Instance.RemoveFacilityObject(Model, Data);

			if (Data.IntParams.Count > 0)
			{
				User.Instance.EventEarnExp(gameObject, Data.IntParams[0], earnedLevel);
			}
		}

		/// <summary>
		/// Picks the tap sound by facility type; any other type passes a null sound name.
		/// </summary>
		private void PlaySoundFruitTree()
		{
			string soundtype = null;
			if (Data.Type == FacilityType.FruitTree)
			{
				soundtype = "se116_tap_grape.ogg";
			}
			else if (Data.Type == FacilityType.FruitBush)
			{
				soundtype = "se117_tap_strawberry.ogg";
			}
			SoundManager.Instance.PlaySound(soundtype, Sound.SoundType.E_EFFECT_TYPE);
		}
	}
}
