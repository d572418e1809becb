/*
 * Plays a gacha animation prefab over the paused main camera and then hands its stored data to a
 * callback. Callers must call one of the two Init overloads before StartAnimation. The first
 * click, or a call to SetAnimSkipTrigger, moves every animator on from "c01" and switches the
 * music. Later clicks skip ahead, and once the sphere reaches state "c03" the fade-out's finish
 * event runs FinishAnimation. Two coroutines share the texts field, and BlinkText stops once
 * AnimationCheck sets it to null. The file also declares RunOnServerAttribute,
 * ActionInfoAttribute, whose options are tested with a bitwise AND, and BaseSessionContext, which
 * starts with both flags false and a NullRdbLogContext logger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Melvator.Log;
using Melvator.Schema;

namespace Melvator.Animation
{
    public class GachaAnimation : MonoBehaviour
    {
        /// <summary>
        /// Callback for the single-id case, called with the facility id, buy type and item count
        /// given to the first Init overload.
        /// </summary>
        public delegate void DelegateFunc(string s, Melvator.Types.GachaBuyType type, int itemcount);

        /// <summary>
        /// Callback for the many-id case, called with the id list, buy type and count list given to
        /// the second Init overload.
        /// </summary>
        public delegate void DelegateFuncMany(List<string> decoIds, Melvator.Types.GachaBuyType type, List<int> itemCounts);

        /// <summary>
        /// Set by the first Init overload. FinishAnimation calls it in preference to funcMany
        /// whenever it is non-null.
        /// </summary>
        private DelegateFunc func;
        private string facilityId;
        private int Itemcount;
        /// <summary>
        /// Set by the second Init overload. It is only called when func is null.
        /// </summary>
        private DelegateFuncMany funcMany;
        private List<string> decoIds;
        private List<int> itemCounts;
        private Melvator.Types.GachaBuyType type;
        private GameObject animObject;
        private Animator[] gachaAnimators;
        private TextMesh[] texts;
        /// <summary>
        /// True from StartAnimation until the first click. It selects which branch of
        /// AnimationCheck runs each frame.
        /// </summary>
        private bool isGachaAnimWaiting;
        /// <summary>
        /// Lets code stand in for a mouse click. AnimationCheck resets it as soon as it acts on it,
        /// so each call counts as exactly one click.
        /// </summary>
        private bool AnimSkipTrigger;
        private Camera gachaAnimationCamera;
        private AudioSource gachaAudio;
        private GameObject GachaFadeOut;
        /// <summary>
        /// CameraAnimator, GachaAnimator and ShpereAnimator are matched by object name in
        /// StartAnimation. The prefab must contain "camera", "gacha_01" and "Sphere_c01", because
        /// the skip branch triggers all three and polls the sphere.
        /// </summary>
        private Animator CameraAnimator;
        private Animator GachaAnimator;
        private Animator ShpereAnimator;

        /// <summary>
        /// SetAnimSkipTrigger
        /// </summary>
        public void SetAnimSkipTrigger()
        {
            this.AnimSkipTrigger = true;
        }

        /// <summary>
        /// Stores the single-item data for FinishAnimation. Call it before StartAnimation.
        /// </summary>
        public void Init(DelegateFunc func, string facilityId, Melvator.Types.GachaBuyType type, int itemcount)
        {
            this.func = func;
            this.facilityId = facilityId;
            this.Itemcount = itemcount;
            this.type = type;
        }

        /// <summary>
        /// Stores the list data for FinishAnimation. Call it before StartAnimation.
        /// </summary>
        public void Init(DelegateFuncMany funcMany, List<string> decoIds, Melvator.Types.GachaBuyType type, List<int> itemCounts)
        {
            this.funcMany = funcMany;
            this.decoIds = decoIds;
            this.itemCounts = itemCounts;
            this.type = type;
        }

        /// <summary>
        /// The order matters: load the prefab, pause the main camera, activate the object, look up
        /// its components, then start both coroutines, which rely on the fields filled in here.
        /// </summary>
        public void StartAnimation()
        {
            this.LoadGachaAnimation();
            Melvator.UnityUtils.MainCamera.Instance.PauseCamera();
            // The object is activated before the lookups below because GetComponentsInChildren
            // without includeInactive skips inactive objects.
            this.animObject.SetActive(true);

            this.gachaAnimators = this.animObject.GetComponentsInChildren<Animator>();
            foreach (Animator animator in this.gachaAnimators)
            {
                if (animator.gameObject.name == "camera")
                {
                    // This camera's AudioSource is destroyed later in FinishAnimation.
                    this.gachaAnimationCamera = animator.gameObject.GetComponentInChildren<MayaCamera_Converter>()._camera;
                }
                animator.Play("c01");
            }

            this.texts = this.animObject.GetComponentsInChildren<TextMesh>();
            foreach (TextMesh text in this.texts)
            {
                // Every TextMesh gets the same prompt text, and BlinkText then toggles them
                // together.
                text.text = L.Get("Gacha.ClickToContinue", true);
            }

            Melvator.Sound.SoundManager.Instance.ChangeTemporaryBGM("bgm_f006_gacha_prelude.ogg", true, true);
            // Setting this makes the next click take the first-click branch of AnimationCheck.
            this.isGachaAnimWaiting = true;

            foreach (Animator animator in this.gachaAnimators)
            {
                if (animator.name == "camera")
                {
                    this.CameraAnimator = animator;
                }
                else if (animator.name == "gacha_01")
                {
                    this.GachaAnimator = animator;
                }
                else if (animator.name == "Sphere_c01")
                {
                    this.ShpereAnimator = animator;
                }
            }

            StartCoroutine(this.AnimationCheck());
            StartCoroutine(this.BlinkText());
        }

        /// <summary>
        /// Instantiates the prefab in an inactive state. If the load or the instantiation returns
        /// null, it returns early and leaves animObject as it was.
        /// </summary>
        private void LoadGachaAnimation()
        {
            GameObject prefab = Assets.Load<GameObject>("gacha_animation/GachaAnim.prefab");
            if (prefab == null)
            {
                return;
            }
            this.animObject = Instantiate<GameObject>(prefab);
            if (this.animObject == null)
            {
                return;
            }
            this.animObject.SetActive(false);
        }

        /// <summary>
        /// Runs once per frame through the closing yield return null. It hides GachaFadeOut at the
        /// start, which it finds by name only once.
        /// </summary>
        private IEnumerator AnimationCheck()
        {
            if (this.GachaFadeOut == null)
            {
                this.GachaFadeOut = GameObject.Find("GachaFadeOut");
            }
            if (this.GachaFadeOut != null)
            {
                this.GachaFadeOut.SetActive(false);
            }

            while (true)
            {
                if (this.isGachaAnimWaiting)
                {
                    // GetMouseButtonUp is true only on the frame the button is released. The yield
                    // at the end of the loop means one release cannot be handled by both branches.
                    if (Input.GetMouseButtonUp(0) || this.AnimSkipTrigger)
                    {
                        this.AnimSkipTrigger = false;
                        foreach (Animator animator in this.gachaAnimators)
                        {
                            animator.SetTrigger("click");
                            if (animator.gameObject.name == "Sphere_c01")
                            {
                                // The int overload of Random.Range excludes its maximum, so ballId
                                // is 0 to 5 and one of six GachaBall prefabs is loaded.
                                int ballId = UnityEngine.Random.Range(0, 6);
                                GameObject ballPrefab = Assets.Load<GameObject>(string.Format("gacha_animation/GachaBall_{0}.prefab", ballId));
                                GameObject ball = Instantiate<GameObject>(ballPrefab);
                                // The ball is parented to the sphere at zero local offset, so it
                                // follows the sphere's animation.
                                ball.transform.parent = animator.transform;
                                ball.transform.localPosition = Vector3.zero;
                            }
                        }

                        foreach (TextMesh text in this.texts)
                        {
                            // Destroying the prompts and nulling texts makes BlinkText end at its
                            // next check.
                            Destroy(text.gameObject);
                        }
                        this.texts = null;

                        // Swaps the prelude music for the main gacha music, which plays once.
                        Melvator.Sound.SoundManager.Instance.StopTemporaryBGMAndContinueOriginal();
                        Melvator.Sound.SoundManager.Instance.PlayBGMOnce("bgm_f007_gacha_bgm.ogg", true);
                        this.isGachaAnimWaiting = false;
                    }
                }
                else
                {
                    if (Input.GetMouseButtonUp(0) || this.AnimSkipTrigger)
                    {
                        this.AnimSkipTrigger = false;
                        // Any later click sends SkipAnimation to the three named animators.
                        this.CameraAnimator.SetTrigger("SkipAnimation");
                        this.GachaAnimator.SetTrigger("SkipAnimation");
                        this.ShpereAnimator.SetTrigger("SkipAnimation");
                    }

                    // Polls layer 0 of the sphere animator each frame until it is in state "c03".
                    AnimatorStateInfo state = this.ShpereAnimator.GetCurrentAnimatorStateInfo(0);
                    if (state.IsName("c03"))
                    {
                        // state.length is the whole clip length, so the fade starts about 0.3 s
                        // before c03 ends when c03 is first seen at its start. For example, a 2.0
                        // s clip waits 1.7 s.
                        yield return new WaitForSeconds(state.length - 0.3f);
                        if (this.GachaFadeOut != null)
                        {
                            this.GachaFadeOut.SetActive(true);
                            TweenAlpha tween = this.GachaFadeOut.GetComponent<TweenAlpha>();
                            // FinishAnimation runs when the TweenAlpha finishes. If GachaFadeOut
                            // was never found, the coroutine ends without calling it.
                            tween.AddOnFinished(new EventDelegate.Callback(this.FinishAnimation));
                        }
                        yield break;
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Tears down the scene first and resumes the main camera, then calls the callback last, so
        /// the callback sees the farm UI active again.
        /// </summary>
        public void FinishAnimation()
        {
            this.GachaFadeOut.SetActive(false);
            Melvator.UI.Screen.FarmUI.Instance.Activation(true);
            // Removes the AudioSource from the animation camera before the whole animation object
            // is destroyed.
            Destroy(this.gachaAnimationCamera.gameObject.GetComponent<AudioSource>());
            Destroy(this.animObject);
            this.animObject = null;
            this.gachaAnimators = null;
            Melvator.UnityUtils.MainCamera.Instance.ResumeCamera();

            if (this.func != null)
            {
                this.func(this.facilityId, this.type, this.Itemcount);
            }
            else if (this.funcMany != null)
            {
                this.funcMany(this.decoIds, this.type, this.itemCounts);
            }
        }

        /// <summary>
        /// Toggles each prompt every second, so each one is shown for 1 s and hidden for 1 s, until
        /// texts becomes null.
        /// </summary>
        private IEnumerator BlinkText()
        {
            while (true)
            {
                if (this.texts == null)
                {
                    yield break;
                }
                foreach (TextMesh text in this.texts)
                {
                    text.gameObject.SetActive(!text.gameObject.activeSelf);
                }
                yield return new WaitForSeconds(1f);
            }
        }

        private void OnDestroy()
        {
            if (this.gachaAudio != null)
            {
                this.gachaAudio.Stop();
                this.gachaAudio = null;
            }
        }
    }
}

namespace Melvator.Attribute {
    /// <summary>
    /// サーバで実行するメソッドに付与する属性
    /// MonoBehaviourを継承したクラス内で使用する場合は, オーバーライドメソッドで使用することはできない
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Method,
        Inherited = false,
        AllowMultiple = false)]
    public class RunOnServerAttribute : System.Attribute {
        
        /// <summary>
        /// When no argument is given, Type defaults to RunOnServerType.EmptyClient.
        /// </summary>
        public RunOnServerAttribute(RunOnServerType type = RunOnServerType.EmptyClient) {
            Type = type;
        }

        public RunOnServerType Type { get; set; }

    }

    /// <summary>
    /// ActionInfoにつける属性
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class,
        AllowMultiple = true,
        Inherited = true)]
    public class ActionInfoAttribute : System.Attribute {

        /// <summary>
        /// The three readonly fields are set only by the constructors.
        /// </summary>
        public readonly Network.RequestType RequestType;
        public readonly Type ResultType;
        public readonly ActionInfoOption ActionInfoOption;

        /// <summary>
        /// ActionInfoに付与する情報クラス
        /// </summary>
        /// <param name="requestType">リクエストタイプ</param>
        /// <param name="resultType">レスポンス結果クラスタイプ</param>
        /// <param name="actionInfoOption">アクションのオプション</param>
        public ActionInfoAttribute(Network.RequestType requestType, Type resultType, ActionInfoOption actionInfoOption = ActionInfoOption.Default) {
            RequestType = requestType;
            ResultType = resultType;
            ActionInfoOption = actionInfoOption;
        }

        /// <summary>
        /// (obsolete) ActionInfoに付与する情報クラス
        /// </summary>
        /// <param name="requestType">リクエストタイプ</param>
        /// <param name="resultType">レスポンス結果クラスタイプ</param>
        /// <param name="allowGuest">ゲストプレイアーを許可するかどうか</param>
        [Obsolete("bool => ActionInfoOption")]
        public ActionInfoAttribute(Network.RequestType requestType, Type resultType, bool allowGuest) {
            RequestType = requestType;
            ResultType = resultType;
            // The obsolete bool form maps true to AllowAnonymous and false to Default.
            ActionInfoOption = allowGuest ? ActionInfoOption.AllowAnonymous : ActionInfoOption.Default;
        }

        /// <summary>
        /// ゲストプレイアーを許可するかどうか
        /// </summary>
        /// <returns>true: 許可している</returns>
        public bool IsAllowAnonymous() {
            return IsActivateOption(ActionInfoOption.AllowAnonymous);
        }

        /// <summary>
        /// セッションのデータの相違を見逃すかどうか
        /// </summary>
        /// <returns>true: 見逃す</returns>
        public bool IsSkipSessionValidation() {
            return IsActivateOption(ActionInfoOption.BypassSessionValidation);
        }
 
        /// <summary>
        /// アクションのオプションがアクティブかどうかを返します.
        /// </summary>
        /// <param name="option">オプション</param>
        /// <returns>true: アクティブ</returns>
        public bool IsActivateOption(ActionInfoOption option) {
            // Treats the options as flags. The result is true when any bit of option is also set
            // in the stored ActionInfoOption, so a combined option matches if even one of its bits
            // is set.
            return (ActionInfoOption & option) != ActionInfoOption.Default;
        } 

    }
}
namespace Melvator.Context {
    public class BaseSessionContext {

        /// <summary>
        /// A new context has no deactivation and no full sync, and its logger is a
        /// NullRdbLogContext.
        /// </summary>
        public BaseSessionContext(UserSchema user) {
            User = user;
            DeactivateAccount = false;
            FullSync = false;
            RdbLogContext = new NullRdbLogContext();
        }

        public UserSchema User { get; set; }
        public bool DeactivateAccount { get; set; }
        public bool FullSync { get; set; }

        /// <summary>
        /// JsonIgnore keeps the logger out of JSON serialization. The protected setter lets
        /// subclasses replace the default logger.
        /// </summary>
        [JsonIgnore]
        public Log.IRdbLogger RdbLogContext { get; protected set; }
    }
}
