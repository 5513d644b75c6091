/*
 * Drives the shared Downloader singleton from an IMGUI panel. onStart sets the task limit and
 * calls Init before any button can queue work, and it fixes the save directory. m_index is the
 * next entry of m_pathList to download on its own; the batch buttons move it to the end, which
 * hides the download buttons. Each task that starts gets a coroutine that logs its progress every
 * frame until the task leaves TS_PENDING, then logs the result. m_md5List is read by the same
 * index as m_pathList.
 */
using SolroRel.Core;
using SolroRel.Downloader.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using SolroRel.Utils;
using SolroRel.Security;
using Cyvezo.Common;

namespace Assets.Scripts.Test.Framework
{
    /// <summary>
    /// Test scene for the downloader: single or batch downloads from m_root, with or without an MD5
    /// checksum, and a button to hash the saved files.
    /// </summary>
    class TestDownloader : AppEntryForTest
    {
        /// <summary>
        /// Every entry in m_pathList is appended to this base, so entries must be relative paths
        /// without a leading slash. Set by the scene (the server stand-in's CDN).
        /// </summary>
        public string m_root = "http://192.168.1.5/files/";

        /// <summary>
        /// Copied into Downloader.MaxTaskCount once, in onStart; changing it later has no effect
        /// here.
        /// </summary>
        public int m_maxThreadCount = 5;
        /// <summary>
        /// Entry i pairs with m_md5List[i]. Each entry is also used as a relative file path under
        /// m_dirToSave when files are hashed.
        /// </summary>
        public List<string> m_pathList = new List<string>();
        /// <summary>
        /// Must have at least as many entries as m_pathList, or the checksum buttons throw from the
        /// List indexer.
        /// </summary>
        public List<string> m_md5List = new List<string>();

        List<IDownloadTask> m_tasks;
        /// <summary>
        /// OnGUI shows the four download buttons only while this index is below m_pathList.Count.
        /// </summary>
        int m_index;

        /// <summary>
        /// Passed to the downloader as the save location, and used as the base of the paths that
        /// GetMD5 hashes.
        /// </summary>
        string m_dirToSave;

        protected override void onStart()
        {
            base.onStart();
            // The limit is set and the singleton initialized here, before OnGUI can queue any
            // task.
            Downloader downloader = Downloader.Instance;
            downloader.MaxTaskCount = m_maxThreadCount;
            downloader.Init(null);
            m_tasks = new List<IDownloadTask>();

            m_dirToSave = Assets.Scripts.Defines.FileVars.PersistentDataPath;

            // 刷新打印
            Log(Application.platform.ToString());
            Loom loom = Loom.Instance;
        }

        string GetPath(string path)
        {
            // Plain concatenation that adds no separator. For example, a root ending in "/files/"
            // plus "a/b.zip" gives ".../files/a/b.zip".
            return m_root + path;
        }

