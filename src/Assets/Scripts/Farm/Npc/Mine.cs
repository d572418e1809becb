using System.Collections;
using Melvator.UI.FloatingUI;
using UnityEngine;

namespace Melvator.Farm.Npc
{
    /// <summary>
    /// The miners of the mine (BasicObj's mine). Mining plays their animations (Anim); when the animations end the ore
    /// is shown (IsShowOre) on the mine's product list. A tap during the mining skips it (BasicObj).
    /// </summary>
    public class Mine : MonoBehaviour
    {
        private const string WaitAnim = "Wait";

        public Animator[] Anim;

        private BasicObj basicObj;
        private FloatingProductList listUI;
        private bool isMining;
        private Coroutine mining;

        /// <summary>
        /// The mined ore has been revealed.
        /// </summary>
        public bool IsShowOre { get; private set; }

        /// <summary>
        /// The miners are at work: set when mining starts (the ore is hidden until they are done) and when it is cut short.
        /// </summary>
        public bool IsMining
        {
            get
            {
                return this.isMining;
            }

            set
            {
                if (this.isMining == value)
                {
                    return;
                }
                this.isMining = value;

                if (this.mining != null)
                {
                    this.StopCoroutine(this.mining);
                    this.mining = null;
                    this.IsShowOre = true;
                }
                if (value)
                {
                    this.IsShowOre = false;
                    this.mining = this.StartCoroutine(this.Mining());
                }
            }
        }

        public void Init(ref BasicObj basicObj, ref FloatingProductList listUI)
        {
            this.basicObj = basicObj;
            this.listUI = listUI;
            if (this.Anim == null || this.Anim.Length == 0)
            {
                this.Anim = this.GetComponentsInChildren<Animator>(true);
            }
            this.IsShowOre = basicObj != null && basicObj.Model != null && basicObj.Model.Producing.Count > 0;
        }

        private IEnumerator Mining()
        {
            yield return null;

            float length = 0f;
            foreach (Animator animator in this.Anim)
            {
                if (animator != null)
                {
                    length = Mathf.Max(length, animator.GetCurrentAnimatorStateInfo(0).length);
                }
            }
            if (length > 0f)
            {
                yield return new WaitForSeconds(length);
            }

            foreach (Animator animator in this.Anim)
            {
                if (animator != null)
                {
                    animator.Play(WaitAnim);
                }
            }

            this.mining = null;
            this.isMining = false;
            this.IsShowOre = true;
            if (this.listUI != null && this.basicObj != null && this.basicObj.Model != null)
            {
                this.listUI.Refresh(this.basicObj.Model.Producing);
            }
        }
    }
}
