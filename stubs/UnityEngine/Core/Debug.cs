// Stand-in for UnityEngine: Debug, printing each message as one line on stdout.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string prefix, object message) => Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        public static void Log(object message) => Write("[Log] ", message);
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogWarning(object message, Object context) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
        public static void LogFormat(string format, params object[] args) => Write("[Log] ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("[Error] ", exception);
        /// <summary>
        /// Draws nothing here, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
