/*
 * Path helpers. UnifiedPath gives the key form used by the bundle maps: '\' becomes '/', repeated
 * separators collapse to one and letters become lower case; applying it twice changes nothing.
 */
using System;
using System.IO;
using System.Text;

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

        /// <summary>
        /// 创建路径：目录(以分隔符结尾或已存在)则创建其本身，文件则创建其所在的目录
        /// </summary>
        public static void CreatePath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            string dir = IsDirectory(path) ? path : Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }

        public static bool IsDirectory(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            char last = path[path.Length - 1];
            return last == '/' || last == '\\' || Directory.Exists(path);
        }

        public static bool IsUrl(string path)
        {
            return !string.IsNullOrEmpty(path)
                && (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                    || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// dir + relativePath as a full path, or null when relativePath is rooted or leads out of dir
        /// </summary>
        internal static string CombineInside(string dir, string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath) || Path.IsPathRooted(relativePath))
                return null;
            string baseDir = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(baseDir, relativePath));
            return full.StartsWith(baseDir, StringComparison.Ordinal) ? full : null;
        }
    }
}
