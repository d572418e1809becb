/*
 * Lists the player's Melvators in a scroll list, with an installed-count label and a DP usage
 * label. Show snapshots the user's Melvator IDs, and the list's SetSlot callback fills a slot for
 * each ID and an empty slot for any index past them. FocusSlot scrolls to a Melvator by its
 * position in the same dictionary order that Show used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Melvator.Farm;
using Melvator.Data;
using Melvator.Types;
using Melvator.Model;
using Melvator.Util;
using Melvator.UI.Slot;
using Melvator.UI.Screen;

namespace Melvator.UI.Large
{
    public class MelvatorListUI : UIBase
    {
        public UILabel  LabelMelvatorCount;
        public UILabel  LabelDP;
        public ScrollList List;

        List<string> objectId;

        public void Close()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        public void Show()
        {
            Show(null);
        }

        /// <summary>
        /// The melvatorObjectId argument is not read here; FocusSlot does the scrolling separately.
        /// </summary>
        public void Show(string melvatorObjectId)
        {
            objectId = new List<string>();
            if(null != User.Instance.Qltons && 0 < User.Instance.Qltons.Count)
            {
                foreach(var unused in User.Instance.Qltons)
                {
                    objectId.Add(unused.Key);
                }
            }
            
            ShowMelvatorRemainCount();
            ShowDP();

            int maxCount = SettingData.GetSettingValueAsInteger("MelvatorMaxBuyCount", 10);
            // Owned IDs plus one trailing slot, capped by the MelvatorMaxBuyCount setting (default
            // 10). For example, 3 owned give 4 slots, and 12 owned give 10.
            int slotCount = Mathf.Min(objectId.Count + 1, maxCount);
            List.Init(slotCount, SetSlot);
        }

        public void FocusSlot(string melvatorObjectId)
        {
            if(null == User.Instance.Qltons || 0 >= User.Instance.Qltons.Count) { return; }

            // The index comes from enumerating Qltons, which matches the list order only while the
            // dictionary is unchanged since Show.
            int index = 0;
            foreach(var unused in User.Instance.Qltons)
            {
                if(unused.Key == melvatorObjectId)
                {
                    if(null != List) { List.MoveToIndex(index); }
                    return;
                }
                ++index;
            }
        }

        public void ShowMelvatorRemainCount()
        {
            int currCount = 0;
            int maxCount = SettingData.GetSettingValueAsInteger("MelvatorMaxCount", 10);
            if(null != User.Instance.Qltons && 0 < User.Instance.Qltons.Count)
            {
                foreach(KeyValuePair<string, MelvatorModel> pair in User.Instance.Qltons)
                {
                    // Counts only Melvators whose facility record exists and is flagged IsStored.
                    // The maximum comes from the MelvatorMaxCount setting (default 10).
                    if(false == User.Instance.Facility.ContainsKey(pair.Key) || false == User.Instance.Facility[pair.Key].IsStored)
                    {
                        continue;
                    }

                    ++currCount;
                }
            }
            
            LabelMelvatorCount.text = L.Format("Melvator.InstallCount", currCount, maxCount);
        }

        public void ShowDP()
        {
            if(null == LabelDP)
            {
                return;
            }

            StaticObjects so = StaticObjects.Instance;
            LabelDP.text = string.Format("{0}/{1}", so.UsingDP, so.TotalDP);
        }

        public void SetSlot(ScrollListItem item, int index)
        {
            MelvatorListSlot slot = item as MelvatorListSlot;
            if(null == slot)
                return;

            // An index past the snapshot, or an ID no longer owned, shows the empty slot.
            if(null != objectId && index < objectId.Count && User.Instance.Qltons.ContainsKey(objectId[index]))
                slot.SetSlot(this, objectId[index]);
            else
                slot.SetSlotEmpty(this);
        }

        public void OpenMelvatorGuide()
        {
            MelvatorGuideUI ui = UIManager.Instance.Open<MelvatorGuideUI>();
            if(null != ui) { ui.SelectTab(3); }
        }
    }
}
