using System.Collections;
using Melvator.UI;
using Melvator.UI.Large;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The adventure airship at the dock (AdvManager): it comes when an adventure request arrives and leaves when the
    /// adventure ends, taking the delivered goods (Rewards) with it when it was completed. It is moving while its
    /// arrival or departure animation plays.
    /// </summary>
    public class AdvAirship : MonoBehaviour
    {
        private const string ComeAnim = "Come";
        private const string LeaveAnim = "Leave";
        private const string IdleAnim = "Idle";
        private const string WaitAnim = "Wait";

        public GameObject Rewards;

        private Animator animator;

        public bool IsMoving { get; private set; }

        /// <summary>
        /// The animation state last played.
        /// </summary>
        public string CurrentAnim { get; private set; }

        public void Init()
        {
            this.StopAllCoroutines();
            this.IsMoving = false;
            this.animator = this.GetComponentInChildren<Animator>(true);
        }

        public void SetAnim(string animName)
        {
            this.CurrentAnim = animName;
            if (this.animator == null)
            {
                this.animator = this.GetComponentInChildren<Animator>(true);
            }
            if (this.animator != null)
            {
                this.animator.Play(animName);
            }
        }

        public void Come()
        {
            this.gameObject.SetActive(true);
            this.StopAllCoroutines();
            this.StartCoroutine(this.Move(ComeAnim, true));
        }

        public void Leave(bool completed)
        {
            if (this.Rewards != null)
            {
                this.Rewards.SetActive(completed);
            }

            if (!this.gameObject.activeInHierarchy)
            {
                this.IsMoving = false;
                this.SetAnim(WaitAnim);
                this.gameObject.SetActive(false);
                return;
            }

            this.StopAllCoroutines();
            this.StartCoroutine(this.Move(LeaveAnim, false));
        }

        /// <summary>
        /// Opens the adventure in progress (the player's, or the visited friend's to help with).
        /// </summary>
        public void ShowMainUI()
        {
            UIManager.Instance.Open<AdvMainUI>();
        }

        private IEnumerator Move(string animName, bool stays)
        {
            this.IsMoving = true;
            this.SetAnim(animName);
            yield return null;

            float length = this.animator != null ? this.animator.GetCurrentAnimatorStateInfo(0).length : 0f;
            if (length > 0f)
            {
                yield return new WaitForSeconds(length);
            }

            this.IsMoving = false;
            if (stays)
            {
                this.SetAnim(IdleAnim);
            }
            else
            {
                this.SetAnim(WaitAnim);
                this.gameObject.SetActive(false);
            }
        }
    }
}
