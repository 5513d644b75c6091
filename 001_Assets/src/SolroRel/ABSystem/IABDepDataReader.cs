/*
 * Parses a stream into asset bundle data keyed by string and a short-to-full name map.
 */
using System.Collections.Generic;
using System.IO;

namespace SolroRel.ABSystem
{
    public interface IABDepDataReader
    {
        void Read(Stream stream);
        Dictionary<string,AssetBundleData> Map { get;}
        Dictionary<string, string> ShortToFullNameMap { get; }
    }
}
