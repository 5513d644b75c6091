/*
 * Queues file downloads and runs them as Unity WWW coroutines. The Download overloads only append
 * SingleTask objects to m_queue. DownloaderThread's onUpdate calls DoUpdate, which moves queued
 * tasks into m_runningTasks while fewer than MaxTaskCount are running and starts their coroutines.
 * Each coroutine polls progress and retries on WWW errors, then hands the bytes to Loom.RunAsync
 * for checksum and write, coming back through Loom.RunOnMainThread for success or failure.
 * Finished, failed and aborted tasks move to m_history, trimmed to HistoryCount, while a MultiTask
 * groups SingleTasks, averages their progress and fails on its first failed child.
 */
namespace SolroRel.Core
{
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using SolroRel.Downloader;
	using SolroRel.Downloader.Model;
	using Cyvezo.Common;
	using UnityEngine;

	/// <summary>
	/// 下载器，unity的实现
	/// </summary>
	public class Downloader : Singleton<Downloader>, IDownloader
	{
		/// <summary>
		/// Appended to Application.temporaryCachePath in the static constructor; both slashes end
		/// up in s_defaultSaveDirectory.
		/// </summary>
		private const string DEFAULT_SAVE_DIRECTORYNAME = "/downloads/";
		/// <summary>
		/// Retries allowed after the first attempt: with 3, a failing download is attempted up to 4
		/// times before TaskFailed.
		/// </summary>
		private const int DEFAULT_RETRY_COUNT = 3;
		private const float DEFAULT_REFRESH_INTERVAL = 0.1f;

		private static string s_defaultSaveDirectory;

		/// <summary>
		/// Attached to the _DOWNLOADER_ GameObject in OnInit; its onUpdate is the only shown caller
		/// of DoUpdate, so without it queued tasks never start.
		/// </summary>
		public class DownloaderThread : MonoAbstract
		{
			protected override void onUpdate ()
			{
				base.onUpdate ();
				Downloader.Instance.DoUpdate ();
			}
		}

		private DownloaderThread m_thread;

		private int m_maxTaskCount;
		private int m_historyCount;

		/// <summary>
		/// Tasks whose coroutine has been started, counted against m_maxTaskCount; a task stays
		/// here across retries.
		/// </summary>
		private List<SingleTask> m_runningTasks;
		/// <summary>
		/// Pending tasks in FIFO order; DoUpdate always takes index 0.
		/// </summary>
		private List<SingleTask> m_queue;
		/// <summary>
		/// Completed, failed or aborted tasks, oldest first, trimmed from the front.
		/// </summary>
		private List<SingleTask> m_history;

		private float m_refreshProgressInterval;

		private Downloader ()
		{
			this.m_maxTaskCount = 5;
			this.m_historyCount = 5;

			this.m_runningTasks = new List<SingleTask> ();
			this.m_queue = new List<SingleTask> ();
			this.m_history = new List<SingleTask> ();

			this.m_refreshProgressInterval = DEFAULT_REFRESH_INTERVAL;
		}

		static Downloader ()
		{
			s_defaultSaveDirectory = UnityEngine.Application.temporaryCachePath + DEFAULT_SAVE_DIRECTORYNAME;
		}

		/// <summary>
		/// Interface form: version 0 and tryUseCache false, so the file is fetched with a plain WWW
		/// request.
		/// </summary>
		ITask IDownloader.Download (string uri, string md5, string pathToSave)
		{
			return this.Download (uri, 0, md5, pathToSave);
		}

		ITask IDownloader.Download (MultiTaskParam multiTaskParam)
		{
			return this.Download (multiTaskParam);
		}

		public static string DefaultSaveDirectory
		{
			get { return s_defaultSaveDirectory; }
		}

