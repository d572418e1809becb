/*
 * Popup that shows a landmark slot at scale 2.5 for the object id given to Init, and leaves the
 * slot unset when no landmark data is found.
 */
using Melvator.Data;
using Melvator.Types;
using Melvator.UI.Slot;
using Melvator.Farm;

namespace Melvator.UI.small
{
    public class LandmarkLevelMaxUI : UIBase
    {
        public LandmarkSlot Slot;

        public void Init(string objId)
        {
            LandmarkData data;
            if (User.Instance.TryGetLandmarkData(objId, out data) == false)
            {
                return;
            }

            Slot.SetSlot(data, 2.5f);
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }
    }
}
