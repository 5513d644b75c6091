/*
 * Path helpers. UnifiedPath gives the key form used by the bundle maps: '\' becomes '/', repeated
 * separators collapse to one and letters become lower case; applying it twice changes nothing. The
 * others are FileUtils' helpers under the names the SolroRel code calls.
 */
using System.Text;
using Cyvezo.Common.Utils;

namespace SolroRel.Utils
{
    public static class PathUtils
    {
        public static string UnifiedPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            var sb = new StringBuilder(path.Length);
            foreach (char ch in path)
            {
                char c = ch == '\\' ? '/' : char.ToLowerInvariant(ch);
                if (c == '/' && sb.Length > 0 && sb[sb.Length - 1] == '/')
                    continue;
                sb.Append(c);
            }
            return sb.ToString();
        }

        public static void CreatePath(string path)
        {
            FileUtils.CreatePath(path);
        }

        public static bool IsDirectory(string path)
        {
            return FileUtils.IsDirectory(path);
        }

        public static bool IsUrl(string path)
        {
            return FileUtils.IsUrl(path);
        }
    }
}
