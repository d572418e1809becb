/*
 * Dialog for too little Melvator experience: OK just closes it, while the guide button closes it
 * and opens MelvatorGuideUI on tab 0, handing over the MelvatorInfoUI given to Init.
 */
using UnityEngine;
using Melvator.UI.Large;
using Melvator.UI.Screen;

namespace Melvator.UI.Medium
{
    public class NotEnoughMelvatorExpUI : UIBase
    {
        private MelvatorInfoUI parentUI;

        public void Init(MelvatorInfoUI parentUI)
        {
            this.parentUI = parentUI;
            return;
        }

        public void ClickOk()
        {
            this.Close();

            return;
        }

        public void OpenMelvatorGuide()
        {
            this.Close();

            MelvatorGuideUI ui = UIManager.Instance.Open<MelvatorGuideUI>();
            if (ui != null)
            {
                // Passes whatever Init received, which is null if Init was never called.
                ui.Show(this.parentUI);
                ui.SelectTab(0);
            }

            return;
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
            return;
        }
    }
}
