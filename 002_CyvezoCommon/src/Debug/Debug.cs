/*
 * The sink behind CyvezoDebug, the log levels and the screen-debugger hook.
 */
namespace Cyvezo.Common.Debug
{
    public enum LogLevel { Debug, Info, Warning, Error, None }

    public interface IDebug
    {
        void Log(string text);
        void LogWarning(string text);
        void LogError(string text);
    }

    public interface IScreenDebugger
    {
        void Print(LogLevel level, string text);
    }

    /// <summary>
    /// Default sink: writes through UnityEngine.Debug the lines at or above its level.
    /// </summary>
    public class CyvezoDebugImpl : IDebug
    {
        private readonly LogLevel m_level;

        public CyvezoDebugImpl(LogLevel level)
        {
            m_level = level;
        }

        public void Log(string text)
        {
            if (m_level <= LogLevel.Info) UnityEngine.Debug.Log(text);
        }

        public void LogWarning(string text)
        {
            if (m_level <= LogLevel.Warning) UnityEngine.Debug.LogWarning(text);
        }

        public void LogError(string text)
        {
            if (m_level <= LogLevel.Error) UnityEngine.Debug.LogError(text);
        }
    }
}
