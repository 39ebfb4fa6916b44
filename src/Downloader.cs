/*
 * Runs WWW downloads through one persistent executor that limits how many requests of each tag run
 * at once. AddTask starts a coroutine that either opens a WWW and records it in taskDic, or queues
 * the task by tag when the tag is at LIMIT. Update reports progress for unfinished loaders each
 * frame. When a request ends, its coroutine reports completion, frees the slot and starts the next
 * queued, uncancelled task of that tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary> WWW Task连接池 </summary>
public class WWWExecutor : MonoBehaviour {
    static WWWExecutor _instance;
    /// <summary>
    /// Creating the GameObject is enough to set _instance, because Unity runs Awake inside
    /// AddComponent for an active object, and Awake assigns the field.
    /// </summary>
    public static WWWExecutor Instance {
        get {
            if (_instance == null) {
                var go = new GameObject("WWWDownloader");
                go.AddComponent<WWWExecutor>();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Per-tag cap on concurrent requests; with 20 running under one tag, the 21st is queued until
    /// one of them finishes.
    /// </summary>
    const int LIMIT = 20;

    /// <summary>
    /// Only tasks whose WWW is in flight live here; queued tasks sit in pendingTasks, and lookups
    /// go through the task's Equals and GetHashCode.
    /// </summary>
    Dictionary<Task, WWW> taskDic = new Dictionary<Task, WWW>();
    Dictionary<string, int> currentCounts = new Dictionary<string, int>();
    Dictionary<string, Queue<Task>> pendingTasks = new Dictionary<string, Queue<Task>>();

    public interface Task {
        bool isCancelled { get; set; }
        string url { get; }
        string tag { get; }

        /// <summary> 进度改变回调 </summary>
        void OnProgressChange(float progress);
        /// <summary> 任务完成回调 </summary>
        void OnTaskComplete(WWW www);
    }

    void Awake() {
        _instance = this;
        DontDestroyOnLoad(this);
    }

    void Update() {
        // 通知下载进度改变
        if (taskDic.Count > 0) {
            foreach (var item in taskDic) {
                WWW loader = item.Value;
                Task task = item.Key;
                if (!loader.isDone) {
                    task.OnProgressChange(loader.progress);
                }
            }
        }
    }

    // 添加任务
    public void AddTask(Task task) {
        // A task equal to one already in flight is dropped; for DownloadTask equality is by url,
        // so a second request for a running url is ignored.
        if (!taskDic.ContainsKey(task)) {
            Debug.Log(">>>添加下载任务");
            StartCoroutine(TaskCoroutine(task));
        } else {
            Debug.Log(">>>已有下载任务");
        }
    }

    //中断下载请求
    public void CancelTask(Task task) {
        // Setting the flag first also covers tasks still waiting in the queue, which are skipped
        // when dequeued.
        task.isCancelled = true;
        if (taskDic.ContainsKey(task)) {
            WWW loader = taskDic[task];
            // Disposing aborts the request; because the flag is set, the coroutine skips
            // completion work afterwards and only releases its slot.
            loader.Dispose();//取消下载连接
            taskDic.Remove(task);
        }
    }

    int GetCurrentCount(string tag) {
        int count = 0;
        currentCounts.TryGetValue(tag, out count);
        return count;
    }

    void SetCurrentCount(string tag, int count) {
        currentCounts[tag] = count;
    }

    void AddPendingTask(Task task) {
        Queue<Task> queue = null;
        if (!pendingTasks.TryGetValue(task.tag, out queue)) {
            queue = new Queue<Task>();
            pendingTasks[task.tag] = queue;
        }
        queue.Enqueue(task);
    }

    Task PopPendingTask(string tag) {
        Queue<Task> queue = null;
        if (pendingTasks.TryGetValue(tag, out queue) && queue.Count > 0) {
            return queue.Dequeue();
        }
        return null;
    }

    // 任务协程 -- 限制最大连接数
    IEnumerator TaskCoroutine(Task task) {
        Int32 currentCount = GetCurrentCount(task.tag);
        // The slot is taken before the first yield, so later AddTask calls in the same frame
        // already see the raised count.
        if (currentCount < LIMIT) {
            SetCurrentCount(task.tag, currentCount + 1);
            WWW www = new WWW(task.url);
            taskDic.Add(task, www);
            yield return www;
            // A cancelled task's loader was already disposed and removed by CancelTask; only its
            // slot is given back.
            if (!task.isCancelled) {
                Debug.Log("www.isDone = " + www.isDone + " bytes length= " + www.bytes.Length + " error = " + www.error);
                if (www.isDone) {
                    task.OnTaskComplete(www);
                }
                taskDic.Remove(task);
                www.Dispose();
            }
            // The count is read again because other coroutines of the same tag may have changed it
            // while this one waited.
            currentCount = GetCurrentCount(task.tag);
            SetCurrentCount(task.tag, currentCount - 1);
            // At most one replacement starts, since one slot was freed; cancelled tasks are
            // discarded until an uncancelled one or an empty queue is found, and the new coroutine
            // re-checks the limit itself.
            while (true) {
                Task newTask = PopPendingTask(task.tag);
                if (newTask == null) {
                    break;
                } else {
                    if (!newTask.isCancelled) {
                        StartCoroutine(TaskCoroutine(newTask));
                        break;
                    }
                }
            }
        } else {
            // While queued the task is not in taskDic, so Update sends it no progress and
            // CancelTask can only mark it.
            AddPendingTask(task);
        }
    }
}

/// <summary> 下载任务 </summary>
public class DownloadTask : WWWExecutor.Task {
    /// <summary>
    /// Tasks whose file was saved; Contains matches them by url through the overridden Equals.
    /// </summary>
    static List<DownloadTask> existUrls=new List<DownloadTask>();
    protected string mUrl;
    protected string mSavePath;
    protected Action<float> progressAction;
    protected Action<Int32, string> taskCompleteAction;
    bool _isCancelled;

    public DownloadTask(string url, string savePath, Action<float> progressAction = null, Action<Int32, string> taskCompleteAction = null) {
        mUrl = url;
        mSavePath = savePath;
        this.progressAction = progressAction;
        this.taskCompleteAction = taskCompleteAction;
    }

    //--------------------------------------------------实现WWWExecutor.Task所需实现的方法
    public string tag {
        // Every DownloadTask shares this one tag, so all of them share a single 20-slot limit and
        // queue.
        get { return "DownloadTask"; }
    }
    public string url {
        get { return mUrl; }
    }
    public bool isCancelled {
        get { return _isCancelled; }
        set { _isCancelled = value; }
    }

    /// <summary> 进度改变回调 </summary>
    public void OnProgressChange(float progress) {
        if (progressAction != null) {
            progressAction(progress);
        }
    }
    /// <summary> 任务完成回调 </summary>
    public void OnTaskComplete(WWW loader) {
        // Only a response code equal to the success constant leads to a file write; the completion
        // callback runs in every case with the code and the loader's error.
        Int32 responseCode = WWWUtils.GetResponseCode(loader);
        if (responseCode == WWWUtils.RESPONSE_CODE_SUCCESS) {
            byte[] bytes = loader.bytes;
            if (string.IsNullOrEmpty(mSavePath)) {
                Debug.Log(loader.url + "\nError: savePath is empty");
            } else if (bytes.Length == 0) {
                Debug.Log(loader.url + "\nError: bytes length = 0");
            } else {
                // Missing parent directories are created so WriteAllBytes can write to a new path.
                string dir = Path.GetDirectoryName(mSavePath);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                File.WriteAllBytes(mSavePath, bytes);
                //添加至已存在表
				existUrls.Add(this);
            }
        }
        if (taskCompleteAction != null) {
            taskCompleteAction(responseCode, loader.error);
        }
    }
    /// <summary> 开始下载 </summary>
    public Boolean Start() {
        // A url already saved by an earlier task is refused with false; otherwise the task goes to
        // the executor, which still ignores it if that url is in flight.
        if (existUrls.Contains (this)) {
			Debug.Log ("DownloadTask is faile : url = " + mUrl + " is exist");
			return false;
		} else {
			Debug.Log ("DownloadTask is start : url = " + mUrl + " \nsavePath = " + mSavePath);

			WWWExecutor.Instance.AddTask (this);
			return true;
		}
    }

    //--------------------------------------------------比较规则
    public override bool Equals (object obj) {
        if (obj is WWWExecutor.Task) {
            WWWExecutor.Task task = (WWWExecutor.Task)obj;
            // Equality rests on hash codes alone; for DownloadTask that is the hash of its url.
            return GetHashCode () == task.GetHashCode ();
        }
        return false;
    }

    public override int GetHashCode () {
        return url.GetHashCode ();
    }
}
