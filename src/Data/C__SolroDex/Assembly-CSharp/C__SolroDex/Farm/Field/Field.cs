/*
 * Drives one farm field tile. It tracks the growth step of its crop, swaps meshes and materials
 * through FieldBatchedMgr to show that step, and turns taps and menu drags into produce, gather
 * and instant-complete requests sent to the server through ActionHelper. Start finds the Crop and
 * field children and calls SetInfo. SetInfo either computes the step once (when visiting) or
 * starts the Producing coroutine, which recomputes it every frame from Model.Producing and
 * Model.ProducingAt. The CropLevel setter makes the visuals and State follow the step, and State
 * decides which menu OnClick shows. Produce and gather run as coroutines kept to one field at a
 * time by static locks in StaticObjects; they update the crop and local item counts before the
 * server replies, and use dragSemaphore to hold back further drags and instant completion until
 * the response arrives.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Melvator.Action;
using Melvator.Analytics.Logger;
using Melvator.Data;
using Melvator.Effect;
using Melvator.GameAction.Field;
using Melvator.Log;
using Melvator.Model;
using Melvator.Response;
using Melvator.Sound;
using Melvator.Tutorial;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Types;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;

namespace Melvator.Farm
{
    public class Field : Facility
    {
        /// <summary>
        /// Material id used for the empty field, and for both renderers while ChangeColor tints a
        /// field that has no crop.
        /// </summary>
        readonly string BaseTextureId = "20100010";
        /// <summary>
        /// Extra delay in seconds, added after the crop effect ends, before an expansion material
        /// earned on gather is shown (see EarnExpandMaterial).
        /// </summary>
        const float expandMaterialEffectWaitTime = 0.3f;
        /// <summary>
        /// Starts at Invalid, and SetInfo resets it to Invalid, so the setter's equality check
        /// never skips the first assignment of a real step through CropLevel.
        /// </summary>
        GrowStep cropLevel = GrowStep.Invalid;
        /// <summary>
        /// Method name passed to StartCoroutine to run Producing; both SetInfoAsync and the produce
        /// response handler start it this way.
        /// </summary>
        const string CoroutineProducing = "Producing";

        /// <summary>
        /// Start fills this from the Crop child; FieldBatchedMgr.ChangeMesh swaps its mesh for each
        /// growth step.
        /// </summary>
        public MeshFilter cropmeshfilter;
        MeshRenderer CropRenderer;
        MeshRenderer FieldRenderer;
        GameObject field;

        string cropId;
        Melvator.Effect.Effect completeEffect;

        /// <summary>
        /// HOTween tweens this field by name in ChangeTweenColor, and the loop there copies it to
        /// the crop material each frame.
        /// </summary>
        public Color tweenColor = Color.white;
        /// <summary>
        /// Counts drag handling in progress and unanswered produce or gather requests. While it is
        /// above zero, OnMenuDragOver ignores drags and ShowProgress withholds the instant-complete
        /// button.
        /// </summary>
        protected int dragSemaphore;
        /// <summary>
        /// Cached item data for the current crop; produce, gather and instant complete reload it
        /// only when its Id differs from the item they need.
        /// </summary>
        Data.ItemData itemData;

        /// <summary>
        /// Set by ChangeColor when it tints an empty field with the base id materials, so
        /// ChangeNormalColor knows it must restore those materials and clear the tint.
        /// </summary>
        bool IsBaseTextureUidChange;

        public float GatherStartTime;

        /// <summary>
        /// Follows the crop step: Idle when Empty, InProgress while Seed or Growing, Complete when
        /// Finish. SetInfo sets Disabled until the step is first computed, and OnClick chooses its
        /// menu from this value.
        /// </summary>
        public Model.FacilityState State;

        /// <summary>
        /// Both static flags start false.
        /// </summary>
        static Field()
        {
            Field.IsDoingProduce = false;
            Field.IsDoingGather = false;
        }

        public static bool IsDoingProduce { get; set; }

        public static bool IsDoingGather { get; set; }

        /// <summary>
        /// Stored in Model.Rotate. Applying it turns only the field child, to a y angle of 90 or 0
        /// degrees, while the root transform keeps its own rotation.
        /// </summary>
        public override bool IsRotate
        {
            get
            {
                return Model.Rotate;
            }
            set
            {
                // Before Start has found the field child, the value is not stored in the model
                // either; Start reapplies Model.Rotate once the child exists.
                if (null == this.field)
                {
                    return;
                }
                
                Model.Rotate = value;

                Vector3 selfangle = transform.eulerAngles;
                // The child also takes the root's local scale along with the new angle.
                Vector3 selfscale = transform.localScale;
                if (value)
                {
                    selfangle.y = 90;
                }
                else
                {
                    selfangle.y = 0;
                }
                if (null != this.field)
                {
                    this.field.transform.eulerAngles = selfangle;
                    this.field.transform.localScale = selfscale;
                }
                // Refreshes the edit-mode selection marks so they follow the new orientation.
                Farm.Instance.EditModeMgr.UpdateSelectedMarks(this);
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public static void InitSelect()
        {
            // One selection marker serves all fields; once created, later calls keep the first
            // one.
            if (null != StaticObjects.Instance.SelectedObj)
            {
                // 初期化済み
                return;
            }
            
            var pref = Assets.Load<GameObject>("facility/Field/field_selected.prefab");
            if (null == pref)
            {
                return;
            }
            StaticObjects.Instance.SelectedObj = Instantiate(pref) as GameObject;

            // エディットモード以外は非表示にしておきたい
            StaticObjects.Instance.SelectedObj.transform.position = new Vector3(0, -10, 0);
        }

        /// <summary>
        /// インスタンスを選択
        /// </summary>
        public static void Select(GameObject field)
        {
            // Does nothing until InitSelect has created the marker.
            if (null == StaticObjects.Instance.SelectedObj)
            {
                return;
            }

            // Lowers any previously selected field first, so only one field is raised at a time.
            Deselect();
            var field_pos = field.transform.position;
            // Lifts the selected field slightly; Deselect puts its y back to 0.
            field_pos.y = 0.05f;
            field.transform.position = field_pos;
            StaticObjects.Instance.SelectedObj.transform.parent = field.transform;
            StaticObjects.Instance.SelectedObj.transform.localPosition = new Vector3(0.01f, -0.02f, 0.01f);
            
            // Matches the marker to the field child's rotation, which IsRotate sets to 0 or 90
            // degrees.
            StaticObjects.Instance.SelectedObj.transform.localRotation = 
                field.transform.FindChild("field").localRotation;
        }

        /// <summary>
        /// インスタンスの選択を解除
        /// </summary>
        public static void Deselect()
        {
            // Nothing to undo when the marker is not attached to a field.
            if (null == StaticObjects.Instance.SelectedObj || null == StaticObjects.Instance.SelectedObj.transform.parent)
            {
                return;
            }

            var field_pos = StaticObjects.Instance.SelectedObj.transform.parent.position;
            field_pos.y = 0;
            StaticObjects.Instance.SelectedObj.transform.parent.position = field_pos;
            // Moves the marker 10 units down before detaching it, the same out-of-view parking
            // InitSelect uses.
            StaticObjects.Instance.SelectedObj.transform.Translate(new Vector3(0, -10, 0));
            StaticObjects.Instance.SelectedObj.transform.parent = null;
        }

        /// <summary>
        /// 作物ID
        /// </summary>
        public string CropId
        {
            get { return cropId; }
        }

        /// <summary>
        /// 作物ランク
        /// </summary>
        public GrowStep CropLevel
        {
            get {
                return cropLevel;
            }
            set
            {
                // Nothing changes when the same step is set again, or when any step is set before
                // Start has found both renderers.
                if( CropRenderer == null || FieldRenderer == null || cropLevel == value )
                    return;
                cropLevel = value;
                // The crop renderer is shown only for steps ordered after Empty in GrowStep.
                CropRenderer.gameObject.SetActive( cropLevel > GrowStep.Empty );
                // SetParticle resizes the collider and adds or removes the completion effect for
                // the new step.
                StartCoroutine("SetParticle");

                // Empty: show the base field material, forget the crop and return to Idle. If the
                // material change fails, cropId and State stay as they were.
                if( cropLevel == GrowStep.Empty )
                {
                    if( null != this.field )
                    {
                        this.field.SetActive( true );
                        if( FieldBatchedMgr.Instance.ChangeMaterial( BaseTextureId, FieldRenderer, UseType.FieldNormal ) == false)
                        {
                            return;
                        }
                    }
                    cropId = null;

                    State = FacilityState.Idle;
                    return;
                }

                // Rotation is switched off while the mesh and materials are swapped, and restored
                // once every change succeeds.
                bool wasRotate = IsRotate;
                IsRotate = false;
                // The soil material follows the crop only when planting starts or when no crop id
                // is known yet. The crop id comes from the first entry of Model.Producing when
                // there is one; otherwise it keeps the id that ProduceCoroutine already set.
                if (cropLevel == GrowStep.Seed || string.IsNullOrEmpty(cropId))
                {
                    if (this.Model.Producing.Count > 0)
                    {
                        cropId = this.Model.Producing[0];
                    }

                    this.field.SetActive(true);
                    if (FieldBatchedMgr.Instance.ChangeMaterial(cropId, FieldRenderer, UseType.FieldNormal) == false)
                    {
                        return;
                    }
                }
                
                // The mesh depends only on the step; the material depends on the crop id.
                if( FieldBatchedMgr.Instance.ChangeMesh(cropmeshfilter, cropLevel) == false )
                {
                    return;
                }

                if( FieldBatchedMgr.Instance.ChangeMaterial( cropId, CropRenderer, UseType.CropNormal ) == false )
                {
                    return;
                }
                // Example: Finish gives Complete, so OnClick shows the gather menu; Seed or
                // Growing gives InProgress.
                State = cropLevel == GrowStep.Finish ? FacilityState.Complete : FacilityState.InProgress;
                IsRotate = wasRotate;
            }
        }

        /// <summary>
        /// Runs on every step change. On Finish it raises the collider height from 0.2 to 0.8 and,
        /// after a random delay of up to one second, attaches one completion effect with a random
        /// animation speed between 20 and 27 frames per second. This staggers the effects of fields
        /// that finish together. On any other step it lowers the collider and destroys the effect.
        /// </summary>
        public IEnumerator SetParticle()
        {
            BoxCollider box = GetComponent<BoxCollider>();
            if( cropLevel == GrowStep.Finish )
            {
                float delayStart = 0;
                delayStart = UnityEngine.Random.Range(0, 1f);
                
                box.size = new Vector3( 1f, 0.8f, 1f );
                
                yield return new WaitForSeconds( delayStart );
                
                if( completeEffect == null )
                {
                    // The effect is created once and kept until the step leaves Finish.
                    completeEffect = Melvator.Effect.Effect.CreateWithPreload( "Effect/CropParticle", transform.position );
                }
                if( completeEffect != null )
                {
                    completeEffect.transform.parent = transform;
                    completeEffect.transform.localPosition = new Vector3( -0.83f, 1.22f, -0.8f );
                    TextureLoop loop = completeEffect.GetComponent<TextureLoop>();
                    if (null != loop)
                    {
                        loop.framesPerSecond = UnityEngine.Random.Range(20f, 27f);
                    }
                    
                }
            }
            else
            {
                box.size = new Vector3( 1f, 0.2f, 1f );
                if( null != completeEffect )
                {
                    DestroyImmediate( completeEffect.gameObject );
                    completeEffect = null;
                }
            }
           
        }

        /// <summary>
        /// Switches the crop to its change-colour material, tweens tweenColor toward color with
        /// HOTween, and copies tweenColor onto the material each frame until duration has passed.
        /// The loop stops early if the material is null, or if something else (for example
        /// ChangeNormalColor or a CropLevel change) has put back the normal material, recognised by
        /// its name matching UseType.CropNormal. Either way the normal crop material is restored at
        /// the end.
        /// </summary>
        public IEnumerator ChangeTweenColor(Color color, float duration, bool rollback)
        {
            if( FieldBatchedMgr.Instance.ChangeMaterial( cropId, CropRenderer, UseType.CropChangeColor ) == false )
            {
                yield break;
            }
            
            // With rollback, the duration is split into two tweens, and the second starts after
            // the first half.
            if (rollback)
            {
                float halfDuration = duration * 0.5f;
                HOTween.To(this, halfDuration, "tweenColor", color, false, EaseType.Linear, 0);
                HOTween.To(this, halfDuration, "tweenColor", color, false, EaseType.Linear, halfDuration);
            }
            else
            {
                HOTween.To(this, duration, "tweenColor", color, false, EaseType.Linear, 0);
            }
            
            float dt = 0;
            while (dt < duration)
            {
                if (CropRenderer.sharedMaterial == null)
                {
                    Melvator.Log.Logger.Instance.LogError("Field", "CropRenderer.sharedMaterial == null");
                    break;
                }
                if (CropRenderer.sharedMaterial.name == UseType.CropNormal.ToString())
                {
                    break;
                }
                dt += Time.deltaTime;
                // Set writes the current tween value, and skips a renderer that is already on the
                // normal material.
                Set(tweenColor, CropRenderer);
                yield return null;
            }

            if( FieldBatchedMgr.Instance.ChangeMaterial( cropId, CropRenderer, UseType.CropNormal ) == false )
            {
                yield break;
            }
        }

        /// <summary>
        /// Runs the coroutine form with a 0.6 second duration and rollback.
        /// </summary>
        protected override void ChangeTweenColor(Color changecolor)
        {
            StartCoroutine(ChangeTweenColor(changecolor, 0.6f, true));
        }

        /// <summary>
        /// Tints both renderers with newColor, using the change-colour materials of the crop, or of
        /// the base id when the field is empty. The colour is written to sharedMaterial, so it
        /// shows on every renderer that shares the material ChangeMaterial assigned;
        /// ChangeNormalColor undoes it.
        /// </summary>
        public override void ChangeColor(Color newColor)
        {
            if (null == FieldRenderer || null == CropRenderer)
            {
                return;
            }
            string id;
            if (string.IsNullOrEmpty(cropId))
            {
                // The flag is set before any material changes, so even a failed change leads
                // ChangeNormalColor to restore the base materials.
                IsBaseTextureUidChange = true;
                id = BaseTextureId;
            }
            else
            {
                id = cropId;
            }

            if (FieldBatchedMgr.Instance.ChangeMaterial(id, CropRenderer, UseType.CropChangeColor) == false)
            {
                return;
            }
            if (FieldBatchedMgr.Instance.ChangeMaterial(id, FieldRenderer, UseType.FieldChangeColor) == false)
            {
                return;
            }
            CropRenderer.sharedMaterial.SetColor("_Color", newColor);
            FieldRenderer.sharedMaterial.SetColor("_Color", newColor);
        }

        public override void ChangeToTranslucence()
        {
        }

        /// <summary>
        /// Undoes ChangeColor. If the base id was used, it puts both renderers back on the base
        /// normal materials in white and clears the flag; then, when a crop is present, it puts
        /// them on the crop's normal materials in white. A failed material change returns at once,
        /// leaving the flag set for the next call.
        /// </summary>
        public override void ChangeNormalColor()
        {
            if(null == CropRenderer || null == FieldRenderer)
            {
                return;
            }
            if( IsBaseTextureUidChange )
            {
                if( FieldBatchedMgr.Instance.ChangeMaterial( BaseTextureId, FieldRenderer, UseType.FieldNormal ) == false )
                {
                    return;
                }
                if( FieldBatchedMgr.Instance.ChangeMaterial( BaseTextureId, CropRenderer, UseType.CropNormal ) == false )
                {
                    return;
                }

                CropRenderer.sharedMaterial.SetColor("_Color", Color.white);
                FieldRenderer.sharedMaterial.SetColor("_Color", Color.white);
                IsBaseTextureUidChange = false;
            }
            if (!string.IsNullOrEmpty(cropId))
            {

                if (FieldBatchedMgr.Instance.ChangeMaterial(cropId, FieldRenderer, UseType.FieldNormal) == false)
                {
                    return;
                }
                if (FieldBatchedMgr.Instance.ChangeMaterial(cropId, CropRenderer, UseType.CropNormal) == false)
                {
                    return;
                }
                CropRenderer.sharedMaterial.SetColor("_Color", Color.white);
                FieldRenderer.sharedMaterial.SetColor("_Color", Color.white);
            }
        }

        /// <summary>
        /// Writes color to the renderer's shared material, unless that material is the normal crop
        /// one, recognised by its name equal to UseType.CropNormal. This way a tween still running
        /// after the highlight ended does not tint the normal material.
        /// </summary>
        public virtual void Set(Color color, Renderer renderer)
        {
            if (null == renderer)
            {
                return;
            }
            if (renderer.sharedMaterial.name == UseType.CropNormal.ToString())
            {
                return;
            }

            renderer.sharedMaterial.SetColor("_Color", color);
        }

        /// <summary>
        /// Looks up the Crop and field children, caches their renderers, mesh filter and object,
        /// and hides the crop until a step is known. The renderers must exist before SetInfo runs,
        /// because CropLevel ignores every assignment while either one is null.
        /// </summary>
        void Start()
        {
            Transform cropTransform = transform.FindChild("Crop");
            if (cropTransform != null)
            {
                CropRenderer = cropTransform.GetComponent<MeshRenderer>();
                if (CropRenderer != null)
                {
                    CropRenderer.gameObject.SetActive(false);
                }
                cropmeshfilter = cropTransform.GetComponent<MeshFilter>();
            }
            Transform fieldTransform = transform.FindChild("field");
            if (fieldTransform != null)
            {
                field = fieldTransform.gameObject;
                if( field != null )
                {
                    FieldRenderer = field.GetComponent<MeshRenderer>();
                }
            }

            if (Model != null)
            {
                // Applies the saved rotation now that the field child exists.
                IsRotate = Model.Rotate;
            }
            SetInfo();
            InitSelect();
        }

        /// <summary>
        /// Resets step, crop and State, releases the produce and gather locks that StaticObjects
        /// holds for all fields, clears dragSemaphore, and then rebuilds the crop display. When
        /// visiting, the step is computed once from the model with no running timer; otherwise
        /// SetInfoAsync keeps it updated.
        /// </summary>
        public void SetInfo()
        {
            State = FacilityState.Disabled;
            cropLevel = GrowStep.Invalid;
            cropId = null;
            StaticObjects.Instance.FieldProduceLock = false;
            StaticObjects.Instance.FieldGatherLock = false;
            dragSemaphore = 0;

            if (User.Instance.IsVisiting)
            {
                // Stops any earlier Producing or bounce loop on this field before the one-off
                // computation.
                StopAllCoroutines();
                GetCropLevel();
            }
            else
            {
                StartCoroutine(SetInfoAsync());
            }
        }

        public void SetInfoInTutorial()
        {
            // Stops running loops first. SetInfo stops them itself only when visiting; otherwise
            // it would start a second Producing loop beside the old one.
            StopAllCoroutines();
            SetInfo();
        }

        /// <summary>
        /// Starts Producing. Then, every 10 to 20 seconds at random, it squashes a finished,
        /// non-floating field to 0.8 height over 0.2 seconds, and bounces it back to 1 over 0.6
        /// seconds starting when the squash ends. It runs until the field's coroutines are stopped.
        /// </summary>
        IEnumerator SetInfoAsync()
        {
            StartCoroutine(CoroutineProducing);
            
            while (true)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(10f, 20f));

                if (cropLevel == GrowStep.Finish && !IsFloating)
                {
                    var scale = transform.localScale;
                    HOTween.To(transform, 0.2f, "localScale", new Vector3(scale.x, 0.8f, scale.z), false, EaseType.EaseOutCirc, 0);
                    HOTween.To(transform, 0.6f, "localScale", new Vector3(scale.x, 1f, scale.z), false, EaseType.EaseOutBounce, 0.2f);
                }
            }
        }

        /// <summary>
        /// The order matters. A pending purchase blocks everything, edit mode gets only the base
        /// handling, and a floating field ignores taps. After the base handling, tutorial gating
        /// and visiting stop the farming menus. FirstProduce marks the start of a new sequence for
        /// the local counts in ProduceCoroutine and GatherCoroutine.
        /// </summary>
        void OnClick()
        {
            if( waitServerBuy )
            {
                return;
            }
            
            if (Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                base.OnClick();
                return;
            }

            if (IsFloating)
            {
                return;
            }
            
            base.OnClick();

            if (!Tutorial.Tutorial.Instance.IsEnable(this))
            {
                return;
            }

            if (User.Instance.IsVisiting)
            {
                return;
            }

            StaticObjects.Instance.FirstProduce = true;

            // Example: a Growing crop is InProgress, so a tap shows the progress bar.
            switch (State)
            {
                case FacilityState.Idle:
                    ShowProduceMenu();
                    break;
                case FacilityState.InProgress:
                case FacilityState.WaitNetwork:
                    ShowProgress();
                    break;
                case FacilityState.Complete:
                    ShowGatherMenu();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles an item dragged from the floating menu over this field. It ignores fields the
        /// menu is not targeting, drags while the indicator is shown, and fields with pending work.
        /// Then it plants on an Idle field or harvests a Complete one.
        /// </summary>
        void OnMenuDragOver(string itemId)
        {
            FloatingMenu menu = FloatingUI.Instance.menu;
            if (!menu.IsTarget(ObjectId) && !menu.IsTargetField)
            {
                return;
            }
            if (UIManager.Instance.indicator.gameObject.activeSelf)
            {
                return;
            }
            if (dragSemaphore > 0)
            {
                return;
            }
            // This increment covers only the synchronous part; Produce and Gather start coroutines
            // that take their own count until the server answers.
            dragSemaphore++;

            menu.CheckFieldTarget();

            if (State == FacilityState.Idle)
            {
                Produce(itemId);
                FloatingUI.Instance.tooltip.Hide();
            }
            else if (State == FacilityState.Complete)
            {
                Gather(itemId);
            }
            
            dragSemaphore--;
        }

        /// <summary>
        /// Lists every item whose FacilityId equals this field's DataId, ordered by UnlockLevel
        /// from lowest, and selects this field.
        /// </summary>
        void ShowProduceMenu()
        {
            JsonStore<ItemData> json = ConstData.Instance.Item;
            List<string> menuitem = json.FindIndex("FacilityId", DataId);
            menuitem.Sort((string x, string y) => {
                return json[x].UnlockLevel.CompareTo(json[y].UnlockLevel);
            });
            FloatingUI.Instance.menu.Show(this, ObjectId, menuitem);
            Select(gameObject);
        }

        /// <summary>
        /// Shows the progress bar for the first item in Model.Producing. It only sets the starting
        /// Value and Time; while HasFloatingUI is true, the running Producing loop refreshes them
        /// each frame. A Complete field shows a full bar with no time left.
        /// </summary>
        public void ShowProgress()
        {
            if (Model.Producing.Count == 0)
            {
                return;
            }

            ItemData data;
            if (!ConstData.Instance.Item.TryGetValue(Model.Producing[0], out data))
            {
                return;
            }

            HasFloatingUI = true;

            FloatingProgress floatingProgress = FloatingUI.Instance.progress;
            floatingProgress.Show(gameObject, L.Item(data.Id));
            floatingProgress.SetInterruptCallback(StopProgress);

            if (State == FacilityState.Complete)
            {
                floatingProgress.Value = 1;
                floatingProgress.Time = 0;
            }
            else
            {
                floatingProgress.Value = 0;
                floatingProgress.Time = data.ProductionTime;
            }

            // Instant completion is offered only once the produce request has been answered
            // (dragSemaphore back to 0); otherwise the produce response handler adds it.
            if (State == FacilityState.InProgress && dragSemaphore <= 0)
            {
                floatingProgress.OnInstantComplete = new EventDelegate(OnInstantComplete);
            }
        }

        /// <summary>
        /// Interrupt callback for the bar; the HasFloatingUI check makes repeated calls do nothing.
        /// </summary>
        void StopProgress()
        {
            if (!HasFloatingUI)
            {
                return;
            }

            HasFloatingUI = false;

            FloatingUI.Instance.progress.Hide();
        }

        void OnInstantComplete()
        {
            StartCoroutine(OnInstantCompleteAsync());
        }

        /// <summary>
        /// Completes the current crop for a price derived from the remaining time. Example: a
        /// ProductionTime of 600 with ProducingAt 100 seconds ago leaves remains at 500, which
        /// Calculator.TimeToCashValue turns into the price. With the double-click setting on, the
        /// first paid tap only shows an alert and sets IsCashUsageAlerted, and the next tap goes
        /// on. The flag is cleared again when the currency check fails or the server answers.
        /// </summary>
        IEnumerator OnInstantCompleteAsync()
        {
            if (this.Model.Producing.Count <= 0)
            {
                FloatingMessage.Create(Types.ResultType.NotExistsData, gameObject);
                yield break;
            }

            if (itemData == null || !itemData.Id.Equals(this.Model.Producing[0]))
            {
                if (!ConstData.Instance.Item.TryGetValue(this.Model.Producing[0], out itemData))
                {
                    FloatingMessage.Create(Types.ResultType.NotExistsData, gameObject);
                    yield break;
                }
            }

            long now = Timer.GetTimestamp();
            int elapsed = (int)(now - this.Model.ProducingAt);
            int remains = itemData.ProductionTime - elapsed;
            int cash = Calculator.TimeToCashValue(remains);
            if ((cash > 0)
                && GameSettings.IsDoubleClickToUseCash
                && !FarmUI.Instance.IsCashUsageAlerted)
            {
                FloatingMessage.Create(L.Get("BuyAlert", true), FloatingUI.Instance.progress.btnComplete.gameObject);
                FarmUI.Instance.IsCashUsageAlerted = true;
                yield break;
            }

            // If the user lacks that amount of the currency, the shop opens instead of sending the
            // request.
            if (!User.Instance.CheckCurrency("10200000", cash))
            {
                CashShopUI.OpenCashShop(null, "field_instant_complete");
                FarmUI.Instance.IsCashUsageAlerted = false;
                yield break;
            }

            if (HasFloatingUI)
            {
                StopProgress();
            }

            if (cash == 0)
            {
                Melvator.Analytics.Logger.Action.Common("instant_complete_free", string.Empty);
            }
            else
            {
                Melvator.Analytics.Logger.CashUsage.Common("instant_complete", itemData.Id, cash);
            }

            // The crop id is captured before the response changes state, so SelectOtherField can
            // prefer a neighbour growing the same crop.
            string objectCropId = cropId;
            FieldInstanceCompleteAction action = new FieldInstanceCompleteAction(
                    User.Instance.Context, ObjectId, remains);
            action.GameObject = gameObject;

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(action, false, false);
            // On success the model is reloaded from User, the crop jumps to Finish, the scheduled
            // notification is removed, and the progress bar moves on to a nearby field.
            yield return helper.StartCoroutine(response => {
                FarmUI.Instance.IsCashUsageAlerted = false;
                this.Model = User.Instance.Facility[ObjectId];
                CropLevel = GrowStep.Finish;
                LocalPushNotification.RemoveProductionComplete(ObjectId);

                StartCoroutine(SelectOtherField(ObjectId, objectCropId));
                return true;
            }, response => {
                FarmUI.Instance.IsCashUsageAlerted = false;
                if (response.Result == ResultType.NotExistsData
                    || response.Result == ResultType.Invalid)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            });
        }

        /// <summary>
        /// Finds the nearest other field that is still InProgress, by Manhattan distance in grid
        /// cells, and shows its progress bar after 0.1 seconds. A later field at the same distance
        /// replaces the current choice only if its first Producing entry equals objectCropId.
        /// Example: with the completed field at column 2, row 3, fields at (4,3) and (3,4) both
        /// have distance 2.
        /// </summary>
        IEnumerator SelectOtherField(string objectId, string objectCropId)
        {
            if (!Farm.Instance.Terrain.Facilities.ContainsKey(objectId))
            {
                yield break;
            }

            Facility completedField = Farm.Instance.Terrain.Facilities[objectId];
            int col = completedField.Col;
            int row = completedField.Row;

            Field selectedField = null;
            int minDist = int.MaxValue;

            foreach (var obj in Farm.Instance.Terrain.Facilities)
            {
                if (obj.Value.Data.Type != FacilityType.Field || objectId == obj.Key)
                {
                    continue;
                }

                int dist = Mathf.Abs(col - obj.Value.Col) + Mathf.Abs(row - obj.Value.Row);
                // Skips farther candidates early; a candidate at equal distance is still checked
                // for the crop tie-break.
                if (dist > minDist)
                {
                    continue;
                }

                if (obj.Value.Model.Producing.Count <= 0)
                {
                    continue;
                }

                string cropId = obj.Value.Model.Producing[0];
                Field field = obj.Value.gameObject.GetComponent<Field>();

                if (field.State == FacilityState.InProgress)
                {
                    if ((dist < minDist)
                        || ((dist == minDist) && (objectCropId == cropId)))
                    {
                        minDist = dist;
                        selectedField = field;
                    }
                }
            }

            if (selectedField != null)
            {
                yield return new WaitForSeconds(0.1f);
                selectedField.ShowProgress();
            }

            yield return null;
        }

        /// <summary>
        /// The gather menu holds a single entry, this field's own DataId, which GatherCoroutine
        /// later checks against the dragged id.
        /// </summary>
        void ShowGatherMenu()
        {
            FloatingMenu menu = FloatingUI.Instance.menu;
            List<string> menuList = new List<string>();
            menuList.Add(DataId);
            menu.Show(this, ObjectId, menuList);
            Select(gameObject);
        }

        void Produce(string itemId)
        {
            StartCoroutine(ProduceCoroutine(itemId));
        }

        /// <summary>
        /// Plants itemId on this field. FieldProduceLock in StaticObjects lets only one field at a
        /// time run the checks and local updates. Every exit path clears the lock, and it is
        /// released before the server request, so other fields need not wait for the network.
        /// </summary>
        IEnumerator ProduceCoroutine(string itemId)
        {
            while (StaticObjects.Instance.FieldProduceLock)
            {
                yield return null;
            }
            StaticObjects.Instance.FieldProduceLock = true;

            if (this.Model.Producing.Count > 0)
            {
                StaticObjects.Instance.FieldProduceLock = false;
                yield break;
            }

            // Fails when the item data cannot be found or the item belongs to another facility
            // type; the cached itemData is reused when its Id already matches.
            if ((itemData == null || itemData.Id != itemId) && !ConstData.Instance.Item.TryGetValue(itemId, out itemData) || itemData.FacilityId != DataId)
            {
                StaticObjects.Instance.FieldProduceLock = false;
                yield break;
            }

            // On the first plant after a tap, the local count starts from the user's stock; later
            // plants in the same sequence only decrement it. Example: with 3 seeds, four fields
            // planted in a row count 3, 2, 1, 0. The fourth fails in CheckSpendMaterials without
            // opening the buy dialog, because FirstProduce is already false.
            if (StaticObjects.Instance.FirstProduce)
            {
                StaticObjects.Instance.FieldLivestockUsingCount = User.Instance.GetItemCount(itemId);
            }

            int spendCount = 1;
            bool isFreeCrop = false;
            if (!CheckSpendMaterials(itemId, spendCount, out isFreeCrop))
            {
                StaticObjects.Instance.FieldProduceLock = false;
                yield break;
            }

            StaticObjects.Instance.FirstProduce = false;

            // The field is planted locally before the server answers: materials are spent, the
            // menu count drops and CropLevel moves to Seed. dragSemaphore stays raised until the
            // response.
            Deselect();
            dragSemaphore++;
            FloatingUI.Instance.menu.DecreaseItem(itemId);

            DropItem.SpendMaterials(itemData.Materials, gameObject);
            StaticObjects.Instance.FieldLivestockUsingCount -= spendCount;
            cropId = itemId;
            // cropId is set first, so the Seed step picks the right materials even when
            // Model.Producing is still empty.
            CropLevel = GrowStep.Seed;
            StaticObjects.Instance.FieldProduceLock = false;
            Melvator.Sound.SoundManager.Instance.PlaySound("produce_crops.ogg", SoundType.E_EFFECT_TYPE, null, 1.0f, false, false, true);

            FieldProduceAction action = new FieldProduceAction(
                    User.Instance.Context, ObjectId, itemId, isFreeCrop);
            action.GameObject = Farm.Instance.gameObject;

            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(action, false, !Tutorial.Tutorial.Instance.IsEnable());
            // On success: release the drag count, offer instant completion if this field's bar is
            // open, and start Producing to follow growth from the model.
            helper.StartCoroutine(response =>{
                dragSemaphore--;
                if (HasFloatingUI && State == FacilityState.InProgress)
                {
                    FloatingUI.Instance.progress.OnInstantComplete = new EventDelegate(OnInstantComplete);
                }

                StartCoroutine(CoroutineProducing);

                //播种光效
                if (!User.Instance.IsVisiting && Farm.Instance.Terrain.Tiles.IsWalkable(Col, Row+1))
                {
                    Melvator.Effect.Effect.CreateWithPreload("Effect/WateringMelvator", transform.TransformPoint(1f, 0f, 0f));
                }

                //播种通知
                if (GameSettings.IsNoticeField)
                {
                    LocalPushNotification.ScheduleProductionComplete(itemId, ObjectId, 0);
                }

                return true;
            });
        }

        /// <summary>
        /// Returns true while the local count covers spendCount. Otherwise it closes the menu and
        /// tooltip. If a free crop is available, it opens the free crop screen, sets isFreeCrop for
        /// the produce request and returns true. If not, and only on the first plant of a sequence,
        /// it opens the buy dialog with Produce as its callback. Both paths without a free crop
        /// return false.
        /// </summary>
        bool CheckSpendMaterials(string itemId, int spendCount, out bool isFreeCrop)
        {
			isFreeCrop = false;
			int count = StaticObjects.Instance.FieldLivestockUsingCount;
            if (count >= spendCount)
            {
                return true;
            }

            FloatingUI.Instance.menu.Hide();
            FloatingUI.Instance.tooltip.Hide();

            if (User.Instance.CheckFreeCrop(itemId))
            {
                var pref = Assets.Load<GameObject>("UI/Prefab/UI/FreeCropsUI.prefab");
                if (null != pref)
                {
                    UIManager.Instance.Open(pref);
                }
                isFreeCrop = true;

                return true;
            }

            if (Melvator.Util.StaticObjects.Instance.FirstProduce)
            {
                BuyResourceUI ui = UIManager.Instance.Open<BuyResourceUI>();
                if (ui != null)
                {
                    ui.SetInfo(itemId, Produce);
                    ui.Show(itemId, spendCount, "field_produce");
                }
            }
            
            return false;
        }

        /// <summary>
        /// Recomputes the step every frame from the time elapsed since Model.ProducingAt: Seed
        /// below 40 percent of ProductionTime, Growing otherwise. An open progress bar gets its
        /// fill and remaining seconds. Example: a ProductionTime of 100 with 30 seconds elapsed
        /// gives Seed, a bar at 0.3 and 70 seconds left; at 50 seconds it becomes Growing. After
        /// the frame on which remains reaches 0, the bar is hidden and the step becomes Finish.
        /// With nothing producing, or unknown item data, the field is set to Empty.
        /// </summary>
        IEnumerator Producing()
        {
            ItemData data;
            if (this.Model.Producing.Count == 0 || !ConstData.Instance.Item.TryGetValue(this.Model.Producing[0], out data))
            {
                CropLevel = GrowStep.Empty;
                yield break;
            }

            CropLevel = GrowStep.Seed;

            while (true)
            {
                long now = Timer.GetTimestamp();
                int elapsed = (int)(now - this.Model.ProducingAt);
                int remains = data.ProductionTime - elapsed;
                // The cast to float keeps the ratio from being truncated by integer division.
                float ratio = (float)elapsed / data.ProductionTime;

                if (ratio < 0.4)
                {
                    CropLevel = GrowStep.Seed;
                }
                else
                {
                    CropLevel = GrowStep.Growing;
                }

                if (HasFloatingUI)
                {
                    FloatingProgress floatingProgress = FloatingUI.Instance.progress;
                    floatingProgress.Value = 1 - (float)remains / data.ProductionTime;
                    floatingProgress.Time = remains;
                }

                // Yields before the remains check, so the last computed values are shown for one
                // frame before Finish.
                yield return null;

                if (remains > 0)
                {
                    continue;
                }

                break;
            }

            if (HasFloatingUI)
            {
                FloatingUI.Instance.progress.Hide();
                HasFloatingUI = false;
            }

            CropLevel = GrowStep.Finish;
        }

        /// <summary>
        /// One-off form of the Producing computation, used when visiting. It checks remains first,
        /// so a crop past its time goes straight to Finish.
        /// </summary>
        void GetCropLevel()
        {
            ItemData data;
            if (this.Model.Producing.Count == 0 || !ConstData.Instance.Item.TryGetValue(this.Model.Producing[0], out data))
            {
                CropLevel = GrowStep.Empty;
                return;
            }

            long now = Timer.GetTimestamp();
            int elapsed = (int)(now - this.Model.ProducingAt);
            int remains = data.ProductionTime - elapsed;
            float ratio = (float)elapsed / data.ProductionTime;

            if (remains <= 0)
            {
                CropLevel = GrowStep.Finish;
            }
            else if (ratio < 0.4)
            {
                CropLevel = GrowStep.Seed;
            }
            else
            {
                CropLevel = GrowStep.Growing;
            }
        }

        void Gather(string dataId)
        {
            StartCoroutine(GatherCoroutine(dataId));
        }

        /// <summary>
        /// Harvests this field, with FieldGatherLock keeping gathering to one field at a time in
        /// the same way as the produce lock. The dragged id must equal this field's DataId, and
        /// something must be producing. A harvest yields 2 of the crop, and the warehouse must have
        /// room for them in the local count. That count starts from the warehouse total on the
        /// first gather of a sequence and grows by 2 with each gather.
        /// </summary>
        IEnumerator GatherCoroutine(string dataId)
        {
            while (StaticObjects.Instance.FieldGatherLock)
            {
                yield return null;
            }
            StaticObjects.Instance.FieldGatherLock = true;

            if (DataId != dataId || this.Model.Producing.Count <= 0)
            {
                StaticObjects.Instance.FieldGatherLock = false;
                yield break;
            }

            if (HasFloatingUI)
            {
                FloatingUI.Instance.progress.Hide();
            }

            Deselect();

            string itemId = this.Model.Producing[0];
            if (itemData == null || itemData.Id != itemId)
            {
                if (!ConstData.Instance.Item.TryGetValue(itemId, out itemData))
                {
                    StaticObjects.Instance.FieldGatherLock = false;
                    yield break;
                }
            }

            string warehouseId = User.Instance.FindWarehouseId(itemId);
            int earnCount = 2;

            if (StaticObjects.Instance.FirstProduce)
            {
                StaticObjects.Instance.FieldLivestockUsingCount = User.Instance.Warehouse[warehouseId].GetTotalCount();
            }

            if (!CheckEarnMaterials(warehouseId, earnCount))
            {
                CommonHelper.ShowStorageExpansion(warehouseId);
                StaticObjects.Instance.FieldGatherLock = false;
                yield break;
            }

            StaticObjects.Instance.FieldLivestockUsingCount += (int)earnCount;
            StaticObjects.Instance.FirstProduce = false;

            dragSemaphore++;
            // The crop is cleared locally before the request, and dragSemaphore stays raised until
            // the response.
            CropLevel = GrowStep.Empty;
            StaticObjects.Instance.FieldGatherLock = false;

            // Plays the sound directly when the pooled play returns null.
            if (SoundManager.Instance.PlaySoundByPool("se054_hervest_vegetable.ogg") == null)
            {
                SoundManager.Instance.PlaySound("se054_hervest_vegetable.ogg", SoundType.E_EFFECT_TYPE, null, 1.0f, false, false, true);
            }

            float gatherStartTime = Time.time;

            // The crop effect is looked up first as a preloaded effect, then as a prefab named
            // after the item id.
            Melvator.Effect.Effect cropEffect = Melvator.Effect.Effect.CreateWithPreload(string.Format("Effect/{0}", itemId),transform.position);
            if( cropEffect == null )
            {
                cropEffect = Melvator.Effect.Effect.Create(string.Format("{0}.prefab", itemId), transform.position);
            }

            // The duration is read now, so the response handler can time the expansion material to
            // appear after the effect.
            float effectDuration = cropEffect.duration;

            // Gives the experience and the 2 items one second after the gather began, the same
            // count as earnCount.
            StartCoroutine(ShowAfterEffectCoroutine(cropEffect.gameObject, gatherStartTime, itemData.ProductionExp, itemId, 2));
            FieldGatherAction action = new FieldGatherAction(
                    User.Instance.Context, ObjectId);
            action.GameObject = Farm.Instance.gameObject;

            ActionHelper<ResponseExpandMaterial> helper = new ActionHelper<ResponseExpandMaterial>(action, false, !Tutorial.Tutorial.Instance.IsEnable());
            helper.StartCoroutine(response =>
            {
                dragSemaphore--;
                // Example: an effect lasting 2 seconds and a response after 0.5 seconds leave 1.5
                // seconds, plus expandMaterialEffectWaitTime, before the expansion material
                // appears.
                if (!(string.IsNullOrEmpty(response.ExpandMaterialId)))
                {
                    float actionFinishTime = Time.time - gatherStartTime;
                    EarnExpandMaterial(response.ExpandMaterialId, effectDuration - actionFinishTime);
                }

                LocalPushNotification.RemoveProductionComplete(ObjectId);
                
                return true;
            });
        }

        /// <summary>
        /// Looks up the warehouse's capacity for its current level and checks that the local count
        /// plus earnCount fits. Example: with a capacity of 50 and a count of 49, a gather of 2 is
        /// rejected (51 &gt; 50). A missing warehouse or a missing settings row also rejects the
        /// gather.
        /// </summary>
        bool CheckEarnMaterials(string warehouseId, int earnCount)
        {
            WarehouseModel warehouse = User.Instance.Warehouse[warehouseId];
            if (warehouse == null)
            {
                return false;
            }

            WarehouseSettingData data = ConstData.Instance.WarehouseSetting.Find(x =>
            {
                return (x.FacilityId == warehouseId && x.Level == warehouse.Level);
            });

            if (data == null)
            {
                return false;
            }

            return (Melvator.Util.StaticObjects.Instance.FieldLivestockUsingCount + earnCount <= data.Capacity);
        }

        /// <summary>
        /// Waits until one second after gatherStartTime, so time already passed shortens the wait;
        /// for example, 0.3 seconds elapsed leaves a wait of 0.7. It then destroys the crop effect
        /// and raises the experience and item events.
        /// </summary>
        IEnumerator ShowAfterEffectCoroutine(GameObject effectObj, float gatherStartTime, int exp, string itemId, int count)
        {
            float elapsed = Time.time - gatherStartTime;
            float eventWaitingSeconds = 1.0f - elapsed;
            
            if (eventWaitingSeconds > 0)
            {
                yield return new WaitForSeconds(eventWaitingSeconds);
            }
            Destroy(effectObj);
            User.Instance.EventEarnExp(gameObject, exp);
            User.Instance.EventEarnItem(gameObject, itemId, count);
        }

        void EarnExpandMaterial(string expandMaterialId, float cropEffectWaitTime)
        {
            StartCoroutine(EarnExpandMaterialAsync(expandMaterialId, cropEffectWaitTime + expandMaterialEffectWaitTime));
        }

        IEnumerator EarnExpandMaterialAsync(string expandMaterialId, float waitTime)
        {
            // A wait of zero or less, which happens when the response came after the effect ended,
            // shows the material at once.
            if( waitTime > 0 )
            {
                yield return new WaitForSeconds(waitTime);
            }
            
            User.Instance.EventEarnItem(gameObject, expandMaterialId, 1, true, false, true);

        }
    }
}
