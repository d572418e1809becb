/*
 * Two event payloads. One carries a single data id and is the base for several other event args;
 * the other carries whether requested help remains.
 */
using UnityEngine;
using System;

namespace Melvator
{
    namespace GameEvent
    {
        public class CommonEventArgs : EventArgs
        {
            public CommonEventArgs(string dataId)
            {
                DataId = dataId;
            }
            public string DataId { get; set; }
        }

        public class CheckAdvIndicatorEventArgs : EventArgs
        {
            public CheckAdvIndicatorEventArgs(bool isRequestedHelpRemain)
            {
                IsRequestedHelpRemain = isRequestedHelpRemain;
            }
            public bool IsRequestedHelpRemain { get; set; }
        }
    }
}
