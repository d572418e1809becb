/*
 * A window whose only path is closing: by button or back, it first reopens OptionUI when
 * SetBackToOption was called.
 */
using UnityEngine;
namespace Melvator
{
	namespace UI
	{
		namespace Large
		{
			public class OptionSuccessionUI : UIBase
			{
				private bool backToOption = false;
				public void SetBackToOption()
				{
					backToOption = true;
				}
				public override void OnBackBtn()
				{
					OnClose();
				}
				public void OnClose()
				{
					if (true == backToOption)
						UIManager.Instance.Open<OptionUI>();
					UIManager.Instance.Close(this);
				}
			}
		}
	}
}