		/// <summary>
		/// Creates a _DOWNLOADER_ GameObject kept across scene loads, adds DownloaderThread to it
		/// and passes that component to SetMono.
		/// </summary>
		protected override void OnInit ()
		{
			base.OnInit ();

			var go = new GameObject ("_DOWNLOADER_");
			go.transform.localPosition = new Vector3 (-1000f, -1000f, 1000f);
			GameObject.DontDestroyOnLoad (go);
			this.m_thread = go.AddComponent<DownloaderThread> ();

			this.SetMono (this.m_thread);
		}

		private IChecksum _checksumInterface = null;

		/// <summary>
		/// Any param that is not an IChecksum, null included, falls back to MD5Checksum; WriteFile
		/// uses whichever is stored.
		/// </summary>
		protected override void OnInit (object param)
		{
			base.OnInit (param);

			this._checksumInterface = param as IChecksum;

			if (this._checksumInterface == null)
				this._checksumInterface = new MD5Checksum ();
		}

		protected override void OnUnInit ()
		{
			base.OnUnInit ();
		}

		/// <summary>
		/// Running and queued tasks are disposed, which stops their coroutines and WWW objects
		/// through SingleTask._dispose; tasks in history were already cleaned up when they got
		/// there, so that list is only cleared.
		/// </summary>
		protected override void OnDestroyInstance ()
		{
			if (this.m_runningTasks != null)
			{
				foreach (var task in this.m_runningTasks)
				{
					task.Dispose ();
				}
				this.m_runningTasks.Clear ();
				this.m_runningTasks = null;
			}

			if (this.m_queue != null)
			{
				foreach (var task in this.m_queue)
				{
					task.Dispose ();
				}
				this.m_queue.Clear ();
				this.m_queue = null;
			}

			if (this.m_history != null)
			{
				this.m_history.Clear ();
				this.m_history = null;
			}

			if (this.m_thread != null)
			{
				GameObject.Destroy (this.m_thread.gameObject);
				this.m_thread = null;
			}

			base.OnDestroyInstance ();
		}

		/// <summary>
		/// 下载队列的更新频率
		/// </summary>
		/// <value>The refresh progress interval.</value>
		public float RefreshProgressInterval
		{
			get { return this.m_refreshProgressInterval; }
			// Negative values reset to 0.1 seconds; e.g. -1 becomes 0.1, while 0 is accepted as
			// is.
			set
			{
				this.m_refreshProgressInterval = value;
				if (this.m_refreshProgressInterval < 0f)
					this.m_refreshProgressInterval = DEFAULT_REFRESH_INTERVAL;
			}
		}

		/// <summary>
		/// 最大同时下载数
		/// </summary>
		public int MaxTaskCount
		{
			// Checked only in DoUpdate before starting another task, so lowering it leaves tasks
			// already running alone.
			get { return this.m_maxTaskCount; }
			set { m_maxTaskCount = value; }
		}

		/// <summary>
		/// 下载队列存放最大数量
		/// </summary>
		/// <value>The history count.</value>
		public int HistoryCount
		{
			// Checked only after each add, which removes a single oldest entry, so lowering it
			// shrinks m_history by one per later finished task.
			get { return this.m_historyCount; }
			set { this.m_historyCount = value; }
		}

		/// <summary>
		/// 下载一个指定路径的文件
		/// </summary>
		public IDownloadTask Download (string fullPath, int version)
		{
			return this.Download (fullPath, version, null, null);
		}

		public IDownloadTask Download (string fullPath, int version, string checksum)
		{
			return this.Download (fullPath, version, checksum, null);
		}

		/// <summary>
		/// 下载一个指定路径的文件,并指定一个地址保存
		/// </summary>
		public IDownloadTask Download (string fullPath, int version, string checksum, string pathToSave)
		{
			return this.Download (fullPath, version, checksum, pathToSave, false);
		}

		/// <summary>
		/// Builds the task at once, which creates the save directory, and only queues it; nothing
		/// downloads until DoUpdate picks it up.
		/// </summary>
		public IDownloadTask Download (string fullPath, int version, string checksum, string pathToSave, bool tryUseCache)
		{
			var task = new SingleTask (fullPath, version, checksum, pathToSave, tryUseCache);
			this.m_queue.Add (task);
			return task;
		}

