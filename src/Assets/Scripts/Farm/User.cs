using System;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Action;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Social;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.Farm
{
    /// <summary>
    /// The client's player: the user state that FirstSync hands over, and what the client keeps beside it
    /// (friends, help requests, happy seconds, gift box, roadside shop, events, the friend's farm being visited).
    /// </summary>
    public class User : UserSchema
    {
        private static User instance = new User();

        public static User Instance
        {
            get
            {
                return instance;
            }
        }

        public User()
        {
            this.SessionContext = new BaseSessionContext(this);
            this.EventState = new EventStateInfo();
            this.HarvestInfo = new EventInfo();
            this.EventCoworkInfo = new EventInfo();
            this.Follows = new List<string>();
            this.Followers = new List<string>();
            this.SocialScores = new Dictionary<string, SocialScore>();
            this.UserInfo = new Dictionary<string, UserPartInfo>();
            this.HappySeconds = new Dictionary<long, HappySecondsInfo>();
            this.ReceivedHappySeconds = new Dictionary<long, HappySecondsInfo>();
            this.ReceivedHelpRequests = new List<UserHelpRequestInfo>();
            this.FriendNeedHelpRequest = new Dictionary<string, bool>();
            this.GiftBoxList = new Dictionary<long, GiftInfo>();
            this.UserShop = new Dictionary<int, UserShopModel>();
            this.VisitingUserId = string.Empty;
            this.VisitingUserInfo = new Dictionary<string, UserPartInfo>();
            this.VisitingUserReceivedHelpRequest = new List<UserHelpRequestInfo>();
            this.VisitingUserReceivedHappySeconds = new List<HappySecondsInfo>();
            this.VisitingUserShop = new Dictionary<int, UserShopModel>();
        }

        /// <summary>
        /// The session that the player's own actions run in.
        /// </summary>
        public BaseSessionContext Context
        {
            get
            {
                return this.SessionContext;
            }
        }

        /// <summary>
        /// FirstSync has handed the player over.
        /// </summary>
        public bool Login { get; set; }

        public string SearchCode { get; set; }

        public EventStateInfo EventState { get; set; }
        public EventInfo HarvestInfo { get; set; }
        public HarvestInfo HarvestLastInfo { get; set; }
        public EventInfo EventCoworkInfo { get; set; }
        public CoworkInfo EventCoworkLastInfo { get; set; }
        public int EventCoworkTotalEPPercent { get; set; }
        public bool IsGetWhiteDayRandomBox { get; set; }

        public List<string> Follows { get; set; }
        public List<string> Followers { get; set; }
        public Dictionary<string, SocialScore> SocialScores { get; set; }
        public Dictionary<string, UserPartInfo> UserInfo { get; set; }
        public int FriendCountByInvitedMe { get; set; } = -1; // not fetched yet

        /// <summary>
        /// The happy seconds that the player gave on friends' farms today.
        /// </summary>
        public Dictionary<long, HappySecondsInfo> HappySeconds { get; set; }

        /// <summary>
        /// The happy seconds that friends gave on the player's decorations.
        /// </summary>
        public Dictionary<long, HappySecondsInfo> ReceivedHappySeconds { get; set; }

        public List<UserHelpRequestInfo> ReceivedHelpRequests { get; set; }

        /// <summary>
        /// Friends (by user id) who have help requests open.
        /// </summary>
        public Dictionary<string, bool> FriendNeedHelpRequest { get; set; }

        public Dictionary<long, GiftInfo> GiftBoxList { get; set; }
        public Dictionary<int, UserShopModel> UserShop { get; set; }
        public List<AdvertiseInfo> Advertisements { get; set; }
        public long AdvertisementUpdatedTime { get; set; }
        public string BoardQuestSelectedId { get; set; }
        public bool SeveralRankHasNewSticker { get; set; }
        public List<SeveralRankResultInfo> SeveralRankResultInfoList { get; set; }

        /// <summary>
        /// A friend's farm is shown: VisitingUserId names the friend until the player goes home.
        /// </summary>
        public bool IsVisiting
        {
            get
            {
                return !string.IsNullOrEmpty(this.VisitingUserId);
            }
        }

        public bool IsVisitingNpc
        {
            get
            {
                return this.IsVisiting && Util.Helper.IsNPCUserId(this.VisitingUserId);
            }
        }

        /// <summary>
        /// The farm shown is a made-up one (a shop without a real owner).
        /// </summary>
        public bool IsFakeUser { get; set; }

        public string VisitingUserId { get; set; }
        public UserSchema VisitingUser { get; set; }
        public Dictionary<string, UserPartInfo> VisitingUserInfo { get; set; }
        public List<UserHelpRequestInfo> VisitingUserReceivedHelpRequest { get; set; }
        public List<HappySecondsInfo> VisitingUserReceivedHappySeconds { get; set; }
        public Dictionary<int, UserShopModel> VisitingUserShop { get; set; }

        /// <summary>
        /// The user whose farm is shown: the friend being visited, or the player.
        /// </summary>
        public UserSchema CurrentFarmUser
        {
            get
            {
                return this.IsVisiting && this.VisitingUser != null ? this.VisitingUser : this;
            }
        }

        /// <summary>
        /// Green points (DP) are shown from this level on.
        /// </summary>
        public bool IsDisplayDpUnlocked
        {
            get
            {
                return this.Info.Level >= SettingData.GetSettingValueAsInteger("ShowGreenPointContainerLevel", 7);
            }
        }

        /// <summary>
        /// Raised by DispatchMessage for the screens that wait for a game message.
        /// </summary>
        public event Action<string> MessageDispatched;

        /// <summary>
        /// A fresh player, before login.
        /// </summary>
        public void ClearData()
        {
            instance = new User();
        }

        /// <summary>
        /// Takes over the user state of FirstSync and what it tells beside.
        /// </summary>
        public void OnLogin(ResponseFirstSync firstSync)
        {
            UserSchema schema = firstSync.UserSchema;
            if (schema != null)
            {
                foreach (System.Reflection.PropertyInfo property in typeof(UserSchema).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    if (property.CanRead && property.GetSetMethod(true) != null && property.GetIndexParameters().Length == 0)
                    {
                        property.SetValue(this, property.GetValue(schema));
                    }
                }
            }

            if (firstSync.systemOptionUpdate != null)
            {
                SystemOption.Update(firstSync.systemOptionUpdate, SystemOption.UpdateFromServer.From.Default);
            }
            this.HarvestInfo = firstSync.HarvestInfo ?? new EventInfo();
            this.HarvestLastInfo = firstSync.HarvestLastInfo;
            this.EventCoworkInfo = firstSync.EventCoworkInfo ?? new EventInfo();
            this.EventCoworkLastInfo = firstSync.EventCoworkLastInfo;
            this.SearchCode = firstSync.SearchCode;
            this.SeveralRankHasNewSticker = firstSync.SeveralRankHasNewSticker;
            if (firstSync.GiftBox != null)
            {
                this.GiftBoxList = firstSync.GiftBox;
            }
            this.Login = true;
        }

        /// <summary>
        /// Takes over what FirstPolling tells about friends, help, happy seconds, the gift box and the shop.
        /// </summary>
        public void UpdateServerResponse(ResponseFirstPolling response)
        {
            this.Follows = response.Follows ?? new List<string>();
            this.Followers = response.Followers ?? new List<string>();
            this.FollowerCount = response.FollowerCount;
            this.FollowerMaxId = response.FollowerMaxId;
            this.SocialScores = response.SocialScores ?? new Dictionary<string, SocialScore>();
            this.UserInfo = response.UserInfo ?? new Dictionary<string, UserPartInfo>();
            this.ReceivedHappySeconds = ToDictionary(response.HappySecondsReceived);
            this.HappySeconds = ToDictionary(response.TodayHappySecondsInfos);
            this.UserShop = response.UserShop ?? new Dictionary<int, UserShopModel>(response.UserShopSlotCount);
            this.ReceivedHelpRequests = response.HelpRequests ?? new List<UserHelpRequestInfo>();
            if (response.GiftBox != null)
            {
                this.GiftBoxList = response.GiftBox;
            }
            this.GiftBoxListMaxId = response.GiftBoxListMaxId;
            if (response.CashDiscount != null)
            {
                this.CashDiscount = response.CashDiscount;
            }
        }

        /// <summary>
        /// The help requests the polling tells: each replaces the one of the same request, the new ones are added.
        /// </summary>
        public void UpdateHelpRequestReceived(List<UserHelpRequestInfo> helpRequests)
        {
            foreach (UserHelpRequestInfo received in helpRequests)
            {
                int index = this.ReceivedHelpRequests.FindIndex(x => x.HelpRequestType == received.HelpRequestType && x.HelpParamValue == received.HelpParamValue);
                if (index < 0)
                {
                    this.ReceivedHelpRequests.Add(received);
                }
                else
                {
                    this.ReceivedHelpRequests[index] = received;
                }
            }
        }

        /// <summary>
        /// Whether the friend still has help requests that nobody has helped.
        /// </summary>
        public void RefreshHelpState(string friendUserId)
        {
            if (string.IsNullOrEmpty(friendUserId))
            {
                return;
            }
            this.FriendNeedHelpRequest[friendUserId] = this.VisitingUserReceivedHelpRequest != null
                && this.VisitingUserReceivedHelpRequest.Exists(x => string.IsNullOrEmpty(x.UserId));
        }

        public void UpdateTodayHappySeconds(List<HappySecondsInfo> happySeconds)
        {
            if (happySeconds == null)
            {
                return;
            }
            foreach (HappySecondsInfo info in happySeconds)
            {
                this.HappySeconds[info.Key] = info;
            }
        }

        /// <summary>
        /// Takes the shop slots the polling tells and shows the shop's indicator while a sale waits to be gathered.
        /// </summary>
        public void UpdateUserShopIndicator(Dictionary<int, UserShopModel> userShop)
        {
            if (userShop == null)
            {
                return;
            }
            foreach (var slot in userShop)
            {
                this.UserShop[slot.Key] = slot.Value;
            }

            bool soldButNotGathered = false;
            foreach (var slot in this.UserShop)
            {
                if (slot.Value != null && slot.Value.IsSold)
                {
                    soldButNotGathered = true;
                    break;
                }
            }

            if (Farm.Instance != null && Farm.Instance.RoadsideShop != null)
            {
                Farm.Instance.RoadsideShop.GetComponent<UIFacility>().SetActiveIndicator(soldButNotGathered);
            }
        }

        /// <summary>
        /// Marks whether the player sees the event's current state for the first time, and remembers it.
        /// </summary>
        public void SetEventFirstState(Types.EventType eventType)
        {
            EventInfo info = eventType == Types.EventType.Cowork ? this.EventCoworkInfo : this.HarvestInfo;
            string key = string.Format("{0}.Event.{1}.{2}.{3}", this.UserId, eventType, info.Number, info.State);
            info.IsStateFirst = !PlayerPrefs.HasKey(key);
            PlayerPrefs.SetInt(key, 1);
            PlayerPrefs.Save();
        }

        public void DispatchMessage(string message)
        {
            if (this.MessageDispatched != null)
            {
                this.MessageDispatched(message);
            }
        }

        /// <summary>
        /// Ends the session and goes back to the title.
        /// </summary>
        public void Logout()
        {
            ActionHelper.Clear();
            NetworkBehaviour.Instance.SessionId = null;
            this.Login = false;
            Analytics.Common.StopSession();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }

        /// <summary>
        /// The account is gone on the server: forget its platform accounts and log out.
        /// </summary>
        public void DeactivateAccount()
        {
            SocialPlugin.ClearSocialUidAll();
            this.Logout();
        }

        private static Dictionary<long, HappySecondsInfo> ToDictionary(List<HappySecondsInfo> list)
        {
            var result = new Dictionary<long, HappySecondsInfo>();
            if (list != null)
            {
                foreach (HappySecondsInfo info in list)
                {
                    result[info.Key] = info;
                }
            }
            return result;
        }
    }
}
