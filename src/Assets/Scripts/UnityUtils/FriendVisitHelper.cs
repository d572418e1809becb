using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Model;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UnityUtils
{
    /// <summary>
    /// Visits a friend's farm: the clouds close over the farm on show, the friend's farm is fetched (FetchFriendAction)
    /// and kept as the user's visiting state (User.IsVisiting, VisitingUserId, VisitingUser ...), and the farm is drawn
    /// and loaded again, now as the friend's (Farm.FarmHelperFriend). Going back home is FarmUI's home button, which
    /// ends the visit and draws the player's farm again.
    /// </summary>
    public static class FriendVisitHelper
    {
        /// <summary>
        /// The friend the "next friend" button visits: the followed user after the one visited now (the first one when
        /// the player is home), or null when the player follows no one else.
        /// </summary>
        public static string NextUid
        {
            get
            {
                User user = User.Instance;
                if (user.Follows == null || user.Follows.Count == 0)
                {
                    return null;
                }

                int current = user.IsVisiting ? user.Follows.IndexOf(user.VisitingUserId) : -1;
                for (int i = 1; i <= user.Follows.Count; i++)
                {
                    string uid = user.Follows[(current + i + user.Follows.Count) % user.Follows.Count];
                    if (!string.IsNullOrEmpty(uid) && uid != user.UserId && !(user.IsVisiting && uid == user.VisitingUserId))
                    {
                        return uid;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Starts the visit to uid's farm (opening the friend's roadside shop once there when isOpenRoadsideShop). False
        /// when no visit can start: no user, the player's own id, or the farm is not loaded or already moving.
        /// </summary>
        public static bool Visit(string uid, bool isOpenRoadsideShop = false)
        {
            Farm.Farm farm = Farm.Farm.Instance;
            if (string.IsNullOrEmpty(uid) || uid == User.Instance.UserId || farm == null || !farm.IsFarmLoaded || farm.IsMovingToOtherFarm)
            {
                return false;
            }

            farm.IsMovingToOtherFarm = true;
            CoroutineManager.Instance.StartCoroutine(VisitRoutine(uid, isOpenRoadsideShop));
            return true;
        }

        private static IEnumerator VisitRoutine(string uid, bool isOpenRoadsideShop)
        {
            Farm.Farm farm = Farm.Farm.Instance;

            UIManager.Instance.CloseAll();
            if (farm.EditModeMgr.IsOnEditMode())
            {
                FarmUI.Instance.OnToggleEditMode();
            }
            UI.FloatingUI.FloatingUI.Instance.HideAll();

            VisitClouds.Create();
            VisitClouds.Close(true);
            VisitClouds.ShowTip();
            VisitClouds.SetActiveLoadingPercent(true);
            yield return new WaitForSeconds(1);
            VisitClouds.ProgressLoadingPercent(10);

            ResponseFriend friend = null;
            FetchFriendAction action = new FetchFriendAction(User.Instance.Context, uid) { GameObject = farm.gameObject };
            ActionHelper<ResponseFriend> helper = new ActionHelper<ResponseFriend>(action, false, false);
            yield return helper.StartCoroutine(
                response =>
                {
                    friend = response;
                    return true;
                },
                response => false,
                false);

            if (friend == null)
            {
                // the farm on show stays
                VisitClouds.Open(false, User.Instance.IsVisiting);
                farm.IsMovingToOtherFarm = false;
                yield break;
            }

            VisitClouds.ProgressLoadingPercent(30);
            SetVisiting(uid, friend);

            farm.RemoveObjects();
            VisitClouds.ProgressLoadingPercent(35);
            GameEvent.GameEvent.OnSwitchFarm(null, null);

            VisitClouds.ProgressLoadingPercent(50);
            yield return farm.RenderObjects(false);

            VisitClouds.ProgressLoadingPercent(100);
            farm.Load(isOpenRoadsideShop);
        }

        /// <summary>
        /// The fetched farm becomes the one the user visits.
        /// </summary>
        private static void SetVisiting(string uid, ResponseFriend friend)
        {
            UserSchema visiting = new UserSchema();
            visiting.UserId = string.IsNullOrEmpty(friend.UserId) ? uid : friend.UserId;
            if (friend.userInfo != null)
            {
                visiting.Info = friend.userInfo;
            }
            if (friend.area != null)
            {
                visiting.Area = friend.area;
            }
            if (friend.warehouse != null)
            {
                visiting.Warehouse = friend.warehouse;
            }
            if (friend.boardQuest != null)
            {
                visiting.BoardQuest = friend.boardQuest;
            }
            if (friend.facility != null)
            {
                visiting.Facility = friend.facility;
            }
            if (friend.NpcQuest != null)
            {
                visiting.NpcQuest = friend.NpcQuest;
            }
            if (friend.Qltons != null)
            {
                visiting.Qltons = friend.Qltons;
            }
            if (friend.Achievement != null)
            {
                visiting.Achievement = friend.Achievement;
            }
            visiting.Obstacles = friend.Obstacles;
            visiting.AdvQuest = friend.AdvQuest;
            visiting.LastLoginTime = friend.LastLoginTime;
            visiting.AdvDockRepiarIsComplete = friend.AdvDockRepiarIsComplete;

            User user = User.Instance;
            user.VisitingUserId = uid;
            user.VisitingUser = visiting;
            user.VisitingUserInfo = friend.VisitingUserInfo ?? new Dictionary<string, UserPartInfo>();
            user.VisitingUserReceivedHelpRequest = friend.HelpRequests ?? new List<UserHelpRequestInfo>();
            user.VisitingUserReceivedHappySeconds = friend.ReceivedHappySeconds ?? new List<HappySecondsInfo>();
            user.VisitingUserShop = friend.UserShop ?? new Dictionary<int, UserShopModel>();
            user.UpdateTodayHappySeconds(friend.MyHappySeconds);
        }
    }
}
