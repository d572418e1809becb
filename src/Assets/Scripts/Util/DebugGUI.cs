using UnityEngine;

namespace Melvator.Util
{
    /// <summary>
    /// The developers' on-screen log: a message for them (a missing data row, ...), written to the debug log.
    /// </summary>
    public static class DebugGUI
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }
    }
}
