/*
 * Reads the binary form of the pack index into the inherited tables, and reuses the text reader's
 * lookups and Analyze. The stream holds an "ABDB" tag, then a string table, then pack records up
 * to the end of the stream. Paths and dependency names are stored as positions in the string
 * table, so each string is written only once.
 */
using System.IO;
using UnityEngine;
using SolroRel.Utils;

namespace SolroRel.ABSystem.Model
{
    internal class AssetBundleDataBinaryReader : AssetBundleDataReader
    {
        public AssetBundleDataBinaryReader(string rootDir) : base(rootDir) { }
        public override void Read(Stream fs)
        {
            // A stream shorter than the four-character tag leaves the tables empty without an
            // error, as does a wrong tag.
            if (fs.Length < 4)
            {
                return;
            }
            BinaryReader br = new BinaryReader(fs);

            char[] head = br.ReadChars(4);
            if (head[0] != 'A' || head[1] != 'B' || head[2] != 'D' || head[3] != 'B')
                return;
            // The string table is an int32 count followed by that many length-prefixed strings as
            // BinaryReader.ReadString reads them; record fields point into it by position.
            int strLength = br.ReadInt32();
            string[] _strs = new string[strLength];
            for (int i = 0; i < strLength; ++i)
            {
                _strs[i] = br.ReadString();
            }
            // Each record holds an int32 path index, short name, hash, int32 export type, int32
            // dependency count and that many int32 indexes. The loop stops exactly at the end of
            // the stream, so fs must support Length and Position.
            while (true)
            {
                if (fs.Position == fs.Length)
                {
                    break;
                }
                int locPathIdx = br.ReadInt32();
                string fullName = _strs[locPathIdx];
                fullName = ConvertToFullName(fullName);
                string fullNamekey = PathUtils.UnifiedPath(fullName);

                // A repeated path stops the whole read after the warning. Records read before it
                // stay in the tables.
                if (_infoMap.ContainsKey(fullNamekey))
                {
                    Debug.LogWarningFormat("读取依赖文件时发现重复的名字={0}", fullNamekey);
                    break;
                }

                string shortName = br.ReadString();
                string abhash = br.ReadString();
                int exportType = br.ReadInt32();
                int count = br.ReadInt32();
                string[] dependents = new string[count];

                // The first pack with a given short name wins; a later pack with the same short
                // name is reachable only by full path.
                if (!_shortName2FullName.ContainsKey(shortName))
                    _shortName2FullName.Add(shortName, fullName);

                for (int j = 0; j < count; j++)
                {
                    dependents[j] = ConvertToFullName(_strs[br.ReadInt32()]);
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
            // Closing the BinaryReader also closes fs.
            br.Close();
        }

      
    }
}
