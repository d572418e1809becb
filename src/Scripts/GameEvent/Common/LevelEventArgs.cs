/*
 * Event payload carrying one level-up value as an int.
 */
using UnityEngine;
using System;

namespace Melvator
{
    namespace GameEvent
    {
        public class LevelEventArgs : EventArgs
        {
            public LevelEventArgs(int levelUp)
            {
                LevelUp = levelUp;
            }

            public int LevelUp { get; set; }
        }
    }
}
