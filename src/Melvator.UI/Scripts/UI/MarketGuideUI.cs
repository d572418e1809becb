/*
 * Shows a market pamphlet whose timer label is filled with a fixed duration when the window
 * starts, and closes through UIManager.
 */
using UnityEngine;
using Melvator.Util;

namespace Melvator.UI.Large
{
    public class MarketGuideUI : UIBase
    {
        public UILabel LabelTimer;

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        void Start()
        {
            var duration = 4980;
            if (LabelTimer != null)
            {
                LabelTimer.text = L.Format("Pamphlet.Timer", Timer.ToString(duration));
            }
        }
    }
}
