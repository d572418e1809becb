using System.Collections.Generic;

namespace Melvator.Struct
{
    public class EventResultInfo
    {
        /// <summary>
        /// Leaves Harvest null; it is set only by assignment or deserialization.
        /// </summary>
        public EventResultInfo()
        {
        }
        // 보상지급 및 랭킹갱신을 진행 여부
        public Dictionary<int, EventResultFlag> Harvest { get; set; }
    }
}
