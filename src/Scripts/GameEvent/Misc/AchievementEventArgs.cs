/*
 * Achievement event payload built on the data-id args, adding an achievement type that the
 * one-argument constructor sets to Main.
 */
using UnityEngine;
using System;
using Types = Melvator.Types;
using Data = Melvator.Data;

namespace Melvator
{
    namespace GameEvent
    {
        public class AchievementEventArgs : CommonEventArgs
        {
            public AchievementEventArgs(string dataId) : base(dataId)
            {
                Type = Types.AchievementType.Main;
            }

            public AchievementEventArgs(string dataId, Types.AchievementType type) : base(dataId)
            {
                Type = type;
            }

            public Types.AchievementType Type { get; set; }
        }
    }
}
