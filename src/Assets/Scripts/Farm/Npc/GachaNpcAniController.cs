using UnityEngine;

namespace Melvator.Farm.Npc
{
    /// <summary>
    /// The NPC beside the gacha machine: the state it is in and the animation it plays, and whether a gacha the player
    /// hasn't seen yet has opened (the NPC then calls for attention).
    /// </summary>
    public class GachaNpcAniController : MonoBehaviour
    {
        private Animator animator;

        public NPCSTATE State { get; private set; }

        /// <summary>
        /// The animation state last played.
        /// </summary>
        public string CurrentAnim { get; private set; }

        /// <summary>
        /// A gacha has opened that the player hasn't been shown yet.
        /// </summary>
        public bool IsFirstShow { get; private set; }

        public void Init(bool isFirstShow)
        {
            this.IsFirstShow = isFirstShow;
            this.State = NPCSTATE.Wait;
            this.animator = this.GetComponentInChildren<Animator>(true);
        }

        public void ChangeNpcState(NPCSTATE state, string animName)
        {
            this.State = state;
            this.CurrentAnim = animName;
            if (this.animator == null)
            {
                this.animator = this.GetComponentInChildren<Animator>(true);
            }
            if (this.animator != null && !string.IsNullOrEmpty(animName))
            {
                this.animator.Play(animName);
            }
        }
    }
}
