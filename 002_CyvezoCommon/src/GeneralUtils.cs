/*
 * Small helpers: safe formatting, lenient parsing of config values, the mobile-number rule of the
 * login screens, delegate checks and leaving the application.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Cyvezo.Common
{
    public static class GeneralUtils
    {
        private static readonly Regex s_mobile = new Regex(@"^1[3-9]\d{9}$");

        public static void ExitApplication()
        {
            Application.Quit();
        }

        /// <summary>
        /// False for a null delegate or one whose target is a destroyed Unity object.
        /// </summary>
        public static bool IsCallbackValid(Delegate callback)
        {
            if (callback == null) return false;
            var target = callback.Target as UnityEngine.Object;
            return ReferenceEquals(target, null) || target != null;
        }

        /// <summary>
        /// string.Format that never throws: no arguments leaves the text as it is, a bad format
        /// gives the text followed by the arguments.
        /// </summary>
        public static string SafeFormat(string format, object[] args)
        {
            if (format == null) return string.Empty;
            if (args == null || args.Length == 0) return format;
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(", ", args);
            }
        }

        /// <summary>Mainland China mobile number: 11 digits starting with 13-19.</summary>
        public static bool IsMobile(string text)
        {
            return !string.IsNullOrEmpty(text) && s_mobile.IsMatch(text.Trim());
        }

        public static bool ForceBool(string text)
        {
            if (string.IsNullOrEmpty(text)) return false;
            text = text.Trim();
            bool b;
            if (bool.TryParse(text, out b)) return b;
            return text == "1" || text.Equals("yes", StringComparison.OrdinalIgnoreCase) || text.Equals("on", StringComparison.OrdinalIgnoreCase);
        }

        public static int ForceInt(string text)
        {
            int v;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (int)ForceFloat(text);
        }

        public static long ForceLong(string text)
        {
            long v;
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (long)ForceFloat(text);
        }

        public static float ForceFloat(string text)
        {
            float v;
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
        }
    }
}
