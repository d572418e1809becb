/*
 * Destroys its GameObject after a pause. Unity runs Start as a coroutine that waits delay seconds,
 * fades the object to zero alpha when fadeOutDuration is positive, reports the stored experience
 * values, and then destroys the object once the fade time has passed.
 */
using System.Collections;
using UnityEngine;

using Melvator.Log;

using Melvator.Farm;

namespace Melvator.Effect
{
	public class DelayedDestroy : MonoBehaviour
	{
		public float delay;
		public float fadeOutDuration;
		private int exp;
		private int levelUp;

		private IEnumerator Start()
		{
			yield return new WaitForSeconds(delay);

			ColorObject color = null;
			if (fadeOutDuration > 0f)
			{
				color = gameObject.AddComponent<ColorObject>();
				color.selectedShader = "Melvator/Transparent";
			}

			if (fadeOutDuration > 0f && null != color)
			{
				Color endColor = new Color(1f, 1f, 1f, 0f);
				StartCoroutine(color.Tween(endColor, fadeOutDuration, false));
			}

			Melvator.Farm.User.Instance.EventEarnExp(gameObject, this.exp, this.levelUp);

			Destroy(gameObject, fadeOutDuration);
		}

		/// <summary>
		/// Call this before delay elapses, because Start reads these values only after its wait.
		/// </summary>
		public void SetExp(int exp, int levelUp)
		{
			this.exp = exp;
			this.levelUp = levelUp;
		}
	}
}
