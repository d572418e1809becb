/*
 * Event payload for a currency change by id and count; ShowDropItem is true when the argument is
 * omitted.
 */
using UnityEngine;
using System;

namespace Melvator
{
    namespace GameEvent
    {
        public class CurrencyEventArgs : EventArgs
        {
            public CurrencyEventArgs(string dataId, int count, bool showDropItem = true)
            {
                DataId = dataId;
                Count = count;
                ShowDropItem = showDropItem;
            }
            public string DataId { get; set; }
            public int Count { get; set; }
            public bool ShowDropItem { get; set; }
        }
    }
}
