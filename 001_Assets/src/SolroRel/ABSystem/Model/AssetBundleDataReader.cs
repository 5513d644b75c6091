/*
 * Reads the text form of the pack index and then resolves each pack's dependency names into direct
 * record references. Read fills the inherited tables from a line-based stream. Analyze must run
 * after every pack has been read, because it looks each dependency up in that same table. The
 * lookup methods see whatever Read has stored.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using SolroRel.Utils;
namespace SolroRel.ABSystem.Model
{
    public class AssetBundleDataReader : ABDepDataReaderAbstract
    {
        public AssetBundleDataReader(string rootDir) : base(rootDir) { }

        public override void Read(Stream stream)
        {
            using (System.IO.StreamReader sr = new System.IO.StreamReader(stream))
            {
                // The first line must start with "ABDT". An empty stream or a first line shorter
                // than four characters throws from the indexing instead of FileLoadException.
                string s = sr.ReadLine();
                if (s[0] != 'A' || s[1] != 'B' || s[2] != 'D' || s[3] != 'T')
                    throw new FileLoadException("not a valid AssetBundleData text file");

                // A record is five lines (path, short name, hash, export type, dependency count),
                // followed by one line per dependency. Reading stops at the end of the stream or
                // at the first empty line where a path is expected.
                while (!string.IsNullOrEmpty(s = sr.ReadLine()))
                {
                    string fullName = s;
                    fullName = ConvertToFullName(fullName);
                
                    string fullNamekey = PathUtils.UnifiedPath(fullName);

                    // Unlike the binary reader, which stops quietly, a repeated path aborts the
                    // whole read with an exception after the warning.
                    if (_infoMap.ContainsKey(fullNamekey))
                    {
                        
                        Debug.LogWarningFormat("读取依赖文件时发现重复的名字={0}", fullNamekey);
                       throw new System.Exception("Same path key exists in map,value=" + fullNamekey);
                    }

                    string shortName = sr.ReadLine();
                    string abhash = sr.ReadLine();
                    // Convert.ToInt32 throws FormatException on a non-numeric line.
                    int exportType = System.Convert.ToInt32(sr.ReadLine());
                    var count = System.Convert.ToInt32(sr.ReadLine());
                    string[] dependents = new string[count];

                    // The first record with a given short name keeps the mapping; later packs
                    // sharing it are reachable only by full path.
                    if (!_shortName2FullName.ContainsKey(shortName))
                        _shortName2FullName.Add(shortName, fullName);

                    for (int i = 0; i < count; i++)
                    {
                        dependents[i] = ConvertToFullName(sr.ReadLine());
                    }

                    AssetBundleData abd = new AssetBundleData();
                    abd.hash = abhash;
                    abd.fullName = fullName;
                    abd.name = Path.GetFileName(fullName);
                    abd.shortName = shortName;
                    abd.dependencies = dependents;
                    abd.compositeType = (AssetBundleExportType)exportType;

                    _infoMap[fullNamekey] = abd;
                }
            }
        }

        public void Analyze()
        {
            // Analyze changes only the records' fields, never the dictionary, so enumerating it
            // while recursing stays valid.
            Dictionary<string, AssetBundleData>.Enumerator enumerator = _infoMap.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Analyze(enumerator.Current.Value);
            }
        }

        private void Analyze(AssetBundleData abd)
        {
            // The flag is set before recursing so that cycles end. With A depending on B and B on
            // A, Analyze(A) marks A and resolves B; Analyze(B) marks B and resolves A; the nested
            // call for A then returns at once.
            if (!abd.isAnalyzed)
            {
                abd.isAnalyzed = true;
                abd.dependList = new AssetBundleData[abd.dependencies.Length];
                for (int i = 0; i < abd.dependencies.Length; i++)
                {
                    // The lookup lowercases the dependency name. dependList keeps the same order
                    // as dependencies.
                    AssetBundleData dependAbd = GetAssetBundleInfo(abd.dependencies[i]);
                    abd.dependList[i] = dependAbd;
                    if (dependAbd != null)
                        Analyze(dependAbd);
                }
            }
        }

        public string GetFullName(string shortName)
        {
            string fullName = null;
            // The match is exact-case, unlike ABDependencyMap.GetFullName. A null shortName makes
            // TryGetValue throw ArgumentNullException.
            _shortName2FullName.TryGetValue(shortName, out fullName);
            return fullName;
        }

        public AssetBundleData GetAssetBundleInfoByShortName(string shortName)
        {
            string fullName = GetFullName(shortName);

            // The full name is used as the key exactly as stored, with no UnifiedPath and no
            // lowercasing.
            if (fullName != null && _infoMap.ContainsKey(fullName))
            {
                return _infoMap[fullName];
            }
            return null;
        }

        public AssetBundleData GetAssetBundleInfo(string fullName)
        {
            if (fullName == null) return null;
            // The name is only lowercased before the lookup, not passed through UnifiedPath.
            fullName = fullName.ToLower();
            if (_infoMap.ContainsKey(fullName))
            {
                return _infoMap[fullName];
            }
            return null;
        }
    }

}
