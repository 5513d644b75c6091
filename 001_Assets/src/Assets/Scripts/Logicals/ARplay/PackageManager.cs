/*
 * Keeps the package records from the packages table, indexed both by name and by id. The indexes
 * are filled once when the singleton is initialised, and the Get methods look packages up by
 * either key.
 */
using Cyvezo.Common;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Logicals.ARplay.Datas;
using Cyvezo.ARFramework.Model;
using Cyvezo.ARFramework;

namespace Assets.Scripts.Logicals.ARplay
{
    public class PackageManager : Singleton<PackageManager>
    {
        public class PackageListData
        {
            public string name;
            public string path;
        }

        string m_rootPath;
        Dictionary<string, ARPlayPackageRes> m_nameDic;
        Dictionary<int, ARPlayPackageRes> m_idDic;

        /// <summary>
        /// Both lookups exist from construction, so Get can be called before OnInit and then simply
        /// returns null.
        /// </summary>
        PackageManager() :
            base()
        {
            m_nameDic = new Dictionary<string, ARPlayPackageRes>();
            m_idDic = new Dictionary<int, ARPlayPackageRes>();
        }

        protected override void OnInit(object param)
        {
            base.OnInit(param);

            List<ARPlayPackageData> records = DbManager.Packages.Records;
            // With no records, both lookups stay empty and each Get returns null.
            if (records == null || records.Count == 0)
            {
                LogWarning("Init错误：数据库文件读取的结果为null或行数=0");
                return;
            }

            foreach (ARPlayPackageData data in records)
            {
                ARPlayPackageRes res = new ARPlayPackageRes(data);
                // Add throws on a repeated name or id, which stops the loop; only the records
                // before it stay in the lookups.
                m_nameDic.Add(res.Name, res);
                m_idDic.Add(res.Id, res);
            }
        }

        protected override void OnUnInit()
        {
            base.OnUnInit();
        }

        public bool IsPackageReady(int packageId)
        {
            return true;
        }

        public ARPlayPackageRes Get(int packageId)
        {
            ARPlayPackageRes res = null;
            // An unknown id or name gives null.
            if(m_idDic.TryGetValue(packageId, out res))
            {
                return res;
            }

            return null;
        }

        public ARPlayPackageRes Get(string packageName)
        {
            ARPlayPackageRes res = null;
            if (m_nameDic.TryGetValue(packageName, out res))
            {
                return res;
            }

            return null;
        }
    }
}
