using Melvator.UI;

namespace Melvator.Action
{
    /// <summary>
    /// The indicator that locks the screen while requests wait for the server; it stays until the last one is answered.
    /// </summary>
    public static class NetworkLoadingIndicator
    {
        private static int waitingCount;

        public static void Show()
        {
            if (waitingCount++ == 0)
            {
                UIManager.Instance.ShowIndicator();
            }
        }

        public static void Hide()
        {
            if (waitingCount > 0 && --waitingCount == 0)
            {
                UIManager.Instance.HideIndicator();
            }
        }

        public static void Clear()
        {
            waitingCount = 0;
            UIManager.Instance.ClearIndicator();
        }
    }
}
