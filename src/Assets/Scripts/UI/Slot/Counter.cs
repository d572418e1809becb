/*
 * Animates a number stepping from StartCount toward EndCount using two labels and a short position
 * tween. Start picks the direction: counting up begins at 0 and sets cheknum to 1, while counting
 * down begins at StartCount. Each pointup call replays the tween, moves the old value to label1
 * and the next value to label0, and clamps at EndCount. Once the end is reached it sets chek and
 * enables nextTween, which chains into the next animation.
 */
using UnityEngine;

namespace Melvator.UI.Slot
{
	[RequireComponent (typeof(TweenPosition))]
	public class Counter : MonoBehaviour {

		public UILabel label0;
		public UILabel label1;
		public int StartCount;
		public int EndCount;
		public bool chek;

		public TweenPosition nextTween;

		public TweenPosition tween;
	
		private int count;

		public int cheknum;

		public int chekplusnum;


			public void Start()
		{
			cheknum = 0;

			tween = GetComponent<TweenPosition> ();
			// Each step's tween lasts 0.04 seconds and starts with no delay.
			tween.duration = 0.04f;
			tween.delay = 0;

			// When the two counts are equal, count stays 0 and cheknum stays 0, so pointup takes
			// the counting-down branch and finishes at once for any EndCount of zero or more.
			if (StartCount < EndCount) {
				count = 0;
				cheknum = 1;

				label1.text = count.ToString ();
				count++;
				label0.text = count.ToString ();
			} else if (StartCount > EndCount) {
				count = StartCount;
				label1.text = count.ToString ();
				count = count - 1;
				label0.text = count.ToString ();
			}
		}

		public void pointup()
		{
			if(cheknum >= 1)
			{

				// Counting up ends when count has reached EndCount.
				if (count > EndCount-1) {
					chek = true;

					if(null != nextTween)
					{
					 	nextTween.enabled = true;
					}
				} else {
					tween.ResetToBeginning ();
					tween.PlayForward ();

					label1.text = count.ToString ();

					// The step is EndCount divided by ten times its digit count, with a minimum of
					// 1. For EndCount 5000 that is 5000 / 40 = 125, so about 40 steps.
					int c = EndCount.ToString().Length * 10;
					count += Mathf.Max (1, EndCount / c);

					if( count > EndCount){
						count = EndCount;
					}

					label0.text = count.ToString ();

				}
			}
			else if(cheknum < 1)
			{
				chekplusnum = 1;

				// Counting down ends when count is at or below EndCount.
				if (count < EndCount+1) {
					chek = true;
					if(null != nextTween)
						nextTween.enabled = true;
				} else {
					tween.ResetToBeginning ();
					tween.PlayForward ();

					label1.text = count.ToString ();

					// The down step is based on StartCount the same way; StartCount 300 gives 300
					// / 30 = 10 per step.
					int b = StartCount.ToString().Length * 10;
					count -= Mathf.Max (1, StartCount / b);

					if( count < EndCount){
						count = EndCount;
					}

					label0.text = count.ToString ();

				}


			}

		}

	}
}
