/*
 * Computes a checksum string from an array of bytes.
 */
namespace SolroRel.Downloader
{
    public interface IChecksum
    {
        string Get(byte[] bytes);
    }
}
