/*
 * Settings for one grouped download; Download copies retryCount and tryUseCache onto every
 * TaskParam in tasks, overriding their values.
 */
namespace SolroRel.Downloader.Model
{
	using System.Collections.Generic;

    public class MultiTaskParam
    {
        //=false强制重新下载，true，则从本地或刷新检查
        public bool tryUseCache;
        //最大线程数
        public int maxThreadCount = 5;
        //重试次数
        public int retryCount = 3;
        //子任务集合
        public List<TaskParam> tasks = new List<TaskParam>();
    }
}
