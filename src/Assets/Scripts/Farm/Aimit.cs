/*
 * Controls a flying farm character that offers tips, holds a board-quest reward, and flies
 * delivery and arrival routes. Init swaps in the Christmas model when the date is in the
 * configured range, then runs an endless one-second loop that tries to open a tip dialog every
 * tipTimeInterval seconds. A tap goes to the open tip, or claims a pending reward with a landing
 * animation, or plays a normal reaction. Delivery and Arrive move the character along bezier paths
 * or between fixed transforms with HOTween rotations, then show the reward effect and call onLand.
 * isMoving is the shared flag that blocks taps, tips and reward claims while any motion runs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Melvator.Action;
using Melvator.Data;
using Melvator.GameAction.BoardQuest;
using Melvator.Model;
using Melvator.Response;
using Melvator.Tutorial;
using Melvator.UI.Screen;
using Melvator.Util;

namespace Melvator.Farm {
    public class Aimit : MonoBehaviour {
        /// <summary>
        /// Waypoints for Arriving: index 3 is the start, 1 the end of the long flight and 0 the
        /// landing spot, so at least four entries are needed.
        /// </summary>
        public Transform[] transforms;
        public Animator animator;
        public Animator xmasAnimator;
        public GameObject shadow;
        /// <summary>
        /// Set while flying, landing or hidden; OnClick, ReceiveReward and the tip timer all hold
        /// off while it is true.
        /// </summary>
        public bool isMoving = false;
        /// <summary>
        /// Divides every delivery duration and delay and scales path progress, so a value of 2
        /// makes the delivery twice as fast while reaching the same path positions.
        /// </summary>
        public float speedFactor = 1f;

        /// <summary>
        /// Run after Delivering or Arriving finishes.
        /// </summary>
        public EventDelegate onLand;

        public BezierPath outPath;
        public BezierPath inPath;

        public GameObject XmasEffectContainer;
        public Transform XmasEffectTransform;

        public GameObject EffectContainer;
        public Transform EffectTransform;
        /// <summary>
        /// Reward effect instance, created on the first show and after that only toggled on and
        /// off.
        /// </summary>
        private GameObject effect;

        /// <summary>
        /// Open tip dialog, if any; while it exists no new tip is created and taps go to it.
        /// </summary>
        private TipDialogIndicator TipDialog;
        private int tipTimeInterval;

        /// <summary>
        /// True only when an animator exists and its layer 0 is currently in the named state.
        /// </summary>
        private bool isAniName(string name) {
            return animator != null && animator.GetCurrentAnimatorStateInfo(0).IsName(name);
        }

        public IEnumerator Init() {
            // Runs first so the Fly1 play below and all later triggers use the Christmas animator
            // when it is swapped in.
            this.SetAimit();

            if (Farm.Instance.user.BoardQuestAuxiliary.Reward != null) {
                animator.Play("Fly1");
                ShowRewardEffect();
            }

            this.tipTimeInterval = SettingData.GetSettingValueAsInteger("AimitTipTimer", 600);

            int current = 0;
            string animKey;
            while (true) {
                yield return new WaitForSeconds(1f);
                ++current;

                if (this.TipDialog != null) {
                    // Refreshed every tick, so the tip is hidden while visiting another farm and
                    // shown again on return.
                    this.TipDialog.gameObject.SetActive(!User.Instance.IsVisiting);
                }

                // With the default of 600, a tip is tried every ten minutes; the counter resets
                // even when the attempt is skipped, so a skipped tip waits a full interval.
                if (current >= this.tipTimeInterval) {
                    current = 0;

                    if (this.TipDialog != null
                        || this.isMoving
                        || !Tutorial.Tutorial.Instance.IsEnable(this)) {
                        continue;
                    }

                    // Quest tips are chosen whenever any board quest is complete.
                    var tipType = this.HasCompleteBoardQuest() ? AimitTipType.Quest : AimitTipType.Normal;

                    animKey = string.Empty;
                    var textKey = AimitTipData.GetTextKeyAndAnimKey(tipType, out animKey);

                    if (string.IsNullOrEmpty(textKey)) {
                        continue;
                    }

                    // A non-empty animation key makes the dialog an intro, and its callback fires
                    // that trigger on the animator.
                    bool isIntro = !string.IsNullOrEmpty(animKey);
                    this.TipDialog = TipDialogIndicator.Create(this.gameObject, textKey, isIntro, delegate () {
                        this.animator.SetTrigger(animKey);
                    });
                }
            }
        }

        private void SetAimit() {
            if (xmasAnimator == null || XmasEffectContainer == null || XmasEffectTransform == null) {
                return;
            }

            // Four comma-separated values: start month, start day, end month, end day.
            string[] xmasInfos = SettingData.GetSettingValue("XmasAimit", "12,20,12,25").Split(',');
            if (xmasInfos.Length != 4) {
                return;
            }

            int startMonth = int.Parse(xmasInfos[0]);
            int startDay = int.Parse(xmasInfos[1]);
            int endMonth = int.Parse(xmasInfos[2]);
            int endDay = int.Parse(xmasInfos[3]);

            var now = Timer.LocalNow();
            int month = now.Month;
            int day = now.Day;

            // Month and day are each checked against their own range; with the defaults, 22
            // December passes because 12 ≤ 12 ≤ 12 and 20 ≤ 22 ≤ 25.
            if (startMonth <= month && endMonth >= month
                 && startDay <= day && endDay >= day) {
                this.animator.gameObject.SetActive(false);
                this.xmasAnimator.gameObject.SetActive(true);

                // From here on, every animator call and the reward effect's parent and pose use
                // the Christmas set.
                this.animator = this.xmasAnimator;
                this.EffectContainer = this.XmasEffectContainer;
                this.EffectTransform = this.XmasEffectTransform;
            }
        }

        private bool HasCompleteBoardQuest() {
            foreach (var kv in User.Instance.BoardQuest) {
                if (kv.Value != null && kv.Value.IsCompleted(User.Instance)) {
                    return true;
                }
            }
            return false;
        }

        public void OnClick() {
            if (this.isMoving
                || User.Instance.IsVisiting
                || Farm.Instance.EditModeMgr.IsOnEditMode()) {
                return;
            }

            if (this.TipDialog != null) {
                this.TipDialog.OnClick();
                return;
            }

            if (User.Instance.BoardQuestAuxiliary.Reward != null) {
                // ReceiveReward must run before PlayAnim, because PlayAnim sets isMoving at once
                // and ReceiveReward would then return without claiming.
                this.ReceiveReward();
                StartCoroutine(this.PlayAnim(AimitTipType.Cheer, "Land"));
            } else {
                StartCoroutine(this.PlayAnim(AimitTipType.Normal, string.Empty));
            }
        }

        private IEnumerator PlayAnim(AimitTipType type, string animKeyPrefix) {
            this.isMoving = true;

            string animKey = string.Empty;
            var textKey = AimitTipData.GetTextKeyAndAnimKey(type, out animKey);
            // The prefix is joined to the looked-up key, for example "Land" plus the cheer key;
            // with an empty prefix and no key the result is empty and no trigger fires.
            animKey = string.Format("{0}{1}", animKeyPrefix, animKey);

            if (!string.IsNullOrEmpty(animKey)) {
                this.animator.SetTrigger(animKey);

                if (animKeyPrefix == "Land") {
                    // For the landing reaction, isMoving is cleared during the 4.5 s wait so taps
                    // are allowed; if Delivery or Hide sets it again meanwhile, the coroutine
                    // stops without opening a tip.
                    this.isMoving = false;
                    yield return new WaitForSeconds(4.5f);

                    if (this.isMoving) {
                        yield break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(textKey) && Tutorial.Tutorial.Instance.IsEnable(this) && this.TipDialog == null) {
                this.TipDialog = TipDialogIndicator.Create(this.gameObject, textKey);
            }

            this.isMoving = false;
        }

        private void ReceiveReward() {
            if (this.isMoving
                || User.Instance.BoardQuestAuxiliary.Reward == null) {
                return;
            }

            this.HideRewardEffect();

            var helper = new ActionHelper<ResponseBase>(new BoardQuestRewardAction(User.Instance.Context) { GameObject = this.gameObject }, false, !Tutorial.Tutorial.Instance.IsEnable());
            helper.StartCoroutine(
                (ResponseBase response) => {
                    return true;
                },
                (ResponseBase response) => {
                    // On failure the farm reconnects; both handlers return true.
                    Farm.Instance.Reconnect();
                    return true;
                });
        }

        public void Delivery() {
            StartCoroutine(this.Delivering());
        }

        private IEnumerator Delivering() {
            this.isMoving = true;
            this.HideRewardEffect();
            if (TipDialog != null) {
                TipDialog.Close();
            }
            
            this.animator.Play("Fly1");

            // Turns to face left over 0.8 s while the outward flight begins.
            HOTween.To(this.transform, 0.8f, "rotation", Quaternion.LookRotation(Vector3.left), false, EaseType.Linear, 0f);

            float time = 0f;
            while (true) {
                time += Time.deltaTime;
                // The path parameter grows with time and speedFactor, and the loop ends at
                // 8/speedFactor seconds, so t ends near 3.2; with speedFactor 2 it stops at 4 s
                // with t = 0.4 × 4 × 2.
                float speed = 0.4f * time * this.speedFactor;

                // 아이템 배달 시, Outer Path 구간의 거리.
                // 사용 가능한 경로가 수정되어 배달 코스가 변경되면 위 값을 적절히 수정해주어야 한다.
                Vector3 to = this.outPath.GetPositionByT(speed);

                this.transform.position = to;

                Vector3 shadowPos = this.shadow.transform.position;
                // Keeps the shadow at the mirrored height below the ground; a height of 1.5 puts
                // it at -1.5, and a negative height clamps it to 0.
                shadowPos.y = Mathf.Min(0f, -this.transform.position.y);
                this.shadow.transform.position = shadowPos;

                if (time >= 8f / this.speedFactor) {
                    break;
                }

                yield return null;
            }

            time = 0f;

            // Three turns are queued up front with delays of 6, 8 and 9 s scaled by speedFactor,
            // so the character faces back, then right, then forward along inPath.
            HOTween.To(this.transform, 2f / this.speedFactor, "rotation", Quaternion.LookRotation(Vector3.back), false, EaseType.Linear, 6f / this.speedFactor);
            HOTween.To(this.transform, 1f / this.speedFactor, "rotation", Quaternion.LookRotation(Vector3.right), false, EaseType.Linear, 8f / this.speedFactor);
            HOTween.To(this.transform, 1f / this.speedFactor, "rotation", Quaternion.LookRotation(Vector3.forward), false, EaseType.Linear, 9f / this.speedFactor);

            while (true) {
                time += Time.deltaTime;
                float speed = 0.4f * time * this.speedFactor;

                Vector3 to = this.inPath.GetPositionByT(speed);

                this.transform.position = to;

                Vector3 shadowPos = this.shadow.transform.position;
                shadowPos.y = Mathf.Min(0f, -this.transform.position.y);
                this.shadow.transform.position = shadowPos;

                // Ends after 10/speedFactor seconds, when t has reached about 4.0.
                if (time > 10f / this.speedFactor) {
                    break;
                }

                yield return null;
            }

            ShowRewardEffect();
            this.isMoving = false;

            if (onLand != null) {
                onLand.Execute();
            }
        }

        private void ShowRewardEffect() {
            if (effect == null) {
                // Returns without showing anything when the prefab fails to load or instantiate.
                GameObject effectRes = Assets.Load<GameObject>("Effect/ID11.prefab");
                if (effectRes == null)
                    return;

                effect = GameObject.Instantiate(effectRes) as GameObject;
                if (effect == null)
                    return;

                // Parented to whichever container is current, so after the Christmas swap the
                // effect follows the Christmas model.
                effect.transform.parent = EffectContainer.transform;
                effect.transform.position = EffectTransform.position;
                effect.transform.rotation = EffectTransform.rotation;
                effect.transform.localScale = EffectTransform.localScale;
            }

            effect.SetActive(true);
        }

        private void HideRewardEffect() {
            if (effect == null)
                return;
            effect.SetActive(false);
        }

        public void Hide() {
            // Marks the character as moving so taps and tips are ignored while it is hidden, until
            // a landing clears the flag.
            isMoving = true;
            gameObject.SetActive(false);
        }

        public void Arrive() {
            this.gameObject.SetActive(true);
            StartCoroutine(Arriving());
        }

        private IEnumerator Arriving() {
            this.isMoving = true;

            this.transform.rotation = Quaternion.LookRotation(Vector3.left);

            float duration = 8f;
            this.animator.Play("Fly0");
            // Starts at transforms[3] and eases to transforms[1] over 8 s in Fly0.
            this.transform.position = this.transforms[3].position;

            HOTween.To(this.transform, duration, "position", this.transforms[1].position, false, EaseType.EaseOutSine, 0f);
            yield return new WaitForSeconds(duration);

            duration = 1f;
            this.animator.SetTrigger("Land");

            // Final 1 s landing: moves to transforms[0], levels the rotation and shrinks the
            // shadow to 0.7 as the character nears the ground.
            HOTween.To(this.transform, duration, "position", this.transforms[0].position);
            HOTween.To(this.transform, duration, "rotation", Quaternion.Euler(Vector3.right), false, EaseType.Linear, 0f);
            HOTween.To(this.shadow.transform, duration, "localScale", new Vector3(0.7f, 0.7f, 1f));

            yield return new WaitForSeconds(duration);
            ShowRewardEffect();
            this.isMoving = false;

            if (onLand != null) {
                onLand.Execute();
            }
        }

        
    }
}
