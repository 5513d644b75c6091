/*
 * Default downloader checksum: the MD5 hash string of a byte array.
 */
namespace SolroRel.Downloader
{
    internal class MD5Checksum : IChecksum
    {
        public string Get(byte[] bytes)
        {
           return SolroRel.Security.MD5.GetMD5Hash(bytes);
        }
    }
}
