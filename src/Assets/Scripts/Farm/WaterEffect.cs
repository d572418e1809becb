using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The ripple effect of a touch on the water: it lasts as long as the longest of its animations.
    /// </summary>
    public class WaterEffect : MonoBehaviour
    {
        /// <summary>
        /// The length, in seconds, of the longest animation the effect plays.
        /// </summary>
        public float GetAnimationLongestLength()
        {
            float longest = 0f;
            foreach (Animator animator in this.GetComponentsInChildren<Animator>(true))
            {
                longest = Mathf.Max(longest, animator.GetCurrentAnimatorStateInfo(0).length);
            }
            return longest;
        }
    }
}
