/*
 * Flips an on/off switch by toggling four tweens together; each Toggle reverses its tween, so they
 * only stay in agreement if they start in matching states.
 */
using UnityEngine;

namespace Melvator.UI.Slot
{
	public class OptionToggleSlot : MonoBehaviour
	{
		public GameObject OnBg;
		public GameObject Btn;
		public GameObject Off;
		public GameObject On;
		
		// Events
		
		public void Toggle()
		{
			OnBg.GetComponent<TweenAlpha>().Toggle();
			Btn.GetComponent<TweenPosition>().Toggle();
			Off.GetComponent<TweenScale>().Toggle();
			On.GetComponent<TweenScale>().Toggle();
		}
	}
}