		public IMultiDownloadTask Download (MultiTaskParam param)
		{
			var multiTask = new MultiTask ();

			this.Log ("发起一个文件列表的下载任务，文件总数{0}个", param.tasks.Count);
			foreach (TaskParam task in param.tasks)
			{
				// Overwrites retryCount and tryUseCache on the caller's own TaskParam objects, so
				// the group settings win over per-file values.
				task.retryCount = param.retryCount;
				task.tryUseCache = param.tryUseCache;
				SingleTask t = new SingleTask (task, multiTask);
				multiTask.Add (t);
				m_queue.Add (t);
			}
			// An empty list succeeds immediately; otherwise children are queued one by one and
			// share MaxTaskCount with every other download.
			if (param.tasks.Count == 0)
				multiTask.Success (null);
			return multiTask;
		}

		private void DoUpdate ()
		{
			// Starts at most one task per call; e.g. with 5 allowed and 10 queued, it takes five
			// update calls to fill the running slots.
			if (this.m_runningTasks.Count < this.m_maxTaskCount && this.m_queue.Count > 0)
			{
				var task = this.m_queue[0];
				this.m_queue.RemoveAt (0);
				this.m_runningTasks.Add (task);

				StartTask (task);
			}
		}

		private void StartTask (SingleTask task)
		{
			// A non-pending task is dropped from m_runningTasks without a coroutine and without
			// entering m_history.
			if (task.Status != TaskStatus.TS_PENDING)
			{
				this.LogError ("开始下载任务错误：该任务不是TS_PENDING状态,path={0}", task.FullUrl);
				this.m_runningTasks.Remove (task);
				return;
			}

			var coroutine = this.StartCoroutine (this.StartTaskCoroutine (task));

			task.coroutine = coroutine;
		}

		/// <summary>
		/// The task keeps its place in m_runningTasks; Retry raises the count and disposes the old
		/// WWW before a fresh coroutine starts.
		/// </summary>
		private void RetryTask (SingleTask task)
		{
			task.Retry ();

			var coroutine = this.StartCoroutine (this.StartTaskCoroutine (task));

			task.coroutine = coroutine;
		}

		/// <summary>
		/// Used on abort: the task may still be queued, so the queue is searched when it was not
		/// running; either way it lands in m_history.
		/// </summary>
		private void RemoveTask (SingleTask task)
		{
			if (!this.m_runningTasks.Remove (task))
			{
				this.m_queue.Remove (task);
			}

			this.m_history.Add (task);

			if (this.m_history.Count > this.m_historyCount)
			{
				this.m_history.RemoveAt (0);
			}
		}

		private void OnTaskFinish (SingleTask task)
		{
			this.m_runningTasks.Remove (task);
			this.m_history.Add (task);

			if (this.m_history.Count > this.m_historyCount)
			{
				this.m_history.RemoveAt (0);
			}
		}

