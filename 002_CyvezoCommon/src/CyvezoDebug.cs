/*
 * Static log front of the framework. Lines go to the sink MainThread installs; with no sink they
 * go straight to UnityEngine.Debug.
 */
using Cyvezo.Common.Debug;

namespace Cyvezo.Common
{
    public static class CyvezoDebug
    {
        private static IDebug s_instance;

        public static void SetInstance(IDebug debug)
        {
            s_instance = debug;
        }

        public static void Log(string format, params object[] args)
        {
            string text = GeneralUtils.SafeFormat(format, args);
            if (s_instance != null)
            {
                s_instance.Log(text);
            }
            else
            {
                UnityEngine.Debug.Log(text);
            }
        }

        public static void LogWarning(string format, params object[] args)
        {
            string text = GeneralUtils.SafeFormat(format, args);
            if (s_instance != null)
            {
                s_instance.LogWarning(text);
            }
            else
            {
                UnityEngine.Debug.LogWarning(text);
            }
        }

        public static void LogError(string format, params object[] args)
        {
            string text = GeneralUtils.SafeFormat(format, args);
            if (s_instance != null)
            {
                s_instance.LogError(text);
            }
            else
            {
                UnityEngine.Debug.LogError(text);
            }
        }
    }
}
