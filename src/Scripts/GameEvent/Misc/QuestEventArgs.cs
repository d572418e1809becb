/*
 * Quest event payload with a string type, new and complete flags, and an OpenUI flag that defaults
 * to false. The quest's data id is passed to the base args.
 */
using UnityEngine;
using System;

namespace Melvator
{
    namespace GameEvent
    {
        public class QuestEventArgs : CommonEventArgs
        {
            public QuestEventArgs(string type, string dataId, bool isNew, bool isComplete, bool openUI = false) : base(dataId)
            {
                Type = type;
                IsNew = isNew;
                IsComplete = isComplete;
                OpenUI = openUI;
            }

            public string Type { get; set; }
            public bool IsNew { get; set; }
            public bool IsComplete { get; set; }
            public bool OpenUI { get; set; }
        }
    }
}
