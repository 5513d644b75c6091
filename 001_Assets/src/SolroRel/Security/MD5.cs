/*
 * MD5 digests as 32 lower-case hex digits, the form file lists and resinfo files carry.
 */
using System.IO;
using System.Text;

namespace SolroRel.Security
{
    public static class MD5
    {
        public static string GetMD5Hash(byte[] bytes)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return ToHex(md5.ComputeHash(bytes));
            }
        }

        public static string GetMD5HashFromFile(string fileName)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return ToHex(md5.ComputeHash(fs));
            }
        }

        private static string ToHex(byte[] hash)
        {
            var sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}
