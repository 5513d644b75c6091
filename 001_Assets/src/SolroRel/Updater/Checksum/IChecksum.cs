/*
 * Computes a checksum string for a file, given its full path.
 */
namespace SolroRel.Updater.Checksum
{
    public interface IChecksum
    {
        string GetValueFromFile(string fileFullName);
    }
}
