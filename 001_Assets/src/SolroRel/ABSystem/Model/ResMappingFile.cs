/*
 * Loads a CSV file that maps a key to a pack name and to an asset's name inside that pack, keeping
 * one Line per accepted row. LoadFromCsv replaces any previous contents. It drops rows with an
 * empty key, a repeated key or an empty pack name. It also prefixes each pack name with the
 * optional relative directory.
 */
using System;
using System.Collections.Generic;
using SolroRel.Utils;
using Cyvezo.Common;
using UnityEngine;
using SolroRel.Files;

namespace SolroRel.ABSystem.Model
{
    public class ResMappingFile
    {
        /// <summary>
        /// One accepted CSV row; bundleName already carries the relative-directory prefix.
        /// </summary>
        public class Line
        {
            public string key;
            public string bundleName;
            public string assetNameInBundle;
        }


        private List<Line> _lineList = new List<Line>();
        /// <summary>
        /// Joined to bundle names by plain concatenation, so it must carry its own trailing
        /// separator. "dlc/" plus "ui.ab" gives "dlc/ui.ab", while "dlc" would give "dlcui.ab".
        /// </summary>
        private string _relativeDir;
        public ResMappingFile()
            : this(null)
        {

        }

        public ResMappingFile(string relativeDir)
        {
            _relativeDir = relativeDir;
        }

        public void LoadFromCsv(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }
            // The list is cleared before reading, so a second LoadFromCsv replaces the rows rather
            // than appending to them.
            _lineList.Clear();

            using (CsvFile csvFile = new CsvFile(filePath))
            {
                List<CsvFile.Entry> lines = csvFile.Lines;
                // The duplicate check covers only this one load; keys from earlier loads are
                // forgotten.
                HashSet<string> keySet = new HashSet<string>();
                foreach (var entry in lines)
                {
                    List<string> rowValues = entry.rowValues;
                    // Columns are read by position: 0 is the key, 1 the bundle name, 2 the asset
                    // name. A row that reaches a missing column throws ArgumentOutOfRangeException
                    // from the list indexer.
                    string key = rowValues[0];
                    if (string.IsNullOrEmpty(key))
                    {
                        CyvezoDebug.LogWarning("ResMappingFile exists null or empty key, skipped, path={0}", filePath);
                        continue;
                    }
                    // The key is recorded before the bundle name is checked. A first row with an
                    // empty bundle name therefore still claims its key, and later rows with that
                    // key are skipped as duplicates.
                    if (!keySet.Add(key))
                    {
                        CyvezoDebug.LogWarning("ResMappingFile exists same key, skipped, key={0}, path={1}", key, filePath);
                        continue;
                    }
                    string bundleName = rowValues[1];
                    if (string.IsNullOrEmpty(bundleName))
                    {
                        CyvezoDebug.LogWarning("ResMappingFile exists null or empty bundleName, skipped, key={0}, path={1}", key, filePath);
                        continue;
                    }
                    // Null or empty relative directories leave bundle names exactly as written in
                    // the file.
                    if (!string.IsNullOrEmpty(_relativeDir))
                    {
                        bundleName = _relativeDir + bundleName;
                    }
                    string assetNameInBundle = rowValues[2];
                    Line line = new Line
                    {
                        key = key,
                        bundleName = bundleName,
                        assetNameInBundle = assetNameInBundle,
                    };
                    _lineList.Add(line);
                }
            }
        }
    }
}
