/*
 * A named log channel. Each line goes to the console (through UnityEngine.Debug), to an attached
 * screen debugger and to a log file under the persistent folder, as its live settings allow; lines
 * below minLevel are dropped. Debugs.Log configures the settings from its config file.
 */
using System;
using System.IO;
using Cyvezo.Common.Debug;

namespace Cyvezo.Common
{
    public class Logger
    {
        public class Info
        {
            public bool consolePrinting = true;
            public bool screenPrinting = true;
            public bool filePrinting = false;
            public bool verbose = false;
            public LogLevel minLevel = LogLevel.Info;
            public LogLevel defaultLevel = LogLevel.Info;
        }

        private readonly string m_name;
        private readonly Info m_info = new Info();
        private IScreenDebugger m_screenDebugger;
        private static readonly object s_fileLock = new object();

        public Logger(string name)
        {
            m_name = name;
        }

        public Info GetInfo()
        {
            return m_info;
        }

        public void SetScreenDebugger(IScreenDebugger debugger)
        {
            m_screenDebugger = debugger;
        }

        public void Print(string format, params object[] args)
        {
            Print(m_info.defaultLevel, format, args);
        }
        public void PrintDebug(string format, params object[] args)
        {
            Print(LogLevel.Debug, format, args);
        }
        public void PrintInfo(string format, params object[] args)
        {
            Print(LogLevel.Info, format, args);
        }
        public void PrintWarning(string format, params object[] args)
        {
            Print(LogLevel.Warning, format, args);
        }
        public void PrintError(string format, params object[] args)
        {
            Print(LogLevel.Error, format, args);
        }

        private void Print(LogLevel level, string format, object[] args)
        {
            if (level < m_info.minLevel)
            {
                return;
            }
            string text = string.Format("[{0}] {1}", m_name, GeneralUtils.SafeFormat(format, args));
            if (m_info.verbose)
            {
                text += Environment.NewLine + Environment.StackTrace;
            }
            if (m_info.consolePrinting)
            {
                if (level >= LogLevel.Error)
                {
                    UnityEngine.Debug.LogError(text);
                }
                else if (level == LogLevel.Warning)
                {
                    UnityEngine.Debug.LogWarning(text);
                }
                else
                {
                    UnityEngine.Debug.Log(text);
                }
            }
            if (m_info.screenPrinting && m_screenDebugger != null)
            {
                m_screenDebugger.Print(level, text);
            }
            if (m_info.filePrinting)
            {
                lock (s_fileLock)
                {
                    File.AppendAllText(Path.Combine(UnityEngine.Application.persistentDataPath, "log.txt"),
                        string.Format("{0} {1} {2}{3}", DateTime.Now.ToString("HH:mm:ss"), level, text, Environment.NewLine));
                }
            }
        }
    }
}
