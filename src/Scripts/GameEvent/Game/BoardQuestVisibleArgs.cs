/*
 * Event payload carrying a single board quest index as an int.
 */
using UnityEngine;
using System;
using Types = Melvator.Types;
using Data = Melvator.Data;
using Net = Melvator.Network;

namespace Melvator
{
    namespace GameEvent
    {
        public class BoardQuestVisibleArgs : EventArgs
        {
            public BoardQuestVisibleArgs(int index)
            {
                Index = index;
            }

            public int Index { get; set; }
        }
    }
}
