/*
 * Base class for the readers that load the pack index. It owns two tables that a format-specific
 * Read override fills: path key to pack record, and short name to full name. It also joins every
 * name from the index onto the root directory given at construction.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
namespace SolroRel.ABSystem.Model
{
    public abstract class ABDepDataReaderAbstract : IABDepDataReader
    {
        protected Dictionary<string, AssetBundleData> _infoMap = new Dictionary<string, AssetBundleData>();
        protected Dictionary<string, string> _shortName2FullName = new Dictionary<string, string>();
        private string _rootDir = null;


        public ABDepDataReaderAbstract(string rootDir)
        {
            _rootDir = rootDir;
        }
        public Dictionary<string, AssetBundleData> Map
        {
            get
            {
                return _infoMap;
            }
        }

        public Dictionary<string, string> ShortToFullNameMap
        {
            get
            {
                return _shortName2FullName;
            }
        }

        public abstract void Read(Stream fs);


        protected string ConvertToFullName(string name)
        {
            // Path.Combine returns name unchanged when it is rooted; otherwise rootDir "dlc" and
            // "ui/main" give "dlc/ui/main" on a platform whose separator is '/'.
            name = Path.Combine(_rootDir, name);

            return name;
        }

    }
}
