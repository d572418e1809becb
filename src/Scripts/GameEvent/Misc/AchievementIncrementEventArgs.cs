/*
 * Achievement progress payload built on the data-id args, adding a code and a total count. The
 * one-argument form sets these to an empty code and zero.
 */
using UnityEngine;
using Types = Melvator.Types;
using Data = Melvator.Data;

namespace Melvator
{
    namespace GameEvent
    {
        public class AchievementIncrementEventArgs : CommonEventArgs
        {
            public AchievementIncrementEventArgs(string dataId) : base(dataId)
            {
                Code = string.Empty;
                TotalCount = 0;
            }

            public AchievementIncrementEventArgs(string dataId, string code, int totalCount) : base(dataId)
            {
                Code = code;
                TotalCount = totalCount;
            }

            public string Code { get; set; }
            public int TotalCount { get; set; }
        }
    }
}
