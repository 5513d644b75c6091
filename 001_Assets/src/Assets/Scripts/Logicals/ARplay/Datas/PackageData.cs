using System;
using System.Collections.Generic;

namespace Assets.Scripts.Logicals.ARplay.Datas
{
    /// <summary>
    /// ARPlay的单个追踪对象的资源数据
    /// </summary>
    [Serializable]
    public class ARPlayTrackableResData
    {
        /// <summary>
        /// 展示名
        /// </summary>
        public string screenName;
        /// <summary>
        /// 对象名。注意：在当前组，必须具有唯一性
        /// </summary>
        public string trackableName;
        /// <summary>
        /// 存放路径，是相对于相应组的路径
        /// </summary>
        public string path;
        /// <summary>
        /// ResPrefab资源文件名
        /// </summary>
        public string resFile;
        /// <summary>
        /// ResPrefab的绑定逻辑文件名
        /// </summary>
        public string logicalFile;
    }

    /// <summary>
    /// ARPlay的每个组的数据
    /// </summary>
    [Serializable]
    public class ARPlayGroupData
    {
        /// <summary>
        /// 组名
        /// </summary>
        public string name;
        /// <summary>
        /// 组路径
        /// </summary>
        public string path;
        /// <summary>
        /// 当前组所含的数据集
        /// </summary>
        public List<string> dataSets;
        /// <summary>
        /// 组中所有追踪对象的资源文件列表
        /// </summary>
        public List<ARPlayTrackableResData> trackableDatas;
    }

    /// <summary>
    /// ARPlay整个包的数据
    /// </summary>
    [Serializable]
    public class ARPlayPackageData
    {
        /// <summary>
        /// 全包的名字
        /// </summary>
        public string name;
        /// <summary>
        /// 全包的id
        /// </summary>
        public int id;
        /// <summary>
        /// 包路径
        /// </summary>
        public string path;
        /// <summary>
        /// 包的版本
        /// </summary>
        public int version;
        /// <summary>
        /// 各个组的资源数据
        /// </summary>
        public List<ARPlayGroupData> groups;
        
    }


}
