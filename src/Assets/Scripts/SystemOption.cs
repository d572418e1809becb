using System;
using System.Collections.Generic;
using System.Reflection;

namespace Melvator
{
    /// <summary>
    /// Options of the running app, set from the flags of the AppInfo config (see Title.PullAppInfo).
    /// </summary>
    public static class SystemOption
    {
        public static class UpdateFromServer
        {
            public enum From
            {
                Default,
                AWS,
            }
        }

        public static string ServerId { get; set; } = "1";
        public static string FirstQuestId { get; set; } = "1";
        public static bool Disabled { get; set; }
        public static bool EnableCheatView { get; set; }
        public static bool EnableSubCheatView { get; set; }
        public static bool IsForAppleReview { get; set; }
        public static bool IsChinaBuild { get; set; }
        public static bool IsPurchaseClosed { get; set; }
        public static bool IsAppReviewEnabled { get; set; }
        public static bool IsPolicyPopupEnabled { get; set; }
        public static bool IsDisableVersionStrDisplay { get; set; }
        public static bool IsAskPushConfirm { get; set; }
        public static bool IsUseProfilerView { get; set; }
        public static bool EnableFreeGameMoneyShop { get; set; }
        public static bool FarmLazyLoading { get; set; }
        public static bool OpenGuestLogin { get; set; }
        public static bool OpenInviteFeature { get; set; }
        public static bool OpenMelvatorFeedSpecial { get; set; }
        public static bool OpenOptionCafe { get; set; }
        public static bool OpenOptionContact { get; set; }
        public static bool OpenOptionCoupon { get; set; }
        public static bool OpenOptionFaq { get; set; }
        public static bool OpenOptionLanguage { get; set; }
        public static bool OpenOptionPolicy { get; set; }
        public static bool OpenUpdateProfilePictureFeature { get; set; }
        public static bool OpenWriteAsSecretFeature { get; set; }
        public static int CBTPollOpenLevel { get; set; }
        public static int VSyncCount { get; set; }
        public static long LogoutTime { get; set; } = 3600;
        public static long ReconnectTime { get; set; } = 300;
        public static string LocaleList { get; set; } = string.Empty;
        public static string AllaviaParam { get; set; } = string.Empty;
        public static string GogogameParam { get; set; } = string.Empty;
        public static string AndroidMarketURL { get; set; } = string.Empty;
        public static string AppStoreURL { get; set; } = string.Empty;
        public static string ArborDayEventPageUrl { get; set; } = string.Empty;
        public static string CBTPollURL { get; set; } = string.Empty;
        public static string ConnectFarmFaqUrl { get; set; } = string.Empty;
        public static string FanPageURL { get; set; } = string.Empty;
        public static string FriendInviteApplyURL { get; set; } = string.Empty;
        public static string OptionCafeURL { get; set; } = string.Empty;
        public static string OptionContactURL { get; set; } = string.Empty;
        public static string OptionFaqURL { get; set; } = string.Empty;
        public static string UpdateHelpPageUrl { get; set; } = string.Empty;

        /// <summary>
        /// Sets each option named by a flag to the flag's value.
        /// </summary>
        public static void Update(Dictionary<string, object> flags, UpdateFromServer.From from)
        {
            foreach (var flag in flags)
            {
                PropertyInfo property = typeof(SystemOption).GetProperty(flag.Key, BindingFlags.Public | BindingFlags.Static);
                if (property == null || flag.Value == null)
                {
                    continue;
                }
                property.SetValue(null, Convert.ChangeType(flag.Value, property.PropertyType));
            }
        }
    }
}
