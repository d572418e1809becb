using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Schema;
using Melvator.Struct;

namespace Melvator.Util
{
    /// <summary>
    /// Small rules about users that several parts of the client share: NPC farms, help received from friends
    /// and the slots of the roadside shop.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The user id is one of the NPC farms (FarmNpcData).
        /// </summary>
        public static bool IsNPCUserId(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return false;
            }

            return ConstData.Instance.FarmNpc.ContainsKey(userId);
        }

        /// <summary>
        /// Revives the fruit trees of the user's farm that a friend has helped (a tree help request answered by a user).
        /// </summary>
        public static void ReviveHelpRequest(User user, List<UserHelpRequestInfo> receivedHelpRequests)
        {
            if (user == null || receivedHelpRequests == null || Farm.Farm.Instance == null || Farm.Farm.Instance.Terrain == null)
            {
                return;
            }

            foreach (UserHelpRequestInfo info in receivedHelpRequests.ToArray())
            {
                if (info.HelpRequestType != HelpRequestType.Tree || string.IsNullOrEmpty(info.UserId))
                {
                    continue;
                }

                Facility facility;
                if (!Farm.Farm.Instance.Terrain.Facilities.TryGetValue(info.HelpParamValue, out facility) || facility == null)
                {
                    continue;
                }

                FruitTree tree = facility.GetComponent<FruitTree>();
                if (tree != null && tree.isActiveAndEnabled)
                {
                    tree.StartCoroutine(tree.ReviveHelpedTree(null));
                }
            }
        }

        /// <summary>
        /// The slots of the user's roadside shop: the rows of RoadsideShopData that the user has (UserShopExpand, which
        /// counts the free rows that a player starts with: RoadSideShopUIMine offers row UserShopExpand + 1 next) and
        /// those added with friends.
        /// </summary>
        public static int TotalUserShopSlot(UserSchema user)
        {
            if (user == null)
            {
                return 0;
            }

            return user.UserShopExpand + user.UserShopExpandByFollow;
        }
    }
}
