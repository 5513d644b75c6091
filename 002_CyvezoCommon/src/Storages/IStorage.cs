/*
 * A string key-value store that ARSettings keeps its settings in.
 */
namespace Cyvezo.Common.Storages
{
    public interface IStorage
    {
        bool TryGetStrItem(string key, out string value);
        void SetItem(string key, string value);
        void RemoveItem(string key);
        void Save();
    }
}
