/*
 * Plays a press animation on a farm object, then after a tap swaps the farm cameras for a
 * full-screen gacha animation and opens uiPrefab once that animation ends. OnPress starts the
 * "Click" state and records the press time and this object as Farm's latest touched object.
 * OnClick starts the sequence at once if the 0.5-second window has passed; otherwise it sets
 * IsOnClicked so that Update starts it when the window closes. Update then runs two phases: it
 * waits for a mouse-button release and sends "click" to every gacha animator, then polls one
 * animator for its "Finish" state before restoring the cameras and opening the UI.
 */
using UnityEngine;
using Melvator.UI;
using Melvator.UnityUtils;
using Melvator.Action;
using Melvator.GameAction.GiftBox;
using Melvator.Response;
using Melvator.Struct;
using Melvator.UI.Medium;
using Melvator.UI.small;
using Melvator;
using Melvator.Types;
using Melvator.UI.Large;

namespace Melvator.Farm
{
	/// <summary>
	/// 	モーション開始からOpenUIPrefabの実行までにタイムラグがあるため、モーション中はUI開始無効とする為のクラス（SE開始タイミングとの兼ね合い
	/// </summary>
	public class UIAnimation : MonoBehaviour
	{
		/// <summary>
		/// Length in seconds of the press window, compared against Time.time - aniStartTime both in
		/// Update and in OnClick.
		/// </summary>
		private const float duration = 0.5F;
		public GameObject uiPrefab = null;
		public bool enableFriend = false;

		private GameObject AnimationObject = null;
		
		private Animator ani = null;
		private Animator[] gachaAnimators;
		private Animator gachaLastAnimator;
		private float aniStartTime = 0F;
		private bool isAniStarted = false;
		private bool IsOnClicked = false;

		private bool isGachaAnimStarted = false;
		private bool isGachaAnimWaiting = false;

		public void Start()
		{
			this.ani = GetComponent<Animator>();
		}

		public void Update()
		{
			// While the gacha sequence runs, the press-window logic in the else branch is skipped
			// entirely.
			if (isGachaAnimStarted) {
				if (!isGachaAnimWaiting) {
					// タップ待ち
					if (Input.GetMouseButtonUp(0)) {
						isGachaAnimWaiting = true;
						foreach (Animator animator in gachaAnimators) {
							animator.SetTrigger("click");
							// The child named "Sphere_c01" is the one whose "Finish" state ends
							// the whole sequence.
							if (animator.gameObject.name == "Sphere_c01") {
								gachaLastAnimator = animator;
							}
						}
					}
				}
				// アニメーション終了
				else if (gachaLastAnimator != null) {
					// Only layer 0 is checked, so the sequence ends on the first frame that
					// animator enters "Finish".
					if (gachaLastAnimator.GetCurrentAnimatorStateInfo(0).IsName("Finish")) {
						isGachaAnimStarted = false;
						GameObject.Destroy (this.AnimationObject);
						this.AnimationObject = null;
						MainCamera.Instance.gameObject.SetActive(true);
						MainCamera.Instance.uiCamera.gameObject.SetActive(true);
						UIManager.Instance.Open(uiPrefab);
					}
				}
			} else {
				if (this.ani == null || !this.isAniStarted) {
					return;
				}

				if (Time.time - this.aniStartTime >= duration) {
					this.isAniStarted = false;
					if (this.IsOnClicked) {
						this.StartAnimation();
					}
				}
			}
		}

		/// <summary>
		///  アニメーションが既定のものに移行するまで、次のアニメーションを行わないようにする
		/// </summary>
		public void OnPress(bool state)
		{
			if (state && this.ani != null && !this.isAniStarted) {
				this.ani.Play("Click");
				this.aniStartTime = Time.time;
				this.isAniStarted = true;
				this.IsOnClicked = false;
				this.isGachaAnimStarted = false;
				Farm.Instance.LatestTouchedObject = this.gameObject;
			}
		}
		
		public void OnClick()
		{
			if (User.Instance.IsVisiting && !this.enableFriend) {
				return;
			}

			if (this.uiPrefab == null) {
				return;
			}

			// Example: a press at t=3.0 and a click at t=3.2 gives 0.2 < 0.5, so the click is
			// deferred and Update starts the animation at t>=3.5.
			if (this.ani != null && Time.time - this.aniStartTime >= duration) {
				this.StartAnimation();
			}
			
			else {
				this.IsOnClicked = true;
			}
		}


		private void LoadGachaAnimation()
		{
			GameObject HenshinEffect = Assets.Load<GameObject>("gacha_animation/GachaAnim.prefab");
			if (HenshinEffect == null) {
				return;
			}

			this.AnimationObject = GameObject.Instantiate (HenshinEffect) as GameObject;
			if (this.AnimationObject == null) {
				return;
			}

			this.AnimationObject.SetActive (false);
		}

		private void StartAnimation()
		{
			// If another object was touched after this press, the sequence is dropped. Clearing
			// LatestTouchedObject stops a second call from starting it again.
			if (this.gameObject == Farm.Instance.LatestTouchedObject) {
				Farm.Instance.LatestTouchedObject = null;
				this.LoadGachaAnimation();
				// Both cameras stay hidden while the gacha plays. Update re-enables them after
				// "Finish".
				MainCamera.Instance.uiCamera.gameObject.SetActive(false);
				MainCamera.Instance.gameObject.SetActive(false);
				this.AnimationObject.SetActive(true);
                gachaAnimators = this.AnimationObject.GetComponentsInChildren<Animator> ();
				foreach (Animator animator in gachaAnimators) {
					animator.Play ("c01");
				}
				// Resetting isGachaAnimWaiting makes Update wait for a new tap before it triggers
				// "click".
				this.isGachaAnimWaiting = false;
				this.isGachaAnimStarted = true;
			}
		}
	}
}
