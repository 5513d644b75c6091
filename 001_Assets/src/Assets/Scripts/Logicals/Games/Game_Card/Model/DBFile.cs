/*
 * Loads a CSV-backed table of AR targets and turns it into an ARRes. An ARRes holds named groups,
 * each with a dataset path and a list of trackable targets. Load has DBReader parse the file
 * asynchronously. On success it keeps the rows and calls Init, which indexes rows by trackable
 * name and resolves paths against the root directory. Only after that does it report success. The
 * lookup and trial methods read that index, so before Load completes they return null or an empty
 * list.
 */
namespace Assets.Scripts.Logicals.Games.Game_Card.Model
{
    using Assets.Scripts.Logicals.ARplay;
    using SolroRel.Core;
    using SolroRel.Files;
    using Cyvezo.ARFramework.Model;
    using Cyvezo.Common;
    using System.Collections.Generic;
    using System.IO;

    public class DBFile : IARDatabase
    {
        private string _name;
        private string _rootDir;
        private List<DBRow> _rows;
        private ARRes _arRes;
        /// <summary>
        /// Keyed by trackable name and filled only by Init. When a name appears more than once, the
        /// first row wins.
        /// </summary>
        private Dictionary<string, DBRow> _dic = new Dictionary<string, DBRow>();

        public DBFile(string rootDir)
        {
            this._rootDir = rootDir;
        }

        /// <summary>
        /// Returns the art bundle path after Init has already prefixed it with the root directory.
        /// Unknown names give null.
        /// </summary>
        public string GetArtAssetName(string trackableName)
        {
            DBRow row;
            this.@_dic.TryGetValue(trackableName, out row);
            if (row != null)
            {
                return row.art_BundleName;
            }
            return null;
        }

        /// <summary>
        /// This is null until a Load has succeeded.
        /// </summary>
        public ARRes GetRes()
        {
            return this._arRes;
        }

        public string GetScreenName(string trackableName)
        {
            DBRow row;
            this.@_dic.TryGetValue(trackableName, out row);
            if (row != null)
            {
                return row.name;
            }
            return null;
        }

        /// <summary>
        /// resName comes from Load, for example "cards" for "cards.bytes", and becomes the ARRes
        /// name.
        /// </summary>
        private void @Init(string resName)
        {
            ARRes res = new ARRes();
            res.Dir = this._rootDir;
            res.Name = resName;
            res.Groups = new List<ARGroup>();
            Dictionary<string, ARGroup> temDic = new Dictionary<string, ARGroup>();
            using (List<DBRow>.Enumerator enumerator = this._rows.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DBRow row = enumerator.Current;
                    // A duplicate row is logged and skipped entirely, so it adds no target and
                    // cannot create a group.
                    if (this._dic.ContainsKey(row.trackableName))
                    {
                        CyvezoDebug.LogError("DB 存在重复的trackableName,trackaName={0}", new object[] { row.trackableName });
                    }
                    else
                    {
                        this._dic.Add(row.trackableName, row);
                        // This rewrites the row object in place, so the stored DBRow now holds the
                        // combined path.
                        row.art_BundleName = Path.Combine(this._rootDir, row.art_BundleName);
                        ARGroup group = null;
                        // A group is built from the first row that carries its name. Later rows in
                        // the same group have their dataset and groupDir ignored.
                        if (!temDic.ContainsKey(row.groupName))
                        {
                            group = new ARGroup();
                            group.Name = row.groupName;
                            group.DataSet = Path.Combine(this._rootDir, row.dataset);
                            // An empty groupDir means the group directory is the root itself.
                            if (string.IsNullOrEmpty(row.groupDir))
                            {
                                group.Dir = this._rootDir;
                            }
                            else
                            {
                                group.Dir = Path.Combine(this._rootDir, row.groupDir);
                            }
                            group.Targets = new List<ARTrackableTarget>();
                            res.Groups.Add(group);
                            temDic.Add(row.groupName, group);
                        }
                        else
                        {
                            group = temDic[row.groupName];
                        }
                        ARTrackableTarget marker = new ARTrackableTarget();
                        marker.ScreenName = row.name;
                        marker.TrackableName = row.trackableName;
                        // The prefab path is relative to the group directory. With root "a",
                        // groupDir "g" and asset "m", Unix gives "a/g/m".
                        marker.PrefabFilePath = Path.Combine(group.Dir, row.trackAsset_BundleName);
                        group.Targets.Add(marker);
                    }
                }
            }
            this._arRes = res;
        }
        /// <summary>
        /// This walks the dictionary, so skipped duplicates are excluded and the order follows the
        /// dictionary, not the file.
        /// </summary>
        public List<string> GetTrials()
        {
            List<string> trials = new List<string>();
            using (Dictionary<string, DBRow>.ValueCollection.Enumerator enumerator = this._dic.Values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DBRow row = enumerator.Current;
                    if (row.trial)
                    {
                        trials.Add(row.trackableName);
                    }
                }
            }
            return trials;
        }

        /// <summary>
        /// Any read failure becomes error code -1 with null user data. Init runs only on success,
        /// and before the callback.
        /// </summary>
        public void Load(string filePath, TaskDelegate callback)
        {
            string resName = Path.GetFileNameWithoutExtension(filePath);
            DBReader reader = new DBReader();
            reader.Read(filePath, delegate (object sender, ITaskResult result, object userData) {
                if (result.ErrorCode != 0)
                {
                    callback(this, TaskResult.Fail(-1, null), null);
                }
                else
                {
                    this._rows = reader.Rows;
                    this.@Init(resName);
                    callback(this, TaskResult.Success(), null);
                }
            });
        }
    }
}
