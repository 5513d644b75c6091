/*
 * Parses the AR configuration CSV into rows, then builds from them an ARRes tree of groups and
 * trackable targets and a lookup of rows by trackable name. ReadCsv must run first: it fills _rows
 * line by line, then Init turns them into _dic and _arRes, which the query methods read. Paths in
 * the tree are made absolute by joining them with the folder that holds the CSV. Before ReadCsv
 * runs, lookups return null or an empty list.
 */
using SolroRel.Files;
using Cyvezo.ARFramework.Model;
using Cyvezo.Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace Assets.Scripts.Logicals.ARplay.Model
{
    public class DBFile : IARDatabase
    {
        /// <summary>
        /// A cell holding exactly this text copies the same column's value from the line above.
        /// </summary>
        private const string REPEAT_SYMBOL = "..";

        /// <summary>
        /// Column positions start at zero; each line needs at least eight values, because indexing
        /// a shorter list throws.
        /// </summary>
        private const int Col_PicName = 0;
        private const int Col_TrackableName = 1;
        private const int Col_TrackableBundleName = 2;
        private const int Col_ARResBundleName = 3;
        private const int Col_GroupName = 4;
        private const int Col_GroupDir = 5;
        private const int Col_Dataset = 6;
        private const int Col_Trial = 7;

        List<DBRow> _rows = new List<DBRow>();
        /// <summary>
        /// Keyed by trackable name; only the first row with a given name is kept.
        /// </summary>
        Dictionary<string, DBRow> _dic = new Dictionary<string, DBRow>();
        ARRes _arRes = null;

        string _rootDir;
        string _name;
        string _path;

        public DBFile(string filePath)
        {
            _path = filePath;

            // For a path like data/ar/db.csv, _rootDir is data/ar and _name is db.
            _rootDir = Path.GetDirectoryName(filePath);

            _name = Path.GetFileNameWithoutExtension(filePath);
        }

        public void ReadCsv()
        {
            using (CsvFile file = new CsvFile(_path, 0))
            {
                ReadFromCsv(file);
            }

            // Init runs after the file is closed and works only from _rows.
            Init();
        }

        private void ReadFromCsv(CsvFile file)
        {
            _rows.Clear();

            for (int i = 0; i < file.Count; i++)
            {
                List<string> rowValues = file.Lines[i].rowValues;

                DBRow row = new DBRow();
                row.name = rowValues[Col_PicName];
                row.trackableName = rowValues[Col_TrackableName];
                row.trackAsset_BundleName = rowValues[Col_TrackableBundleName];
                row.art_BundleName = rowValues[Col_ARResBundleName];
                //检查分组名
                if (i > 0 && string.Equals(rowValues[Col_GroupName], REPEAT_SYMBOL))
                {
                    // The resolved value is written back into this line's own list, so a run of
                    // '..' lines all take the last real value: A, .., .. gives A, A, A. On the
                    // first line '..' stays as literal text.
                    rowValues[Col_GroupName] = file.Lines[i - 1].rowValues[Col_GroupName];
                }

                row.groupName = rowValues[Col_GroupName];

                //检查组路径
                if (i > 0 && string.Equals(rowValues[Col_GroupDir], REPEAT_SYMBOL))
                {
                    rowValues[Col_GroupDir] = file.Lines[i - 1].rowValues[Col_GroupDir];
                }

                row.groupDir = rowValues[Col_GroupDir];


                //检查DataSet
                if (i > 0 && string.Equals(rowValues[Col_Dataset], REPEAT_SYMBOL))
                {
                    rowValues[Col_Dataset] = file.Lines[i - 1].rowValues[Col_Dataset];
                }

                //这里有个清确保最后有了xml的扩展名
                if (!rowValues[Col_Dataset].EndsWith(".xml"))
                {
                    // The suffix is added before the next line can copy this cell, so 'Cards'
                    // followed by '..' gives 'Cards.xml' for both lines, with no doubled
                    // extension.
                    rowValues[Col_Dataset] += ".xml";
                }
                row.dataset = rowValues[Col_Dataset];

                //试用体验判断
                string trialTag = rowValues[Col_Trial];
                // Any non-empty text in the trial column, even '0', marks the row as open for
                // trial.
                if (string.IsNullOrEmpty(trialTag))
                {
                    row.trial = false;
                }
                else
                {
                    row.trial = true;
                }

                _rows.Add(row);
            }
        }

        /// <summary>
        /// 获取所有可以体验的AR
        /// </summary>s
        /// <returns></returns>
        public List<string> GetTrials()
        {
            List<string> trials = new List<string>();

            // Reads _dic rather than _rows, so rows skipped as duplicates never appear.
            foreach (var item in _dic.Values)
            {
                if (item.trial)
                {
                    trials.Add(item.trackableName);
                }
            }

            return trials;
        }
        /// <summary>
        /// 获取指定可识别对象的AR资源实体bundle资源名
        /// </summary>
        /// <param name="trackableName"></param>
        /// <returns></returns>
        public string GetArtAssetName(string trackableName)
        {
            DBRow file;

            if (_dic.TryGetValue(trackableName, out file))
            {
                // Init updated this row object in place, so the name comes back already joined
                // with the CSV folder.
                return file.art_BundleName;
            }

            return null;
        }

        /// <summary>
        /// 获取指定可识别对象的屏幕实体bundle资源名
        /// </summary>
        /// <param name="trackableName"></param>
        /// <returns></returns>
        public string GetScreenName(string trackableName)
        {
            DBRow file;
            if (_dic.TryGetValue(trackableName, out file))
            {
                // Returns the first CSV column; an unknown name gives null.
                return file.name;
            }

            return null;
        }

        /// <summary>
        /// 获取AR资源
        /// </summary>
        /// <returns></returns>
        public ARRes GetRes()
        {
            return _arRes;
        }

        /// <summary>
        /// 初始化AR资源类
        /// </summary>
        private void Init()
        {
            _arRes = new ARRes();
            _arRes.Dir = _rootDir;
            _arRes.Name = _name;
            _arRes.Groups = new List<ARGroup>();
            //主要是用于判断是建立同一个组的结构

            Dictionary<string, ARGroup> groupDic = new Dictionary<string, ARGroup>();

            foreach(var row in _rows)
            {
                // A repeated trackable name is logged and its whole row skipped, so no target is
                // made for it in any group.
                if (_dic.ContainsKey(row.trackableName))
                {
                    CyvezoDebug.LogError("ARDBFile 存在重复的trackableName,trackaName={0}", row.trackableName);
                    continue;
                }
                _dic.Add(row.trackableName, row);
                
                

                //处理道具的完全资源路径
                row.art_BundleName = Path.Combine(_rootDir, row.art_BundleName);
                //处理分割组的情况
                ARGroup group = null;
                // The first row of each group name sets the group's DataSet and Dir; dataset and
                // groupDir on later rows of that group are ignored.
                if (!groupDic.ContainsKey(row.groupName))
                {
                    group = new ARGroup();
                    group.Name = row.groupName;
                    group.DataSet = Path.Combine(_rootDir, row.dataset);
                    //处理物件路径
                    if (string.IsNullOrEmpty(row.groupDir))
                    {
                        // An empty groupDir puts the group's objects directly in the CSV folder.
                        group.Dir = _rootDir;
                    }
                    else
                    {
                        group.Dir = Path.Combine(_rootDir, row.groupDir);
                    }
                    group.Targets = new List<ARTrackableTarget>();
                    _arRes.Groups.Add(group);

                    groupDic.Add(row.groupName, group);
                }
                else
                {
                    group = groupDic[row.groupName];
                }

                ARTrackableTarget target = new ARTrackableTarget();
                target.ScreenName = row.name;
                target.TrackableName = row.trackableName;
                // Built from the group folder, not the row's own: root data/ar, groupDir cards and
                // bundle cat give data/ar/cards/cat.
                target.PrefabFilePath = Path.Combine(group.Dir, row.trackAsset_BundleName);

                group.Targets.Add(target);
            }
        }
    }

    /// <summary>
    /// One CSV line, after its '..' cells are resolved and its dataset name is given a .xml ending.
    /// </summary>
    public class DBRow
    {
        /// <summary>
        /// 名字,主要用于窗口跳转
        /// </summary>
        public string name;
        /// <summary>
        /// 可识别对象的名字
        /// </summary>
        public string trackableName;
        /// <summary>
        /// 可识别对象对象的实体assetbundle,路径正常且是assetbundle的文件名
        /// </summary>
        public string trackAsset_BundleName;
        /// <summary>
        /// AR体验项目的实体assetBundle包的资源名
        /// </summary>
        public string art_BundleName;

        public string groupName;

        public string groupDir;

        /// <summary>
        /// 跟踪对象的数据集
        /// </summary>
        public string dataset;

        /// <summary>
        /// 是否开放体验
        /// </summary>
        public bool trial;
    }


}