        void OnGUI()
        {
            // Once both batch buttons have set m_index to Count, only the label and the GetMd5
            // button remain.
            if (m_index < m_pathList.Count)
            {
                // 开始下载一个
                if (GUILayout.Button("开始下载一个"))
                {
                    // Passes a null checksum. Each task gets its own coroutine, so several single
                    // downloads can be pending at the same time.
                    IDownloadTask task = Downloader.Instance.Download(GetPath(m_pathList[m_index]), 0, null, m_dirToSave);
                    StartCoroutine(WaitTask(task));
                    // The index moves on as soon as the task is queued, so the next press queues
                    // the next entry without waiting.
                    m_index++;
                }

                // 一堆同时下载
                if (GUILayout.Button("全部请求下载"))
                {
                    // Puts every entry into one multi-task whatever m_index is, so entries already
                    // started one at a time are requested again.
                    MultiTaskParam paramList = new MultiTaskParam();
                    paramList.retryCount = 3;
                    paramList.tryUseCache = false;
                    for (int i = 0; i < m_pathList.Count; ++i)
                    {
                        string path = m_pathList[i];
                        paramList.tasks.Add(new TaskParam() { url = GetPath(path), pathToSave = m_dirToSave });
                    }

                    IMultiDownloadTask task = Downloader.Instance.Download(paramList);

                    StartCoroutine(WaitTasks(task));
                    // Marks every entry as requested, so the download buttons are hidden from the
                    // next GUI pass.
                    m_index = m_pathList.Count;
                }

                if (GUILayout.Button("开始下载一个(md5check)"))
                {
                    // Same as the single download above, but passes this entry's expected MD5 from
                    // m_md5List.
                    IDownloadTask task = Downloader.Instance.Download(GetPath(m_pathList[m_index]), 0, m_md5List[m_index], m_dirToSave);
                    StartCoroutine(WaitTask(task));
                    m_index++;
                }

                // 一堆同时下载
                if (GUILayout.Button("全部请求下载(md5check)"))
                {
                    MultiTaskParam paramList = new MultiTaskParam();
                    paramList.retryCount = 3;
                    paramList.tryUseCache = false;
                    for (int i = 0; i < m_pathList.Count; ++i)
                    {
                        string path = m_pathList[i];
                        string md5 = m_md5List[i];
                        paramList.tasks.Add(new TaskParam() { url = GetPath(path), pathToSave = m_dirToSave, checksum = md5 });
                    }

                    IMultiDownloadTask task = Downloader.Instance.Download(paramList);

                    StartCoroutine(WaitTasks(task));
                    m_index = m_pathList.Count;

                }
            }
            else
            {
                GUILayout.Label("全部请求完毕");
            }

            if (GUILayout.Button("GetMd5"))
            {
                foreach (string path in m_pathList)
                {
                    // Joins the parts with "/". For example, entry "a/b.zip" gives
                    // "<dir>/a/b.zip".
                    string localPath = m_dirToSave + "/" + path;
                    GetMD5(localPath);
                }
            }
        }

        /// <summary>
        /// Hashes the file on a Loom worker and then posts both log calls back through
        /// MainThread.Instance.Invoke, so the logging runs on the main thread.
        /// </summary>
        void GetMD5Async(string filePath)
        {
            Loom.RunAsync(new Action(() =>
            {
                Stopwatch watch = new Stopwatch();
                watch.Start();
                string md5 = MD5.GetMD5HashFromFile(filePath);
                watch.Stop();

                MainThread.Instance.Invoke(new Action(() =>
                {
                    Log("获得md5耗时：" + watch.ElapsedMilliseconds + "毫秒");
                    Log("文件,path={0},md5={1}", filePath, md5);
                }));
            }));
        }

        /// <summary>
        /// Hashes on the calling thread, so the GUI pass that pressed GetMd5 waits until every file
        /// has been read.
        /// </summary>
        void GetMD5(string filePath)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();
            string md5 = MD5.GetMD5HashFromFile(filePath);
            watch.Stop();

            Log("获得md5耗时：" + watch.ElapsedMilliseconds + "毫秒");

            Log("文件,path={0},md5={1}", filePath, md5);
        }


        /// <summary>
        /// yield return 1 waits one frame, so progress is logged once per frame while the task is
        /// pending.
        /// </summary>
        IEnumerator WaitTask(IDownloadTask task)
        {
            while (task.Status == TaskStatus.TS_PENDING)
            {
                Log("task:{0}, progress={1}", task.FullUrl, task.Progress);
                yield return 1;
            }
            Log("task:{0} done", task.FullUrl);

            // An error is logged and ends the coroutine, so the file name is logged only for a
            // download that succeeded.
            if (task.HasError)
            {
                LogError("task {0} error:{1}", task.FullUrl, task.Message);
                yield break;
            }

            string fileName = Path.GetFileName(task.FullUrl);
            // Takes the last URL segment. For example, ".../files/a/b.zip" gives "b.zip".
            Log("Path.GetFileName()={0}", Path.GetFileName(task.FullUrl));
        }

        /// <summary>
        /// Takes ITask, so it can watch an IMultiDownloadTask. Any final status other than
        /// TS_FINISHED is logged as a failure together with its message.
        /// </summary>
        IEnumerator WaitTasks(ITask task)
        {
            while (task.Status == TaskStatus.TS_PENDING)
            {
                Log("taskList: progress={0}", task.Progress);
                yield return 1;
            }

            Log("taskList: done");

            if (task.Status != TaskStatus.TS_FINISHED)
            {
                Log("taskList错误:{0}", task.Message);
            }
        }
    }
}
