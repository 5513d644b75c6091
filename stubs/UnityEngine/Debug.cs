// Stand-in for Unity's UnityEngine.Debug (the engine is not available here): logs to stdout with a level prefix and
// raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object s_lock = new object();
        internal static void Write(LogType type, string msg, string stack = "")
        {
            lock (s_lock)
            {
                if (EngineHost.EchoLog)
                {
                    string p = type switch { LogType.Log => "[Log] ", LogType.Warning => "[Warning] ", LogType.Error => "[Error] ", LogType.Exception => "[Exception] ", _ => "[Assert] " };
                    Console.Out.WriteLine(p + msg);
                    if (type == LogType.Exception && stack.Length > 0) Console.Out.WriteLine(stack);
                    Console.Out.Flush();
                }
            }
            Application.RaiseLog(msg, stack, type);
        }
        static string S(object o) => o == null ? "Null" : o.ToString();
        public static void Log(object message) => Write(LogType.Log, S(message));
        public static void Log(object message, Object context) => Write(LogType.Log, S(message));
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, S(message));
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, S(message));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, S(message));
        public static void LogError(object message, Object context) => Write(LogType.Error, S(message));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }
}
