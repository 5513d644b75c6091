/*
 * Named extractor that unpacks a given archive file into a target directory.
 */
using SolroRel.Core;

namespace SolroRel.Updater
{
    public interface IUnzipper
    {
        string Name { get; }
        void  Unzip(string fileName, string targetDir);
    }
}
