/*
 * Parses a CSV table into DBRow objects. Each CSV row must have at least eight columns: name,
 * trackable, asset bundle, art bundle, group, group directory, dataset and trial flag. In the
 * group, group-directory and dataset columns, ".." repeats the value from the row above. The file
 * is loaded asynchronously, and the callback reports success or failure after parsing.
 */
namespace Assets.Scripts.Logicals.Games.Game_Card.Model
{
    using SolroRel.Core;
    using SolroRel.Files;
    using Cyvezo.ARFramework.Model;
    using Cyvezo.Common;
    using System;
    using System.Collections.Generic;

    public class DBReader
    {
        private const string REPEAT_SYMBOL = "..";
        /// <summary>
        /// This same list instance is exposed through Rows and reused across calls, so holders of
        /// an earlier reference see it cleared.
        /// </summary>
        private List<DBRow> _rows = new List<DBRow>();

        public List<DBRow> Rows =>
            this._rows;

        public void Read(string filePath, TaskDelegate callback)
        {
            // The list is cleared before the asynchronous load starts, so Rows is empty while
            // loading.
            _rows.Clear();
            CsvReader file = new CsvReader();
            file.Load(filePath, delegate (object sender, ITaskResult<List<List<string>>> result, object userData)
            {
                if (result.ErrorCode != 0)
                {
                    callback(this, TaskResult.Fail(-1, null), userData);
                }
                else
                {
                    try
                    {
                        // Row 0 is treated as data. A row with fewer than eight columns throws,
                        // and the catch below turns that into failure.
                        List<List<string>> rows = result.Result;
                        for (int index = 0; index < rows.Count; index++)
                        {
                            List<string> srow = rows[index];
                            DBRow row = new DBRow();
                            row.name = srow[0];
                            row.trackableName = srow[1];
                            row.trackAsset_BundleName = srow[2];
                            row.art_BundleName = srow[3];
                            // The previous row's cell has already been resolved in place, so a
                            // chain of ".." rows all take the first explicit value. On row 0, ".."
                            // stays literal.
                            if ((index > 0) && string.Equals(srow[4], ".."))
                            {
                                srow[4] = rows[index - 1][4];
                            }
                            row.groupName = srow[4];
                            if ((index > 0) && string.Equals(srow[5], ".."))
                            {
                                srow[5] = rows[index - 1][5];
                            }
                            row.groupDir = srow[5];
                            if ((index > 0) && string.Equals(srow[6], ".."))
                            {
                                srow[6] = rows[index - 1][6];
                            }
                            // The suffix is written back into srow, so the next row's ".." copies
                            // "cards.xml", not "cards".
                            if (!srow[6].EndsWith(".xml"))
                            {
                                srow[6] = srow[6] + ".xml";
                            }
                            row.dataset = srow[6];
                            // Any non-empty text, even "0", marks the row as trial.
                            if (string.IsNullOrEmpty(srow[7]))
                            {
                                row.trial = false;
                            }
                            else
                            {
                                row.trial = true;
                            }
                            this._rows.Add(row);
                        }
                    }
                    catch (Exception exception)
                    {
                        CyvezoDebug.LogError("DB 读取失败:{0},ex={1}", new object[] { filePath, exception.ToString() });
                        callback(this, TaskResult.Fail(-1, null), userData);
                        return;
                    }
                    // Unlike the failure paths, success passes null instead of userData.
                    callback(this, TaskResult.Success(), null);
                }
            }, 0, -1, null);
        }
    }
}
