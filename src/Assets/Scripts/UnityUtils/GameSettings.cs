using UnityEngine;

namespace Melvator.UnityUtils
{
    /// <summary>
    /// The player's settings on this device, kept in PlayerPrefs.
    /// </summary>
    public static class GameSettings
    {
        public static string Locale
        {
            get { return PlayerPrefs.GetString("Locale", string.Empty); }
            set { PlayerPrefs.SetString("Locale", value); }
        }

        public static bool Bgm
        {
            get { return GetBool("Bgm", true); }
            set { SetBool("Bgm", value); }
        }

        public static bool SoundEffect
        {
            get { return GetBool("SoundEffect", true); }
            set { SetBool("SoundEffect", value); }
        }

        public static bool IsDoubleClickToUseCash
        {
            get { return GetBool("IsDoubleClickToUseCash", true); }
            set { SetBool("IsDoubleClickToUseCash", value); }
        }

        public static bool IsNoticeGlobal
        {
            get { return GetBool("IsNoticeGlobal", true); }
            set { SetBool("IsNoticeGlobal", value); }
        }

        public static bool IsNoticeField
        {
            get { return GetBool("IsNoticeField", true); }
            set { SetBool("IsNoticeField", value); }
        }

        public static bool IsNoticeFactoryItem
        {
            get { return GetBool("IsNoticeFactoryItem", true); }
            set { SetBool("IsNoticeFactoryItem", value); }
        }

        public static bool IsNoticeLivestock
        {
            get { return GetBool("IsNoticeLivestock", true); }
            set { SetBool("IsNoticeLivestock", value); }
        }

        public static bool IsNoticeFacility
        {
            get { return GetBool("IsNoticeFacility", true); }
            set { SetBool("IsNoticeFacility", value); }
        }

        public static bool IsNoticeAdv
        {
            get { return GetBool("IsNoticeAdv", true); }
            set { SetBool("IsNoticeAdv", value); }
        }

        public static bool IsNoticeEvent
        {
            get { return GetBool("IsNoticeEvent", true); }
            set { SetBool("IsNoticeEvent", value); }
        }

        public static bool IsNoticeEtc
        {
            get { return GetBool("IsNoticeEtc", true); }
            set { SetBool("IsNoticeEtc", value); }
        }

        public static bool IsNoticeMidnight
        {
            get { return GetBool("IsNoticeMidnight", true); }
            set { SetBool("IsNoticeMidnight", value); }
        }

        public static bool IsPolicyAgreed
        {
            get { return GetBool("IsPolicyAgreed", false); }
            set { SetBool("IsPolicyAgreed", value); }
        }

        public static bool IsWatchingOpening
        {
            get { return GetBool("IsWatchingOpening", false); }
            set { SetBool("IsWatchingOpening", value); }
        }

        public static bool IsEndAskPush
        {
            get { return GetBool("IsEndAskPush", false); }
            set { SetBool("IsEndAskPush", value); }
        }

        public static bool IsNeverReview
        {
            get { return GetBool("IsNeverReview", false); }
            set { SetBool("IsNeverReview", value); }
        }

        public static bool IsReviewDone
        {
            get { return GetBool("IsReviewDone", false); }
            set { SetBool("IsReviewDone", value); }
        }

        /// <summary>
        /// The quest data split into parts must be written again (see ResourceHelper.SplitAndSaveQuestData).
        /// </summary>
        public static bool SetFlagToRenewQuestData
        {
            get { return GetBool("SetFlagToRenewQuestData", false); }
            set { SetBool("SetFlagToRenewQuestData", value); }
        }

        public static int PushRejectCount
        {
            get { return PlayerPrefs.GetInt("PushRejectCount", 0); }
            set { PlayerPrefs.SetInt("PushRejectCount", value); }
        }

        public static int ReviewDialogShowCount
        {
            get { return PlayerPrefs.GetInt("ReviewDialogShowCount", 0); }
            set { PlayerPrefs.SetInt("ReviewDialogShowCount", value); }
        }

        public static int ReviewDialogShowLoginCount
        {
            get { return PlayerPrefs.GetInt("ReviewDialogShowLoginCount", 0); }
            set { PlayerPrefs.SetInt("ReviewDialogShowLoginCount", value); }
        }

        /// <summary>
        /// The locale of the help desk's pages for the game's locale.
        /// </summary>
        public static string GetZendeskLocale()
        {
            return Locale == "Korean" ? "ko" : "en-us";
        }

        private static bool GetBool(string key, bool defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        private static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
