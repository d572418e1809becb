/*
 * Guide screen whose only behavior is closing itself through UIManager.
 */
using Melvator.Farm;
using Melvator.Social;
using Melvator.Types;

namespace Melvator.UI.Large
{
	public class AdvGuideUI : UIBase
	{
		public void OnClose()
		{
			UIManager.Instance.Close (this);
		}
	}
}
