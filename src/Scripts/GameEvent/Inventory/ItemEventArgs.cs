/*
 * Event payload for an item change by id and count, with three display flags.
 */
using UnityEngine;
using System;

namespace Melvator
{
    namespace GameEvent
    {
        public class ItemEventArgs : EventArgs
        {
            /// <summary>
            /// The two-argument form turns drop display and gauge on and bonus off; the
            /// five-argument form sets all three flags explicitly.
            /// </summary>
            public ItemEventArgs(string dataId, int count)
            {
                DataId = dataId;
                Count = count;
                ShowDropItem = true;
                ShowGauge = true;
                ShowBonus = false;
            }
            public ItemEventArgs(string dataId, int count, bool showDropItem, bool showGauge, bool showBonus)
            {
                DataId = dataId;
                Count = count;
                ShowDropItem = showDropItem;
                ShowGauge = showGauge;
                ShowBonus = showBonus;
            }            
            public string DataId { get; set; }
            public int Count { get; set; }
            public bool ShowDropItem { get; set; }
            public bool ShowGauge { get; set; }
            public bool ShowBonus { get; set; }
        }
    }
}
