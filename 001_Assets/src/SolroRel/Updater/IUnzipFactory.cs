/*
 * Decides whether a file needs unzipping and creates an unzipper by name.
 */
namespace SolroRel.Updater
{
    public interface IUnzipFactory
    {
        bool NeedUnzip(string fileName);
        IUnzipper Create(string name);
    }
}
