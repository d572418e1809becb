/*
 * Guide panel whose only behaviour is closing itself through UIManager, passing an empty string.
 */
using UnityEngine;
using Melvator.Farm;

namespace Melvator.UI.Large
{
    public class CoworkGuideUI : UIBase
    {
        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}
