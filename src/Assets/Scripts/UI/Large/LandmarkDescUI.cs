using UnityEngine;
using Melvator.UI.Screen;
using Melvator.UI.Slot;

namespace Melvator.UI.Large
{
    /// <summary>
    /// Description of a landmark shown from the farm shop: its LandmarkDescSlot cycles through the landmark's levels
    /// with their time reduction and green points.
    /// </summary>
    public class LandmarkDescUI : UIBase
    {
        public LandmarkDescSlot Slot;

        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            if (Slot != null)
            {
                Slot.OnClose();
            }

            UIManager.Instance.Close(this);
            FarmUI.Instance.bottom.SlideUp();
        }

        public void Init(string dataId)
        {
            if (Slot == null || string.IsNullOrEmpty(dataId))
            {
                Close();
                return;
            }

            Slot.SetSlot(dataId);
        }
    }
}
