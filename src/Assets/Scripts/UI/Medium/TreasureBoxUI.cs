/*
 * Shows a cash amount and runs one of two callbacks: okCallback when the box is opened, and
 * cancelCallback when the panel is closed or backed out. Each path closes the panel before it runs
 * its callback.
 */
using UnityEngine;

namespace Melvator.UI.Medium
{
	public class TreasureBoxUI : UIBase
	{
		public UILabel LabelCashAmount;
		
		EventDelegate okCallback;
		EventDelegate cancelCallback;
		
		public override void OnBackBtn()
		{
			OnClose();
		}
		
		public void OnClose()
		{
			UIManager.Instance.Close(this);
			
			if (cancelCallback != null)
				cancelCallback.Execute();
		}
		
		public void Show(int cashAmount, EventDelegate okCallback, EventDelegate cancelCallback)
		{
			this.okCallback = okCallback;
			this.cancelCallback = cancelCallback;
			
			LabelCashAmount.text = cashAmount.ToString();
		}
		
		public void OnOpenBox()
		{
			UIManager.Instance.Close(this);
			
			if (okCallback != null)
				okCallback.Execute();
		}
	}
}
