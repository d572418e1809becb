using System.Collections;
using UnityEngine;

namespace Melvator.Util
{
    /// <summary>
    /// The firework of the level-up and result screens: Start (at its first frame, and each time the screen
    /// shows it again) plays every tween of the firework from the beginning, after delay seconds.
    /// </summary>
    public class EffectFirework : MonoBehaviour
    {
        public float delay;

        public void Start()
        {
            StopAllCoroutines();
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(Play());
            }
        }

        private IEnumerator Play()
        {
            if (this.delay > 0f)
            {
                yield return new WaitForSeconds(this.delay);
            }

            foreach (UITweener tween in GetComponentsInChildren<UITweener>(true))
            {
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }
    }
}
