using UnityEngine;

namespace Melvator.Analytics
{
    /// <summary>
    /// The game's analytics calls: sessions, the logged-in user, exceptions and purchases.
    /// </summary>
    public static class Common
    {
        public static bool IsSessionStarted { get; private set; }

        public static string UserId { get; private set; }

        public static void Init()
        {
            IsSessionStarted = false;
            UserId = null;
        }

        public static void StartSession(bool isResume)
        {
            IsSessionStarted = true;
        }

        public static void StopSession()
        {
            IsSessionStarted = false;
        }

        public static void Login(string userId)
        {
            UserId = userId;
        }

        /// <summary>
        /// An event of the game (see Melvator.Analytics.Logger).
        /// </summary>
        public static void LogEvent(string category, string action, string label, long value)
        {
            Debug.Log(string.Format("[Analytics] {0} {1} {2} {3} user:{4}", category, action, label, value, UserId));
        }

        /// <summary>
        /// A purchase that the server has verified.
        /// </summary>
        public static void LogTransaction(Melvator.IAP.Product product)
        {
            LogEvent("purchase", product.ProductId, product.TransactionId, 1);
        }

        public static void LogException(string message, bool isFatal = false)
        {
            Debug.LogError(string.Format("[{0}] {1}", isFatal ? "Fatal" : "Exception", message));
        }
    }
}
