/*
 * Shows a pageable detail view of items sold in the Melvator shop. Init gathers the matching sales
 * entries and keeps one per ObjectId. It then finds the entry whose ObjectId equals dataId and
 * shows it in Slot, or closes the screen if there are no entries or no match. OnPrev and OnNext
 * step through the list and re-render through UpdateInfo, which also updates the buttons. Init
 * must run before paging, because data is null until then. Closing also slides the farm bottom bar
 * back up.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.Util;
using Melvator.Data;

namespace Melvator.UI.Large
{
    public class MelvatorDescUI : UIBase
    {
        public MelvatorDescSlot Slot;
        public GameObject BtnPrev;
        public GameObject BtnNext;

        private List<SalesInformationData> data;
        /// <summary>
        /// -1 means nothing is selected; if dataId matches no entry, Init leaves it at -1 and
        /// closes.
        /// </summary>
        private int currentIdx = -1;
        
        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
            FarmUI.Instance.bottom.SlideUp();
        }

        public void Init(string dataId)
        {
            // Keeps only Melvator-shop entries and leaves out the factory object.
            List<SalesInformationData> salesInfos = (from x in Data.ConstData.Instance.SalesInformation.Values
                                           where x.ShopType == ShopType.Melvator && x.ObjectId != Define.MelvatorFactoryId
                                           select x).ToList();

            if (salesInfos == null || salesInfos.Count <= 0)
            {
                Close();
                return;
            }

            // Keeps the first entry per ObjectId, in the order Values yields them; two entries
            // with ObjectId "a" leave only the first in data.
            HashSet<string> objectIds = new HashSet<string>();
            data = new List<SalesInformationData>();
            for (int i = 0; i < salesInfos.Count; ++i)
            {
                if (objectIds.Contains(salesInfos[i].ObjectId))
                    continue;

                objectIds.Add(salesInfos[i].ObjectId);
                data.Add(salesInfos[i]);
            }

            for (int i = 0; i < data.Count; ++i)
            {
                if (data[i].ObjectId == dataId)
                {
                    currentIdx = i;
                    break;
                }
            }

            // dataId was not among the deduplicated entries, so there is nothing to show.
            if (currentIdx == -1)
            {
                Close();
                return;
            }

            UpdateInfo();
        }

        void UpdateInfo()
        {
            Slot.SetSlot(data[currentIdx].ObjectId);
            SetBtn();
        }

        void SetBtn()
        {
            // Hides each button at its end of the list; with 3 entries, index 0 shows only Next
            // and index 2 shows only Prev.
            BtnPrev.SetActive(currentIdx > 0);
            BtnNext.SetActive(currentIdx < data.Count - 1);
        }

        public void OnPrev()
        {
            // Repeats the bounds that SetBtn uses, so a stray call at either end changes nothing.
            if (currentIdx <= 0)
                return;

            currentIdx--;
            UpdateInfo();
        }

        public void OnNext()
        {
            if (currentIdx >= data.Count - 1)
                return;

            currentIdx++;
            UpdateInfo();
        }
    }
}