		private IEnumerator StartTaskCoroutine (SingleTask task)
		{
			this.Log ("从任务列表中开启一个下载任务:{0}", task.FullUrl);

			WWW www;

			// LoadFromCacheOrDownload uses Version as the cache version, so a changed version
			// forces a fresh download; plain WWW always downloads.
			if (task.TryUseCache)
				www = WWW.LoadFromCacheOrDownload (task.FullUrl, task.Version);
			else
				www = new WWW (task.FullUrl);

			task.www = www;

			// Exits when the request is done or the task's status leaves TS_PENDING; each poll
			// also pushes progress to the owning MultiTask.
			while (task.Status == TaskStatus.TS_PENDING && !www.isDone)
			{
				task.Progress = www.progress;

				if (task.BelongTo != null)
					task.BelongTo.RefreshProgress ();


				yield return new WaitForSeconds (this.m_refreshProgressInterval);
			}

			if (task.Status != TaskStatus.TS_PENDING)
			{

				yield break;
			}

			//若出现错误
			if (!string.IsNullOrEmpty (www.error))
			{
				this.LogError ("下载任务失败：path={0},error={1}", task.FullUrl, www.error);
				task.Progress = 0f;

				// The logged number is RetryCount + 1 because Retry increments the count
				// afterwards, e.g. the first retry logs 1.
				if (task.CanRetry)
				{
					this.Log ("下载任务准备重试'{0}次'：path={1}", task.RetryCount + 1, task.FullUrl);

					this.RetryTask (task);
					yield break;
				}
				else
				{
					this.Log ("下载任务失败:超过重试次数，任务失败,path={0}", task.FullUrl);

					this.TaskFailed (task, www.error);
					yield break;
				}
			}

			this.Log ("下载完毕，开始检查文件并写入:path={0}", task.FullUrl);

			// Read here, before Loom.RunAsync, so the lambda needs only the byte array and not the
			// WWW object.
			byte[] bytes = www.bytes;

			Loom.RunAsync (() =>
			{
				try
				{
					// A checksum mismatch or IO error goes straight to TaskFailed; unlike WWW
					// errors, it is never retried.
					this.WriteFile (bytes, task.SavedFilePath, task.ChecksumValue);
				}
				catch (System.Exception ex)
				{
					Loom.RunOnMainThread (() =>
					{
						this.LogError ("下载任务失败：校验或写入文件失败,path={0},ex={1}", task.FullUrl, ex.ToString ());
						this.TaskFailed (task, "文件校验或写入错误");
					});

					return;
				}

				Loom.RunOnMainThread (() =>
				{
					this.Log ("文件下载成功：path={0}", task.FullUrl);
					// The task succeeds first, then its MultiTask counts it and may succeed, and
					// only then FinallyTaskCoroutine disposes it, which clears BelongTo.
					task.Success (null);

					if (task.BelongTo != null)
					{
						task.BelongTo.Finish (task);
					}

					this.FinallyTaskCoroutine (task);
				});
			});
		}

		private void WriteFile (byte[] bytes, string path, string checksum)
		{
			// A null or empty checksum skips verification; otherwise the computed string must
			// match exactly, case included, because string.Equals is ordinal.
			if (!string.IsNullOrEmpty (checksum))
			{
				var downloadMd5 = this._checksumInterface.Get (bytes);

				if (!string.Equals (downloadMd5, checksum))
				{
					throw new System.Exception (string.Format ("文件校验错误,checksum不符合,source={0},downloaded={1}", checksum, downloadMd5));
				}
			}

			System.IO.File.WriteAllBytes (path, bytes);
		}

		private void FinallyTaskCoroutine (SingleTask task)
		{
			//任务完成。dispose
			task.Dispose ();

			this.OnTaskFinish (task);
		}

		private void TaskFailed (SingleTask task, string error)
		{
			// Only the first failing child fails the group, since HasError guards repeats, and it
			// aborts every task still in the group's running list, this one included because it
			// never reached Finish.
			task.Fail (1, error);

			if (task.BelongTo != null && !task.BelongTo.HasError)
			{
				task.BelongTo.Fail (1, string.Format ("文件集合的下载任务失败，其中文件{0}，失败，其error={1}", task.FullUrl, error));
				task.BelongTo.AbortAllTasks ();
			}

			this.FinallyTaskCoroutine (task);
		}

		/// <summary>
		/// 单任务
		/// </summary>
		private class SingleTask : AsyncTask, IDownloadTask
		{
			private string _fullUrl;

			private int _version;

			private WWW _www;

			private string _checksum;

			private Coroutine _coroutine;

		
			private string _savedFilePath;

			private MultiTask _belongTo;

			/// <summary>
			/// Retries used so far; starts at 0 and is raised only by Retry.
			/// </summary>
			private int _retryCount;
			
			public SingleTask (string fullPath) : this (fullPath, 0, null, null, false)
			{

			}

			public SingleTask (string url, int version) : this (url, version, null, null, false)
			{

			}

