/*
 * Builds lookup tables for one AR content package from its package data. The constructor rewrites
 * every relative path in that data into a full path, turns data set names into .xml file names,
 * and indexes trackables both by name and by group. The getters and GetResData only read these
 * tables, so the constructor has to finish first. ARPlayPackageResDbf names the PACKAGE.bytes
 * configuration holding the ARPlayPackageData this class takes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Defines;
using Assets.Scripts.Logicals.ARplay.Datas;
using Common.DB;
using Cyvezo.Common;

namespace Assets.Scripts.Logicals.ARplay
{
    /// <summary>
    /// ARPlay的整个包的资源获取类
    /// 这个类可通过包名获取包的所有资源或特定资源
    /// </summary>
    public class ARPlayPackageRes
    {
        /// <summary>
        /// 当前类所对应的包的数据
        /// </summary>
        private ARPlayPackageData m_data;

        /// <summary>
        /// 当前包中所有数据集，通常为.xml结尾，但由路径配置中已经是文件名，所以无需再附加扩展名
        /// </summary>
        private List<string> m_allDataSets;

        /// <summary>
        /// 当前包中所有靶子的资源路径
        /// </summary>
        private List<string> m_allTrackableTargets;

        /// <summary>
        /// 使用TrackableName来访问其相应的对象的资源数据，
        /// 即，保存当前包中指定名字的对象的资源数据
        /// </summary>
        private Dictionary<string, ARPlayTrackableResData> m_resDic;

        /// <summary>
        /// 当前包中，用C#表示的字典格式的组。用于按组名访问组资源
        /// </summary>
        private Dictionary<string, List<ARPlayTrackableResData>> m_groupDic;

        /// <summary>
        /// 当前包中的所有的组数据表示的list
        /// </summary>
        private List<ARPlayGroupData> m_groupList;

        /// <summary>
        /// 构造函数
        /// 注入当前包的数据
        /// </summary>
        /// <param name="data">当前包的数据</param>
        public ARPlayPackageRes(ARPlayPackageData data)
        {
            // The data object is kept by reference and init rewrites its paths and data set names
            // in place, so passing the same ARPlayPackageData to a second instance would prefix
            // every path again.
            m_data = data;
            m_resDic = new Dictionary<string, ARPlayTrackableResData>();
            m_allDataSets = new List<string>();
            m_allTrackableTargets = new List<string>();
            m_groupDic =
                new Dictionary<string, List<ARPlayTrackableResData>>();
            m_groupList = new List<ARPlayGroupData>();

            CyvezoDebug.Log("=== PackageRes：初始化数据 {0} ===", m_data.name);
            init();
            CyvezoDebug.Log("=== PackageRes：初始化结束 {0} ===", m_data.name);

        }

        /// <summary>
        /// 初始化包中所有资源为结构化显示
        /// </summary>
        private void init()
        {
            // Paths build on each other down three levels: with root R, package path p, group path
            // g, trackable path t and resFile a, the resource file becomes R/p/g/t/a. Path.Combine
            // returns the second part alone when it is rooted, so an absolute path in the data is
            // kept as it is.
            m_data.path = Path.Combine(FileVars.GetPackageRootPath(true), m_data.path);
            List<ARPlayGroupData> groups = m_data.groups;
            // With no groups only the package path is rewritten and every table stays empty, so
            // GetResData returns null for any name.
            if (groups == null || groups.Count == 0)
            {
                CyvezoDebug.LogError(
                    string.Format("包'{0}'中没有任何组的信息", Name));
                return;
            }

            // The group list takes every group before names are checked, so GetAllGroups and
            // GetAllTrackableNames also see groups that the dictionaries skip below.
            m_groupList.AddRange(groups);

            //用多重循环，依次处理当前包中的所有组。
            for (int i = 0; i < groups.Count; i++)
            {
                //当前组的数据
                ARPlayGroupData groupdata = groups[i];
                groupdata.path = Path.Combine(m_data.path, groupdata.path);
                CyvezoDebug.Log(
                    string.Format("包 '{0}' 中的组 '{1}' 的路径为{2}", 
                        Name, groupdata.name, groupdata.path));

                //先获取当前组的数据集列表
                if (groupdata.dataSets == null || groupdata.dataSets.Count == 0)
                {
                    CyvezoDebug.LogWarning(string.Format(
                        "包 '{0}' 中的组 '{1}' 没有AR数据集", Name, groupdata.name));
                }
                else
                {
                    CyvezoDebug.Log("包 '{0}' 中的组 '{1}' 有{2}个数据集,如下：",
                        Name, groupdata.name, groupdata.dataSets.Count);
                    for (int si = 0; si < groupdata.dataSets.Count; si++)
                    {
                        // The extension is appended in place, so a data set entry Cards becomes
                        // Cards.xml both in the group data and in m_allDataSets.
                        string s = string.Format("{0}.xml", groupdata.dataSets[si]);
                        groupdata.dataSets[si] = s;
                        m_allDataSets.Add(s);
                    }
                }

                // A repeated group name keeps the data sets collected above, but none of its
                // trackables are indexed or get their paths rewritten.
                if (m_groupDic.ContainsKey(groupdata.name))
                {
                    CyvezoDebug.LogError(string.Format(
                        "包 '{0}' 中的组 '{1}' 的名字已存在，无法重复", Name, groupdata.name));
                    continue;
                }

                //当前组的追踪对象资源，使用C#的list来表示
                List<ARPlayTrackableResData> curGroupDiclist =
                    new List<ARPlayTrackableResData>();
                // The list is registered before the emptiness check, so a group without trackables
                // still maps to an empty list.
                m_groupDic.Add(groupdata.name, curGroupDiclist);

                List<ARPlayTrackableResData> curGroupList = groupdata.trackableDatas;
                if (curGroupList == null || curGroupList.Count == 0)
                {
                    CyvezoDebug.LogWarning(string.Format("包 '{0}' 中的组 '{1}' 没有trackableDatas", Name, groupdata.name));
                    continue;
                }
                else
                {
                    CyvezoDebug.Log("包 '{0}' 中的组 '{1}' 有 {2} 个TrackableTarget,如下：",
                        Name, groupdata.name, curGroupList.Count);
                    curGroupDiclist.AddRange(curGroupList);
                    //添加并初始化追踪对象
                    for (int j = 0; j < curGroupList.Count; j++)
                    {
                        //当前对象的资源数据
                        ARPlayTrackableResData ard = curGroupList[j];
                        //将靶子添加到资源字典
                        if (m_resDic.ContainsKey(ard.trackableName))
                        {
                            // On a repeated trackableName the first entry wins; the later one is
                            // skipped before its path fields are joined, so they stay relative.
                            CyvezoDebug.LogError("出现重复trackableName:{0}", ard.trackableName);
                            continue;
                        }
                        else
                        {
                            m_resDic.Add(ard.trackableName, ard);
                        }
                          
                        // The folder has to be joined first, because resFile and logicalFile are
                        // then joined onto this new full folder path.
                        ard.path = Path.Combine(groupdata.path, ard.path);
                        CyvezoDebug.Log("Trackable '{0}' 的path={1},resFile={2},logicalFile={3}", ard.screenName,ard.path, ard.resFile, ard.logicalFile);

                        //重新生成资源文件路径和逻辑文件路径
                        ard.resFile = Path.Combine(ard.path, ard.resFile);
                        // m_allTrackableTargets records the full logical file path of each indexed
                        // trackable, not its resource file path.
                        ard.logicalFile = Path.Combine(ard.path, ard.logicalFile);
                        //记录靶子资源路径
                        m_allTrackableTargets.Add( ard.logicalFile);

                    }
                }

            }
        }

        /// <summary>
        /// 包名
        /// </summary>
        public string Name
        { get { return m_data.name; } }

        /// <summary>
        /// 包ID
        /// </summary>
        public int Id
        { get { return m_data.id; } }

        /// <summary>
        /// 资源包绝对根目录，包含ARPlay目录
        /// </summary>
        public string RootPath
        { get { return m_data.path; } }

        /// <summary>
        /// 资源包版本
        /// </summary>
        public int Version
        { get { return m_data.version; } }

        /// <summary>
        /// 获取当前包的所有trackables的名字
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllTrackableNames()
        {
            // Names come from the group list rather than m_resDic, so they follow group order and
            // a name repeated across groups appears once for each occurrence.
            List<string> result = new List<string>();
            foreach (ARPlayGroupData gd in m_groupList)
            {
                if (gd.trackableDatas == null)
                    continue;
                foreach (ARPlayTrackableResData rd in gd.trackableDatas)
                {
                    result.Add(rd.trackableName);
                }
            }
            return result;
        }

        /// <summary>
        /// 获取本资源包中的所有组的数据
        /// </summary>
        /// <returns></returns>
        public List<ARPlayGroupData> GetAllGroups()
        {
            // The internal list itself is returned, so changes made by the caller show up in this
            // instance.
            return m_groupList;
        }

        /// <summary>
        /// 通过TrackableName来获取特定Trackable的资源数据
        /// </summary>
        /// <param name="trackableName">trackable对象名，在当前包中唯一</param>
        /// <returns></returns>
        public ARPlayTrackableResData GetResData(string trackableName)
        {
            ARPlayTrackableResData rd = null;
            // A null trackableName makes TryGetValue throw ArgumentNullException, while an unknown
            // name falls through and returns null.
            if (m_resDic.TryGetValue(trackableName, out rd))
            {
                return rd;
            }
            return null;
        }

    }

    /// <summary>
    /// 资源配置文件，与.dbf一致，但使用Json格式实现
    /// 每一个ARPlay包中，必须有一个固定的名为PACKAGE.bytes的文件，用于保存整个包内的资源配置
    /// </summary>
    public class ARPlayPackageResDbf : Dbf<ARPlayPackageData>
    {
        /// <summary>
        /// 名
        /// </summary>
        private const string NAME = "PACKAGE.bytes";
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ARPlayPackageResDbf() :
            base(NAME, FileVars.GetDbfRootPath()) { }

        /// <summary>
        /// 自定义名和路径，但不推荐使用该方式
        /// </summary>
        /// <param name="nameWithExtension"></param>
        /// <param name="path"></param>
        public ARPlayPackageResDbf(string nameWithExtension, string path) :
            base(nameWithExtension, path) { }

        /// <summary>
        /// 指定整个.dbf文件的路径，但不推荐使用该方式
        /// </summary>
        /// <param name="filePath"></param>
        public ARPlayPackageResDbf(string filePath) :
            base(filePath) { }
    }


}
