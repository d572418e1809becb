/*
 * One row in the facility time-reduce picker. SetInfo draws a facility's icon and name, decides
 * whether the row is closed, and keeps the owning FacilityTimeReduceSelectUI, the slot index and
 * the facility. OnClickSlot forwards a click to that UI unless the row is closed or selection is
 * disabled.
 */
using UnityEngine;

using Melvator.Data;
using Melvator.Farm;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.UI.Large;
using Melvator.Util;

namespace Melvator.UI.Slot
{
    public class FacilityTimeReduceSlot : MonoBehaviour
    {
        public UISprite Icon;
        public UILabel LabelName;

        public UILabel LabelProducing;
        public UILabel LabelApplied;

        public GameObject Check;

        private FacilityTimeReduceSelectUI ui;
        private Facility facility;
        private int index;

        private bool isClosed;
        private bool isDisabledSelect;

        public void SetInfo(FacilityTimeReduceSelectUI ui, int index, string decoObjectId, string decoId, Facility facility, bool isDisabledSelect, bool isChecked)
        {
            this.ui = ui;
            this.index = index;
            this.facility = facility;
            this.isDisabledSelect = isDisabledSelect;

            float scale = (facility.DataId == Define.FishFarmId) ? 0.8f : 0.9f;
            UIHelper.SetFacilityIcon(Icon, facility.DataId, scale);
            LabelName.text = L.Facility(facility.DataId);

            LabelProducing.text = L.Get("TimeReduce.No.Producing", true);
            LabelApplied.text = L.Get("TimeReduce.No.Applied", true);
            Check.SetActive(isChecked);

            int completedCount = facility.Model.GetCompletedCount(User.Instance);
            // Items still running are those in Producing that are not yet completed. Example: 3
            // producing with 1 completed leaves 2, which shows the producing label.
            int producingCount = facility.Model.Producing.Count - completedCount;

            // 생산중
            if (producingCount > 0)
            {
                LabelProducing.gameObject.SetActive(true);
                LabelApplied.gameObject.SetActive(false);
            }
            // 완료가 나오고 해도 이미 적용됨
            else
            {
                LabelProducing.gameObject.SetActive(false);
                // With nothing running, the applied label appears only when this row is not
                // checked and the facility already has a TimeReduceDecoObjectId.
                LabelApplied.gameObject.SetActive(!Check.activeSelf && !string.IsNullOrEmpty(facility.Model.TimeReduceDecoObjectId));
            }

            // A row with either label showing is closed: its icon drops to 0.3 alpha and
            // OnClickSlot ignores it.
            isClosed = LabelProducing.gameObject.activeSelf || LabelApplied.gameObject.activeSelf; // 닫힌 시설

            Icon.alpha = isClosed ? 0.3f : 1.0f;
        }

        public void OnClickSlot()
        {
            if (isClosed || isDisabledSelect)
                return;

            ui.OnClickSlot(index, facility.ObjectId, facility.DataId);
        }
    }
}
