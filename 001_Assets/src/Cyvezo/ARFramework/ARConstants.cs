/*
 * Holds the storage key under which ARSettings saves its JSON data.
 */
namespace Cyvezo.ARFramework
{
    public class ARConstants
    {
        public const string ARSETTING_STORAGE_KEY = "ARSettings";
    }
}
