/*
 * Confirmation popup for a pamphlet refresh. It shows the PamphletRefreshCost setting (2 by
 * default), and on confirm it asks the PamphletUI given to SetPamphletUI to refresh and then
 * closes. SetPamphletUI has to come first.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Sound;
using Melvator.UI.Screen;

namespace Melvator.UI.small
{
    public class PamphletRefreshUI : UIBase
    {
        public UILabel cashLabel;
        private PamphletUI pamphletUI;

        public void SetPamphletUI(PamphletUI pamphletUI)
        {
            this.pamphletUI = pamphletUI;
            cashLabel.text = (SettingData.GetSettingValueAsInteger("PamphletRefreshCost", 2)).ToString();
        }

        public void OnRefresh ()
        {
            pamphletUI.InstantRefresh ();
            OnClose ();
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }
    }
}
