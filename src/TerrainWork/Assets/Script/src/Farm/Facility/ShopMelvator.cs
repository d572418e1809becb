/*
 * Places a walking melvator unit on the farm as a facility, either bought by dragging it from the
 * shop or installed automatically beside a home facility. Awake attaches and configures the
 * FarmMelvator unit. Start initializes only owned units and is skipped once Install has begun
 * landing. Buying and landing each send a server request; on success the facility joins the
 * terrain, the bottom bar counters update, and SetInfo registers the unit with the melvator
 * manager and builds its indicator. On failure the object is destroyed, and a failed landing also
 * undoes the registrations. The indicator above the unit shows reward, level-up or energy state
 * and is rebuilt whenever that state changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Melvator;
using Melvator.Action;
using Melvator.Farm;
using Melvator.Farm.Unit;
using Melvator.GameAction.Facility;
using Melvator.GameAction.ShopMelvator;
using Melvator.Model;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Tutorial;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.UnityUtils;

public class ShopMelvator : Facility
{
    private const string IndicatorMelvator = "UI/Prefab/UI/MelvatorIndicator.prefab";

    /// <summary>
    /// What the indicator above the unit shows; DecideIndicator picks one, and None shows nothing.
    /// </summary>
    public enum MelvatorIndicatorState
    {
        None,
        NormalReward,
        LevelUp,
        EnergyLack,
    }

    private enum LandState
    {
        None,
        Install,
    }

    /// <summary>
    /// Install marks a pending automatic landing started by Install; LandAsync reads it to update
    /// counters and then resets it to None.
    /// </summary>
    private LandState landState = LandState.None;
    
    private EventDelegate installCallback; // seedConfigShopを経由するので避けて処理する。


    protected FarmMelvator unit;
    /// <summary>
    /// Set by LandAutomatically so that a later Start does not initialize a unit whose landing is
    /// still in progress.
    /// </summary>
    private bool doNotInitialize = false;

    /// <summary>
    /// False from OnClickFinishAction until the reward request answers, with success or failure.
    /// </summary>
    public bool FinishActionDone = true;

    private bool isNormalRewardReady = false;
    public bool IsNormalRewardReady
    {
        // Changing the flag rebuilds or removes the indicator; setting the current value again
        // does nothing. The field is updated before SetIndicator runs, so true yields the
        // NormalReward indicator.
        set
        {
            if (isNormalRewardReady == value)
            {
                return;
            }
            isNormalRewardReady = value;
            if (value)
            {
                this.SetIndicator();
            }
            else
            {
                this.DestroyIndicator();
            }
        }
        get
        {
            return isNormalRewardReady;
        }
    }

    private void SetPriorityMelvator(bool value)
    {
        WorldHitPriority priority = gameObject.GetComponent<WorldHitPriority>();
        if (null != priority)
        {
            priority.value = (value) ? 10 : 4;
        }
    }

    #region MonoBehaviour

    private void Awake()
    {
        //フレンド施設でもインスタンス生成するために移動

        unit = gameObject.AddMissingComponent<FarmMelvator>();
        // The unit's type is parsed from the first child's name, so that name must match a
        // MelvatorType member exactly; Enum.Parse throws otherwise.
        unit.Type = (MelvatorType)Enum.Parse(typeof(MelvatorType), transform.GetChild(0).name);
        unit.Farm = Farm.Instance;
        unit.SetAnimator(GetComponentInChildren<Animator>());
        unit.minMoveDistance = 0.5f;
        unit.radius = 0.6f;
        unit.moveSpeed = 0.45f;
        unit.turnSpeed = 5f;
        // Faces the unit diagonally between back and left.
        transform.rotation = Quaternion.LookRotation(Vector3.back + Vector3.left);
        landState = LandState.None;
    }

    void Start()
    {
        if (doNotInitialize)
        {
            return;
        }

        // Units the user does not own, such as one still being bought, are held waiting and get no
        // SetInfo here.
        unit.ForceWait = !HasOwnerShip;
        if (this.HasOwnerShip)
        {
            this.SetInfo();
        }
    }
    #endregion MonoBehaviour

    public void SetInfo()
    {
        unit.SetInfo();
        this.SetIndicator();

        // Only owned units join the melvator manager, and the Contains check keeps repeated
        // SetInfo calls from adding the unit twice.
        if (this.HasOwnerShip)
        {
            if (!Farm.Instance.MelvatorManager.Contains(unit))
            {
                Farm.Instance.MelvatorManager.AddMelvator(unit);
            }
        }
    }

    /// <summary>
    /// Lands an owned melvator beside the given home facility without dragging; the callback runs
    /// once after a successful landing.
    /// </summary>
    public void Install(string melvatorHomeObjectId, EventDelegate callback)
    {
        landState = LandState.Install;
        installCallback = callback;
        LandAutomatically(melvatorHomeObjectId);
    }


    private void LandAutomatically(string melvatorHomeObjectId)
    {
        doNotInitialize = true;
        // The position is chosen before the unit's landing tile is fixed to Col and Row, so both
        // refer to the chosen tile.
        InitPosition(melvatorHomeObjectId);
        this.unit.IsLandPositionFixed = true;
        this.unit.col = this.Col;
        this.unit.row = this.Row;
        this.IsPressed = false;
        this.IsFloating = false;
        this.IsDragging = false;
        StartCoroutine(LandAsync());
    }
 
    void InitPosition(string melvatorHomeObjectId)
    {
        // 一旦最初のスポーン場所への移動
        Facility melvatorHome;

        // Picks a random walkable tile of the home facility; with 4 tiles, Random.Range(0, 4)
        // gives an index from 0 to 3. An unknown home id leaves the position unchanged.
        if (Farm.Instance.Terrain.Facilities.TryGetValue(melvatorHomeObjectId, out melvatorHome))
        {
            var childs = melvatorHome.GetWalkableColRow();

            int target = UnityEngine.Random.Range(0, childs.Count);

            SetColRow(childs[target].Key, childs[target].Value);
        }
    }

    /// <summary>
    /// Always reports no landing; this facility lands through Buy or Install instead.
    /// </summary>
    public override bool Land()
    {
        return false;
    }

    /// <summary>
    /// Mode.Buy用
    /// フロートしてる間に購入
    /// </summary>
    public void Buy()
    {
        // Buying proceeds only while the unit is floating.
        if (!this.IsFloating)
        {
            return;
        }

        this.IsPressed = false;
        this.IsFloating = false;
        this.IsDragging = false;
        // The grid stays visible in marking mode.
        if (false == Farm.Instance.EditModeMgr.IsOnMarkingMode())
        {
            Farm.Instance.HideGrid();
        }

        int col = 0;
        int row = 0;
        // The tile under the dropped position becomes the unit's fixed landing tile before the
        // walkability check.
        Coordinate.WorldToIndex(transform.position, out col, out row);
        unit.IsLandPositionFixed = true;
        unit.col = col;
        unit.row = row;

        // A drop on a tile the unit cannot walk on shows a message and discards the unbought
        // object.
        if (!Farm.Instance.Terrain.Tiles.IsWalkable(col, row, unit))
        {
            FloatingMessage.Create(L.Get("Msg.NotLandable"));
            GameObject.Destroy(gameObject);
            return;
        }
        // The purchase confirmation continues with ContinueBuy or discards the object through
        // CancelBuy; both ignore the data id passed back.
        CommonHelper.TryBuyFacility(DataId, ContinueBuy, CancelBuy);
    }

    public void ContinueBuy(string dataId)
    {
        StartCoroutine(BuyAsync());
    }

    public void CancelBuy(string dataId)
    {
        GameObject.Destroy(gameObject);
    }

    private IEnumerator BuyAsync()
    {
        ActionHelper<ResponseObjectId> helper = new ActionHelper<ResponseObjectId>(new ShopMelvatorBuyAction(User.Instance.Context, DataId, GameSettings.Locale));
        helper.Action.GameObject = gameObject;

        yield return helper.StartCoroutine((response) =>
        {
            // The object takes the server's object id and ownership before the model lookup, which
            // is keyed by that id.
            ObjectId = response.objectId;
            HasOwnerShip = true;
            Model = User.Instance.Facility[ObjectId];

            //ターゲットに向いてから登録。
            if (false == Farm.Instance.Terrain.Facilities.ContainsKey(ObjectId))
            {
                Farm.Instance.Terrain.AddFacility(ObjectId, this, Col, Row);
            }

            // Only melvator-type data raises the installed count; the DP display is updated with
            // this facility's green points either way.
            if (Data.Type == FacilityType.Melvator)
            {
                FarmUI.Instance.bottom.UpdateInstalledMelvator(1);
            }
            FarmUI.Instance.bottom.UpdateDP(1, Data.GreenPoint);

            // The unit stops waiting, enters the wait state with a love emotion, and is then
            // registered through SetInfo.
            unit.ForceWait = false;
            unit.SetState(FarmMelvator.State.Wait);
            unit.SetEmotion(EmotionType.Love);
            this.SetInfo();
            return true;
        }, (response) =>
        {
            // Any failure discards the object; only the melvator limit gets its own message here.
            GameObject.Destroy(gameObject);

            if (ResultType.MelvatorMaxLimit == response.Result)
            {
                FloatingMessage.Create(L.Get("Limit.Land.Melvator"));
                return true;
            }
            return false;
        });
    }

    private IEnumerator LandAsync()
    {
        // Sends the landing request for the current tile and rotation.
        FacilityLandAction action = new FacilityLandAction(User.Instance.Context, ObjectId, DataId, IsRotate, Col, Row, null);
        ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(action);
        yield return helper.StartCoroutine((response) =>
        {
            Model = User.Instance.Facility[ObjectId];

            if (!Farm.Instance.Terrain.Facilities.ContainsKey(ObjectId))
            {
                Farm.Instance.Terrain.AddFacility(ObjectId, this, Col, Row);
            }

            // Counters, the wait state and the love emotion change only for landings started by
            // Install.
            if (landState == LandState.Install)
            {
                FarmUI.Instance.bottom.UpdateInstalledMelvator(1);
                FarmUI.Instance.bottom.UpdateDP(1, Data.GreenPoint);

                unit.SetState(FarmMelvator.State.Wait);
                unit.SetEmotion(EmotionType.Love);
            }
            landState = LandState.None;

            this.SetInfo();
            // The install callback runs at most once and is cleared afterwards.
            if (installCallback != null)
            {
                installCallback.Execute();
            }
            installCallback = null;
            return true;
        }, (response) =>
        {
            // 誤動作防止のために確実に登録削除。
            if (Farm.Instance.MelvatorManager.Contains(unit))
            {
                // A failed landing undoes each registration before destroying the object, so
                // neither the manager nor the terrain keeps a reference to it.
                Farm.Instance.MelvatorManager.Remove(unit);
            }
            if (Farm.Instance.Terrain.Facilities.ContainsKey(ObjectId))
            {
                Farm.Instance.Terrain.RemoveFacility(ObjectId, Col, Row);
            }
            GameObject.Destroy(gameObject);

            // スポーン移動の際にQltonは存在しているかチェックしないでコルーチンスタートをするとここに入る。
            // 本来は片付け処理しかないのですが。苦し紛れの修正

            if (ResultType.MelvatorMaxLimit == response.Result)
            {
                FloatingMessage.Create(L.Get("Limit.Land.Melvator"));
                return true;
            }
            else if (ResultType.NotEnoughGreenPoint == response.Result)
            {
                // Too few green points opens the DP confirmation dialog for this data id.
                Melvator.UI.small.DPConfirmUI ui = UIManager.Instance.Open<Melvator.UI.small.DPConfirmUI>();
                if (null != ui)
                {
                    ui.Init(DataId);
                }
                return true;
            }
            return false;
        });
    }

    public void OnClick()
    {
        // Clicks are ignored in edit mode, while a reward is ready (compared by state name), and
        // while visiting.
        if (Farm.Instance.EditModeMgr.IsOnEditMode() || unit.currentState == FarmMelvator.State.RewardReady.ToString()
            || User.Instance.IsVisiting)
        {
            return;
        }
        //カメラ移動
        MainCamera.Instance.MoveTo(transform.position, 1);

        MelvatorUI.Instance.Show(ObjectId);
    }

    public void OnClickEnergyLack()
    {
        MelvatorInfoUI ui = UIManager.Instance.Open<MelvatorInfoUI>();
        if (null != ui)
        {
            ui.Show(ObjectId);
        }
    }

    public void OnClickLevelUp()
    {
        MelvatorInfoUI ui = UIManager.Instance.Open<MelvatorInfoUI>();
        if (null != ui)
        {
            ui.Show(ObjectId);
        }
    }

    public void OnClickFinishAction()
    {
        if (Farm.Instance.EditModeMgr.IsOnEditMode() || string.IsNullOrEmpty(ObjectId)
            || User.Instance.IsVisiting)
        {
            return;
        }

        // FinishActionDone stays false until the reward request ends.
        FinishActionDone = false;
        FinishActionCoroutine();
    }


    protected override IEnumerator Floating()
    {
        // Floating does nothing beyond waiting one frame.
        yield return null;
    }

    /// <summary>
    /// Moves the unit under the pointer each frame until the left button is released or IsDragging
    /// is cleared. The camera is held and the unit forced to wait meanwhile.
    /// </summary>
    protected override IEnumerator Dragging()
    {
        IsDragging = true;
        MainCamera.Instance.Hold();

        while (IsDragging)
        {
            if (Input.GetMouseButtonUp(0))
            {
                break;
            }

            if (null != unit)
            {
                unit.ForceWait = true;
            }

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Intersects the pointer ray with the ground plane y = 0: origin (0,10,0) and
            // direction (0,-1,1) give origin.y / direction.y = -10, so the point is (0,10,0) +
            // 10·(0,-1,1) = (0,0,10).
            Vector3 xzIntersect = ray.origin - ray.origin.y / ray.direction.y * ray.direction;
            transform.position = xzIntersect;
            yield return null;
        }

        // An unowned unit dropped after a drag goes straight into the purchase flow.
        if (!HasOwnerShip)
        {
            Buy();
        }

        IsDragging = false;
        MainCamera.Instance.Release();
    }


    private void OnClickCollectReward()
    {
        // Only the owner, with a known object id and a ready normal reward, can open the info
        // screen from the indicator.
        if (User.Instance.IsVisiting || string.IsNullOrEmpty(ObjectId) || !IsNormalRewardReady)
        {
            return;
        }
        MelvatorInfoUI ui = UIManager.Instance.Open<MelvatorInfoUI>();
        if (null != ui)
        {
            ui.Show(ObjectId);
        }
    }


    private void FinishActionCoroutine()
    {
        UIManager.Instance.ShowIndicator();

        MelvatorModel melvator = User.Instance.Qltons[ObjectId];
        // The state is captured before the request is sent; only an Adventure state leads to the
        // result screen.
        MelvatorState state = melvator.State;
        List<DataInfo> rewards = melvator.Reward;
        MelvatorActionRewardAction rewardAction = new MelvatorActionRewardAction(User.Instance.Context, ObjectId);
        rewardAction.GameObject = gameObject;
        ActionHelper<ResponseMelvatorReward> helper = new ActionHelper<ResponseMelvatorReward>(rewardAction);

        // The request starts without being waited on; the loading indicator stays up until either
        // handler runs.
        helper.StartCoroutine((response) =>
        {
            UIManager.Instance.HideIndicator();
            if (Indicator != null)
            {
                GameObject.Destroy(Indicator.gameObject);
            }
            unit.ForceWait = false;
            unit.SetState(FarmMelvator.State.Wait);

            // Clearing the reward flag removes the indicator, and SetIndicator below rebuilds it
            // for any level-up or energy state that remains.
            IsNormalRewardReady = false;
            if (state == MelvatorState.Adventure)
            {
                MelvatorWorkResultUI workResultUI = Melvator.UI.UIManager.Instance.Open<MelvatorWorkResultUI>();
                if (null != workResultUI)
                {
                    workResultUI.Init(melvator.DataId, response.Exp, response.Energy, response.EarnedLevel, response.Reward);
                }
            }
            SetIndicator();
            FinishActionDone = true;
            return true;
        }, (response) =>
        {
            UIManager.Instance.HideIndicator();
            FinishActionDone = true;
            return false;
        });
    }

    public void SetIndicator()
    {
        // 当初はチュートリアル中でもインジケーターを表示する予定だったのだが
        // チュートリアル1の鉢植え配置後に、モブハニをタップをすると
        // チュートリアル対象以外であるにも関わらず、ドラッグが
        // 動作する不具合があったのでチュートリアル中はインジケーターを強制的に全て非表示とする。

        if (User.Instance.IsVisiting || !Tutorial.Instance.IsEnable(null))
        {
            if (Indicator != null)
            {
                GameObject.Destroy(Indicator.gameObject);
            }
            return;
        }

        // Without a model for this object id there is nothing to decide, and the current indicator
        // is left as it is.
        if (null == User.Instance.Qltons || !User.Instance.Qltons.ContainsKey(ObjectId))
        {
            return;
        }

        MelvatorIndicatorState state;
        FacilityIndicator.CallbackDelegate callback;

        DecideIndicator(out state, out callback);

        if (null != Indicator)
        {
            // The old indicator is destroyed immediately, so it is gone before a replacement is
            // created in the same frame. With state None the reference then compares equal to null
            // in Unity.
            GameObject.DestroyImmediate(Indicator.gameObject);
        }
        if (MelvatorIndicatorState.None == state)
        {
            return;
        }
        GameObject go = Assets.Load<GameObject>(IndicatorMelvator);
        if (null == go)
        {
            return;
        }
        GameObject prefab = GameObject.Instantiate(go) as GameObject;
        if (null == prefab)
        {
            return;
        }
        MelvatorIndicator indicator = prefab.GetComponent<MelvatorIndicator>() as MelvatorIndicator;
        indicator.InitIndicator(state);
        // The indicator follows this object at a fixed offset and calls the chosen handler when
        // clicked.
        indicator.PositionOffset = new Vector3(0.5f, 0.7f, 0.0f);
        indicator.Target = gameObject;
        indicator.ClickCallback = callback;
        Indicator = indicator;
    }

    private void DestroyIndicator()
    {
        // Unlike SetIndicator, this also clears the reference.
        if (null != Indicator)
        {
            GameObject.Destroy(Indicator.gameObject);
        }
        Indicator = null;
    }

    /// <summary>
    /// Checks in priority order: a ready normal reward, then full experience, then energy at or
    /// below 0. For example, a unit with a ready reward and no energy shows NormalReward. Each
    /// state comes with its click handler, and None has no handler.
    /// </summary>
    private void DecideIndicator(out MelvatorIndicatorState state, out FacilityIndicator.CallbackDelegate callback)
    {
        MelvatorModel melvator = User.Instance.Qltons[ObjectId];

        callback = null;
        state = MelvatorIndicatorState.None;
        if (IsNormalRewardReady)
        {
            state = MelvatorIndicatorState.NormalReward;
            callback = new FacilityIndicator.CallbackDelegate(OnClickCollectReward);
        }
        else if (melvator.CheckFullExp())
        {
            state = MelvatorIndicatorState.LevelUp;
            callback = new FacilityIndicator.CallbackDelegate(OnClickLevelUp);
        }
        else if (melvator.Energy <= 0)
        {
            state = MelvatorIndicatorState.EnergyLack;
            callback = new FacilityIndicator.CallbackDelegate(OnClickEnergyLack);
        }
    }

    public void ActionCallback()
    {
        // Returns the unit to waiting and rebuilds the indicator with the reward flag cleared.
        unit.SetState(FarmMelvator.State.Wait);
        if (null != Indicator)
        {
            GameObject.Destroy(Indicator.gameObject);
        }
        IsNormalRewardReady = false;
        SetIndicator();
    }

    #region Setter

    public void SetFarmMelvatorPosition(int col, int row)
    {
        // Fixes the tile the unit lands on, as LandAutomatically and Buy do.
        this.unit.IsLandPositionFixed = true;
        this.unit.col = col;
        this.unit.row = row;
    }

    public void SetFarmMelvatorForceWait(bool flag)
    {
        this.unit.ForceWait = flag;
    }
    #endregion Setter
}
