/*
 * NPC delivery quest state: Box holds item slots that the player fills, and Reward holds reward
 * entries that can each be marked received. The slot checks look at each box's Completed flag and
 * its nullable IsHelpReceived flag. CanFillBox also asks the farm user how many of each item they
 * hold. GetHelpedSlot looks up help requests on User.Instance, in either the visited user's list
 * or the player's own. It matches a request by a "Id:questIdx:boxIdx" key and drops requests whose
 * UserId is the current player's own id.
 */
using Melvator.Farm;
using Melvator.Struct;
using System.Collections.Generic;

namespace Melvator.Model
{
    public class NpcQuestModel
    {
        public NpcQuestModel()
        {
            Id = 1;
            StartedAt = 0;
            Box = new List<BoxInfo>();
            Reward = new List<BoxRewardInfo>();
        }
        public int Id { get; set; }
        public long StartedAt { get; set; }
        public List<BoxInfo> Box { get; set; }
        public List<BoxRewardInfo> Reward { get; set; }

        /// <summary>
        /// True as soon as one reward is not yet received. A null or empty Reward list gives false.
        /// </summary>
        public bool HasReward()
        {
            if (Reward == null)
            {
                return false;
            }

            for (int i = 0; i < Reward.Count; ++i)
            {
                if (!Reward[i].Received)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A box passes only if it is Completed and IsHelpReceived is not false, so null and true
        /// both pass. An empty Box list returns true because the loop never runs.
        /// </summary>
        public bool IsCompletedAll()
        {
            if (Box == null)
            {
                return false;
            }

            for (int i = 0; i < Box.Count; ++i)
            {
                if (Box[i].Completed)
                {
                    if (Box[i].IsHelpReceived == false)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        // 도움받은 슬롯이 하나라도 있는지
        public bool SomeoneHelped()
        {
            if (Box == null)
            {
                return false;
            }

            for (int i = 0; i < Box.Count; ++i)
            {
                if (Box[i].IsHelpReceived == false && Box[i].Completed)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Completed boxes are skipped. Example: a box wanting 3 of an item when the user holds 5
        /// gives true. A Count of 0 or less always passes.
        /// </summary>
        public bool CanFillBox()
        {
            if (Box == null)
            {
                return false;
            }

            for (int i = 0; i < Box.Count; ++i)
            {
                if (Box[i].Completed)
                {
                    continue;
                }

                int itemCount = Farm.Farm.Instance.user.GetItemCount(Box[i].DataId);
                if (Box[i].Count <= itemCount)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null Box list returns true here, while a non-null empty list returns false.
        /// </summary>
        public bool HasHelpedSlot(int questIdx)
        {
            if (Box == null)
            {
                return true;
            }

            for (int i = 0; i < Box.Count; ++i)
            {
                if (IsHelpedSlot(questIdx, i))
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsHelpedSlot(int questIdx, int boxIdx)
        {
            return GetHelpedSlot(questIdx, boxIdx) != null;
        }

        /// <summary>
        /// A boxIdx outside the Box range returns null before any help list is read.
        /// </summary>
        public UserHelpRequestInfo GetHelpedSlot(int questIdx, int boxIdx)
        {
            if (Box == null || boxIdx < 0 || boxIdx >= Box.Count)
            {
                return null;
            }

            var user = User.Instance;
            // When visiting, the visited user's received requests are searched instead of the
            // player's own.
            var helpList = user.IsVisiting ? user.VisitingUserReceivedHelpRequest : user.ReceivedHelpRequests;
            if (helpList == null)
            {
                return null;
            }

            // The key joins the quest Id, questIdx and boxIdx with colons: Id 1, questIdx 2 and
            // boxIdx 0 give "1:2:0". Only requests of type NpcQuest with exactly this value match,
            // and Find returns the first one.
            string helpParamValue = $"{Id}:{questIdx}:{boxIdx}";
            var info = helpList.Find(x => x.HelpRequestType == HelpRequestType.NpcQuest && x.HelpParamValue == helpParamValue);            
            
            // This exclusion applies only when not visiting and UserId is set. While visiting, a
            // matching request is returned whoever made it.
            if (info != null && !user.IsVisiting && !string.IsNullOrEmpty(info.UserId) && info.UserId.Equals(Farm.User.Instance.UserId))
            {
                // 내가 요청한 도움이면 도와준걸로 처리하지 않는다.
                return null;
            }

            return info;
        }
    }

    public class BoxInfo
    {
        public BoxInfo()
        {
        }

        public BoxInfo(string dataId, int count)
        {
            DataId = dataId;
            Count = count;
            Completed = false;
            // A new slot starts with null help status, which IsCompletedAll accepts but
            // SomeoneHelped does not count.
            IsHelpReceived = null;
        }

        public string DataId { get; set; }
        public int Count { get; set; }
        public bool Completed { get; set; }
        public bool? IsHelpReceived { get; set; }
    }

    public class BoxRewardInfo : DataInfo
    {
        public BoxRewardInfo()
        {
        }

        public bool Received { get; set; }
    }
}
