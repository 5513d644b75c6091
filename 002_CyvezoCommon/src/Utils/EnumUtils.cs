/*
 * Parsing of enum names.
 */
using System;

namespace Cyvezo.Common.Utils
{
    public static class EnumUtils
    {
        /// <summary>Throws ArgumentException when the text names no member.</summary>
        public static T GetEnum<T>(string text, StringComparison comparison) where T : struct
        {
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                if (string.Equals(value.ToString(), text, comparison)) return value;
            }
            throw new ArgumentException(string.Format("'{0}' is not a member of {1}", text, typeof(T).Name));
        }

        public static bool TryGetEnum<T>(string text, out T value) where T : struct
        {
            value = default(T);
            if (string.IsNullOrEmpty(text)) return false;
            try
            {
                value = GetEnum<T>(text, StringComparison.Ordinal);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