			public SingleTask (string url, int version, string checksum) : this (url, version, checksum, null, false)
			{

			}

			/// <summary>
			/// Defaults to DEFAULT_RETRY_COUNT; the TaskParam constructor replaces it with
			/// taskParam.retryCount.
			/// </summary>
			private int _maxRetryCount = DEFAULT_RETRY_COUNT;

			public SingleTask (string url, int version, string checksum, string pathToSave, bool tryUseCache)
			{
				this._fullUrl = url;
				this._version = version;
				this._checksum = checksum;

				// An empty path means the shared default directory; any other path goes to
				// PathUtils.CreatePath first.
				if (string.IsNullOrEmpty (pathToSave))
				{
					pathToSave = s_defaultSaveDirectory;
					Directory.CreateDirectory (s_defaultSaveDirectory);
				}
				else
				{
					SolroRel.Utils.PathUtils.CreatePath (pathToSave);
				}

				// For a directory, the URL's last segment becomes the file name, e.g. a URL ending
				// in /a/b.png with the default directory saves to downloads/b.png under
				// temporaryCachePath.
				if (SolroRel.Utils.PathUtils.IsDirectory (pathToSave))
				{
					pathToSave = Path.Combine (pathToSave, Path.GetFileName (url));
					s_Instance.LogDebug ("下载任务的保存地址是一个目录，现取下载地址的文件名与其结合，结果=" + pathToSave);
				}

				this._savedFilePath = pathToSave;
				this.TryUseCache = tryUseCache;

				this._maxRetryCount = DEFAULT_RETRY_COUNT;
			}

			public SingleTask (TaskParam taskParam) : this (taskParam, null)
			{

			}

			/// <summary>
			/// Resolves the path the same way as the other full constructor, but also records the
			/// owning MultiTask and takes its retry limit from taskParam.
			/// </summary>
			public SingleTask (TaskParam taskParam, MultiTask belongTo)
			{
				this._fullUrl = taskParam.url;
				this._version = taskParam.version;
				this._checksum = taskParam.checksum;
				this._savedFilePath = taskParam.pathToSave;

				this.TryUseCache = taskParam.tryUseCache;
				this._belongTo = belongTo;

				if (string.IsNullOrEmpty (this._savedFilePath))
				{
					this._savedFilePath = s_defaultSaveDirectory;
					Directory.CreateDirectory (s_defaultSaveDirectory);
				}
				else
				{
					SolroRel.Utils.PathUtils.CreatePath (this._savedFilePath);
				}

				if (SolroRel.Utils.PathUtils.IsDirectory (this._savedFilePath))
				{
					this._savedFilePath = Path.Combine (this._savedFilePath, Path.GetFileName (this._fullUrl));
					s_Instance.LogDebug ("下载任务的保存地址是一个目录，现取下载地址的文件名与其结合，结果=" + this._savedFilePath);
				}

				this._maxRetryCount = taskParam.retryCount;
			}

			public string ChecksumValue
			{
				get { return _checksum; }
			}

			public MultiTask BelongTo
			{
				get { return _belongTo; }
			}

			public bool TryUseCache
			{
				get;
				private set;
			}

			public string FullUrl
			{
				get { return this._fullUrl; }
			}

			public int Version
			{
				get { return this._version; }
			}

			public string SavedFilePath
			{
				get { return this._savedFilePath; }
			}

			public int RetryCount
			{
				get { return _retryCount; }
			}

			public int MaxRetryCount
			{
				get { return _maxRetryCount; }
			}

			public bool CanRetry
			{
				// With a limit of 3, RetryCount 0, 1 and 2 allow a retry and 3 does not.
				get { return this._retryCount < this._maxRetryCount; }
			}

			public WWW www
			{
				get { return this._www; }
				set { this._www = value; }
			}

			public Coroutine coroutine
			{
				get { return this._coroutine; }
				set { this._coroutine = value; }
			}

			public void Retry ()
			{
				this._retryCount++;
				this.coroutine = null;

				if (this._www != null)
				{
					this._www.Dispose ();
					this._www = null;
				}
			}

