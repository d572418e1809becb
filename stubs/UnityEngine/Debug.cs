// Stand-in for UnityEngine: Debug, written to Console.Error with the level in front.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write("Log", string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write("Warning", string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error", message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write("Error", string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write("Exception", exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            Write("Exception", exception);
        }

        private static void Write(string level, object message)
        {
            Console.Error.WriteLine("[" + level + "] " + (message == null ? "Null" : message.ToString()));
        }
    }
}
