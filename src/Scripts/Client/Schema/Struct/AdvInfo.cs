/*
 * Holds one adventure's state: its start time, its completion and per-order rewards, and the list
 * of orders. IsInProgress compares the current timestamp against StartedAt plus a setting-driven
 * duration. GetHelpedSlot finds help requests by the key "AdvId:index" in the current user's
 * received requests, or in the visited user's requests while visiting. IsCompletedAll reads each
 * order's IsCompleted flag.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Util;
using System;
using System.Collections.Generic;

namespace Melvator.Struct
{
    public class AdvInfo
    {
        public AdvInfo()
        {
            StartedAt = 0;
            // -1 and null are the "no completion reward" values that HasRewards treats as nothing
            // to give.
            RewardQPComplete = -1;
            RewardSpecialComplete = null;
            Orders = new List<AdvQuestPartInfo>();
        }

        public int AdvId { get; set; }
        public long StartedAt { get; set; }

        /// 여행 성공시 보상 정보들  
        /// 여행 완료 보상 1 - 큐톤포인트
        public int RewardQPComplete { get; set; }
        /// 여행 완료 보상 2 - 스페셜
        public CountData RewardSpecialComplete { get; set; }
        /// 여행 완료 보상 3 - Exp
        public int RewardExp { get; set; }
        /// 여행 완료 보상 4 - 게임머니
        public int RewardGameMoney { get; set; }
        /// 여행 주문별 보상 1 - 퀸퍼즐 포인트 아이템 ID
        public string RewardMelvatorPointId { get; set; }
        /// 여행 주문별 보상 2 - 퀸퍼즐 포인트
        public int RewardMelvatorPoint { get; set; }
        /// 여행 주문별 보상 3 - 스페셜
        public CountData RewardSpecial { get; set; }

        // 조합별 주문
        public List<AdvQuestPartInfo> Orders { get; set; }

        // 시간 체크
        public bool IsInProgress()
        {
            long timestamp = Timer.GetTimestamp();
            // The duration comes from the "DurationTime" setting, with 36000 passed as the default
            // argument.
            int durationTime = SettingData.GetSettingValueAsInteger("DurationTime", 36000);

            // The window is half-open. Example: StartedAt 1000 and duration 36000 give true for
            // timestamps 1000 through 36999 and false at 37000.
            return StartedAt <= timestamp && timestamp < StartedAt + durationTime;
        }

        public bool HasRewards()
        {
            return RewardQPComplete > 0 ||
                RewardSpecialComplete != null;
        }

        public bool IsHelpedSlot(int index)
        {
            return GetHelpedSlot(index) != null;
        }

        public UserHelpRequestInfo GetHelpedSlot(int index)
        {
            // Negative or out-of-range indexes, or a null Orders list, mean no helped slot.
            if (Orders == null || Orders.Count <= index || index < 0)
                return null;
            
            Melvator.Farm.User user = Melvator.Farm.User.Instance;
            List<UserHelpRequestInfo> listReceivedHelpRequests = 
                 user.IsVisiting ? user.VisitingUserReceivedHelpRequest : user.ReceivedHelpRequests;

            if (listReceivedHelpRequests == null)
                return null;

            // Builds the slot key. Example: AdvId 7 and index 2 give "7:2".
            var helpParamValue = string.Format("{0}:{1}", AdvId, index);

            var helpRequest = listReceivedHelpRequests.Find(x =>
                x.HelpRequestType == HelpRequestType.Adventure &&
                x.HelpParamValue == helpParamValue);

            // Outside a visit, a request whose UserId is the current user's own id is ignored, so
            // only help from someone else marks the slot as helped.
            if (helpRequest != null && !user.IsVisiting &&
                !string.IsNullOrEmpty(helpRequest.UserId) &&
                helpRequest.UserId.Equals(Melvator.Farm.User.Instance.UserId))
                return null;

            return helpRequest;
        }

        public bool IsCompletedAll()
        {
            // An empty Orders list counts as all completed; Orders must not be null here.
            for (int i = 0; i < Orders.Count; i++)
                if (Orders[i].IsCompleted == false)
                    return false;
            return true;
        }
    }
}