			/// <summary>
			/// The list removal and cleanup are posted through MainThread.Instance.Invoke rather
			/// than run inline, and removal sends the task to m_history.
			/// </summary>
			protected override void OnAbort ()
			{
				base.OnAbort ();

				MainThread.Instance.Invoke (() =>
				{
					s_Instance.Log ("单任务abort:path={0}", _fullUrl);

					if (s_Instance != null)
						s_Instance.RemoveTask (this);

					this._dispose ();
				});
			}

			protected override void OnDispose ()
			{
				base.OnDispose ();

				MainThread.Instance.Invoke (() =>
				{
					this._dispose ();
				});
			}

			/// <summary>
			/// Fields are nulled after use, so a second call stops and disposes nothing; it also
			/// detaches the task from its MultiTask.
			/// </summary>
			private void _dispose ()
			{
				if (this._coroutine != null)
				{
					if (s_Instance != null)
						s_Instance.StopCoroutine (this._coroutine);
					this._coroutine = null;
				}

				if (this._www != null)
				{
					this._www.Dispose ();
					this._www = null;
				}

				this._belongTo = null;
			}
		}

		/// <summary>
		/// 全部文件下载完成才算完成的下载
		/// </summary>
		private class MultiTask : AsyncTask, IMultiDownloadTask
		{
			/// <summary>
			/// _list holds every child, _runningList the unfinished ones and _finishedList the
			/// finished ones; a failed child stays in _runningList.
			/// </summary>
			private List<SingleTask> _list = new List<SingleTask> ();
			private List<SingleTask> _finishedList = new List<SingleTask> ();
			private List<SingleTask> _runningList = new List<SingleTask> ();

			public MultiTask ()
			{
			}

			public void Add (SingleTask task)
			{
				this._list.Add (task);
				this._runningList.Add (task);
			}

			public bool Contains (SingleTask task)
			{
				return this._list.Contains (task);
			}

			/// <summary>
			/// Tasks outside this group are ignored; the last running child to finish makes the
			/// whole group succeed.
			/// </summary>
			public void Finish (SingleTask task)
			{
				if (!this.Contains (task))
				{
					return;
				}

				this._finishedList.Add (task);
				this._runningList.Remove (task);

				if (this._runningList.Count == 0)
				{
					this.Success (null);
				}
				else
				{
					this.RefreshProgress ();
				}
			}

			/// <summary>
			/// Each child weighs 1/count: e.g. 4 children, 1 finished and the rest at 0.5, 0.5 and
			/// 0 gives 0.25 + 0.125 + 0.125 + 0 = 0.5.
			/// </summary>
			public void RefreshProgress ()
			{
				float cap = 1f / (this._list.Count * 1f);

				float tmp = this._finishedList.Count * cap;

				for (int i = 0; i < this._runningList.Count; i++)
				{
					var t = this._runningList[i];

					tmp += cap * t.Progress;
				}

				this.Progress = tmp;
			}

			public void AbortAllTasks ()
			{
				for (int i = 0; i < this._runningList.Count; i++)
				{
					var t = this._runningList[i];
					t.Abort ();
				}
			}

			/// <summary>
			/// Aborting the group also aborts each unfinished child.
			/// </summary>
			protected override void OnAbort ()
			{
				base.OnAbort ();

				for (int i = 0; i < this._runningList.Count; i++)
				{
					var t = this._runningList[i];
					t.Abort ();
				}
			}

			/// <summary>
			/// Disposes every child, finished or not, then drops the lists, so the group cannot be
			/// used afterwards.
			/// </summary>
			protected override void OnDispose ()
			{
				foreach (var task in this._list)
				{
					task.Dispose ();
				}
				this._list.Clear ();
				this._list = null;

				this._finishedList.Clear ();
				this._finishedList = null;

				this._runningList.Clear ();
				this._runningList = null;

				base.OnDispose ();
			}
		}
	}
}
