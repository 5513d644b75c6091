using System.Collections.Generic;

namespace Common.Assets
{
    /// <summary>
    /// 资源发布工具：使用此工具，需要约定一个目录，该目录作为资源根目录
    /// 该工具按照如下规则使用：
    /// 1. 将资源按照目录结构的方式，添加到某个目录（不需要按照特定的方式存放，使用工具自动完成）
    /// 2. 填写screen_version（至少填写一个）
    /// 3. 勾选文件和aab,
    /// 4. 设置版本，修改此文件的内容
    /// </summary>
    public class ResInfo
    {
        /// <summary>
        /// 当客户端使用资源时（无论是AB还是正常资源），需要检查screen_version是否对应
        /// 客户端应用免安装，开了网络，会去下载最新的res.json资源信息，然后会当资源的screen_version和客户端的situtaionID对应不上时，会去相应服务器下载资源。
        /// </summary>
        public string screen_version;
        /// <summary>
        /// 资源的版本号
        /// </summary>
        public int version;
        /// <summary>
        /// 最低支持的客户端版本号
        /// </summary>
        public int minSupportClientVersion;
        /// <summary>
        /// 更新日志
        /// </summary>
        public string updateLog;

        /// <summary>
        /// One entry for each published file, each path with its hash.
        /// </summary>
        public List<File> files = new List<File>();


        public class File
        {
            /// <summary>
            /// 基于Resources目录的path see ResDeploy.rest_player_resources在分析这个东西的方式（删除文件会报错）
            /// </summary>
            public string path;
            public string hash;
        }
    }
}
