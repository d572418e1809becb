/*
 * Provides a base panel that can replay its opening scale tween and keep a first-in-first-out
 * queue of ReuseData items for subclasses. ReuseData is an empty base type for those items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Melvator.UI
{
	public class ReuseData
	{
		
	}
	
	public class ReusableUI : UIBase
	{
		protected Queue<ReuseData> reuseDataList;

		TweenScale showTween;

		public void Reopen()
		{
			// The TweenScale is looked up once and cached. Without one, Reopen does nothing.
			if (null == showTween) {
				showTween = GetComponent<TweenScale>();	
			}

			if (null != showTween) {
				showTween.ResetToBeginning();
				showTween.PlayForward();	
			}
		}
		
		protected void AddReuseData(ReuseData reuseData)
		{
			if (reuseDataList == null)
				reuseDataList = new Queue<ReuseData>();
			
			reuseDataList.Enqueue(reuseData);
		}
		
		protected ReuseData GetReuseData()
		{
			// Returns null rather than throwing when the queue was never created or is empty.
			if (reuseDataList == null || reuseDataList.Count == 0)
				return null;
			
			return reuseDataList.Dequeue();
		}
		
		protected void ClearReuseData()
		{
			if (reuseDataList != null)
				reuseDataList.Clear();
		}
	}
}
