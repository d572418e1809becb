/*
 * Event payload carrying a single experience amount as an int.
 */
using UnityEngine;
using System;

namespace Melvator
{
    namespace GameEvent
    {
        public class ExpEventArgs : EventArgs
        {
            public ExpEventArgs(int exp)
            {
                Exp = exp;
            }

            public int Exp { get; set; }
        }
    }
}
