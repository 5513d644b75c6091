/*
 * Loads the AR configuration CSV into a DBFile the first time it starts, and passes it to the
 * ARComponent base as its database. Start reads the file before it calls base.Start, so the base
 * runs only once the data is loaded. If the read fails, a failure callback is sent here and Start
 * stops.
 */
using SolroRel;
using SolroRel.Core;
using Cyvezo.ARFramework;
using System;
using Cyvezo.ARFramework.Model;
using UnityEngine;
using SolroRel.Files;
using Assets.Scripts.Logicals.ARplay.Model;
using Cyvezo.Common;

namespace Assets.Scripts.Logicals.ARplay
{
    /// <summary>
    /// 业务AR组件逻辑实现类
    /// </summary>
    public class ARComponentImpl : ARComponent
    {
        /// <summary>
        /// Null until LoadARConfig succeeds; Database returns this field, so it gives null before
        /// Start.
        /// </summary>
        DBFile _db;
        string _dbfileName;

        public ARComponentImpl(string dbfileName)
        {
            _dbfileName = dbfileName;
        }

        protected override IARDatabase Database
        {
            get
            {
                return _db;
            }
        }

        /// <summary>
        /// 启动
        /// </summary>
        public override void Start()
        {
            if (!LoadARConfig())
            {
                return;//结果回调已经触发，父类无需再进行回调调用
            }

            base.Start();
        }

        /// <summary>
        /// 加载AR配置文件
        /// </summary>
        protected bool LoadARConfig()
        {
            // Only the first successful call reads the file; after that _db is set and the method
            // returns true at once.
            if (_db == null)
            {
                _db = new DBFile(_dbfileName);

                try
                {
                    _db.ReadCsv();
                }
                catch (Exception ex)
                {
                    _logger.PrintError("加载AR配置文件错误:path={0},ex={1}", _dbfileName, ex.ToString());

                    // A failed read clears _db, so a later call reads the file again.
                    _db = null;
                    TriggerCallback(SolroRel.Core.TaskResult.Fail(-1, "AR配置文件加载失败"));
                    return false;
                }

                _logger.PrintInfo("AR配置文件加载成功");
            }

            return true;
        }
    }
}
