/*
 * A MonoBehaviour singleton that fetches named configs and their files and stores them under
 * persistent storage in RemoteConfigs/<configName>. GetConfigOnlineOrFromCacheAsync queues a
 * worker, which queues a call into an Android Java class on the main-thread queue.
 * OnConfigRetrieveSuccess takes a "name,content" string, saves it, and raises configLoadedEvent.
 * CheckFilesAsync hashes local files on a worker and hands back the indices that do not match.
 * DownloadFilesAsync downloads each URL in a coroutine, writes the files on pool threads, and
 * reports failed indices once every file is accounted for. The path helpers depend on
 * persistentDataPath, which is set in Awake.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 远程配置助手，负责从服务器下载、缓存和管理远程配置文件
/// </summary>
public class RemoteConfigHelper : MonoBehaviour
{
    /// <summary>
    /// 配置文件存储目录名称
    /// </summary>
    public const string DIR_NAME = "RemoteConfigs";

    /// <summary>
    /// 单例实例
    /// </summary>
    private static RemoteConfigHelper sInstance;
    
    /// <summary>
    /// 应用程序持久化数据路径（线程安全的静态变量）
    /// </summary>
    private static volatile string persistentDataPath = null;

    /// <summary>
    /// 获取远程配置助手单例实例，如不存在则自动创建
    /// </summary>
    public static RemoteConfigHelper Instance
    {
        get
        {
            // AddComponent runs Awake at once, and Awake assigns sInstance, so the getter does not
            // return null after creating the object.
            if (sInstance == null)
            {
                GameObject go = new GameObject("RemoteConfigHelper");
                go.AddComponent<RemoteConfigHelper>();
            }
            return sInstance;
        }
    }

    /// <summary>
    /// 配置加载完成回调委托
    /// </summary>
    /// <param name="configName">配置名称</param>
    /// <param name="configContent">配置内容</param>
    public delegate void OnConfigLoaded(string configName, string configContent);

    /// <summary>
    /// 配置加载完成事件
    /// </summary>
    public event OnConfigLoaded configLoadedEvent;

    /// <summary>
    /// 初始化时调用，设置单例实例并初始化存储目录
    /// </summary>
    void Awake()
    {
        // Each new instance overwrites the static reference, so the latest Awake wins.
        sInstance = this;
        // Keeps the helper alive across scene loads, so pending coroutines and events survive
        // them.
        DontDestroyOnLoad(this);

        // The path is worked out once and held in a static volatile field, so worker threads can
        // build paths without calling Unity APIs.
        if (persistentDataPath == null)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                // On Android the activity's getFilesDir() directory is used instead of
                // Application.persistentDataPath.
                persistentDataPath = jo.Call<AndroidJavaObject>("getFilesDir").Call<string>("getPath");
            }
            else
            {
                persistentDataPath = Application.persistentDataPath;
            }
        }

        // 创建目录
        string dir = Path.Combine(persistentDataPath, DIR_NAME);
        // Directory.CreateDirectory also creates any missing parent folders.
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
            Debug.Log("create dir");
        }
    }

    /// <summary>
    /// 调试模式下从本地服务获取配置（仅用于开发调试）
    /// </summary>
    /// <param name="name">配置名称</param>
    /// <returns>协程枚举器</returns>
    private IEnumerator GetConfigOnlineDebug(string name)
    {
        // The environment variable overrides the base address; the config name plus ".json" is
        // appended to it.
        WWW www = new WWW((Environment.GetEnvironmentVariable("SOLITAIRE_CONFIG_URL") ?? "http://localhost:9001/") + name + ".json");
        yield return www;
        // Only a successful request is passed on; errors end the coroutine without a callback.
        if (string.IsNullOrEmpty(www.error))
        {
            OnConfigRetrieveSuccess(name + "," + www.text);
        }
    }

    /// <summary>
    /// 在线获取指定名称的配置（内部实现）
    /// </summary>
    /// <param name="name">配置名称</param>
    private void GetConfigOnlineInWorker(string name)
    {
        Debug.Log("GetConfigOnline:" + name);
        // The Java call is made from the main-thread queue rather than from the pool worker that
        // calls this method.
        MainThreadHandler.Instance.Enqueue(() =>
        {
            Debug.Log("Get config = " + name);
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass configMgr = new AndroidJavaClass("com.jalmedex.card.remote_configs.RemoteConfigManager");
            // Starts the request in Java; nothing is returned here, and the result comes back
            // separately.
            configMgr.CallStatic("getConfiguration", jo, name);
            return;
        });
    }

    /// <summary>
    /// 配置获取成功回调
    /// </summary>
    /// <param name="config">配置数据（格式：配置名,配置内容）</param>
    private void OnConfigRetrieveSuccess(string config)
    {
        Debug.Log("OnConfigRetrieveSuccess:\n" + config);
        if (config != null)
        {
            // Splits at the first comma only, so the content may contain commas but the name may
            // not. "activity,{...}" gives "activity" and "{...}". With no comma pos is -1, and
            // Substring throws.
            int pos = config.IndexOf(',');
            string configName = config.Substring(0, pos);
            string configContent = config.Substring(pos + 1);

            // The config is stored inside its own folder under its own name, as
            // RemoteConfigs/activity/activity.
            string filePath = GetFilesPersistentPath(configName, configName);

            // A plain file at the folder's path is deleted so that the folder can be created
            // there.
            if (File.Exists(GetConfigPersistentPath(configName)))
            {
                File.Delete(GetConfigPersistentPath(configName));
            }
            if (!Directory.Exists(GetConfigPersistentPath(configName)))
            {
                Directory.CreateDirectory(GetConfigPersistentPath(configName));
            }
            // The write runs on a pool thread, and listeners are called below without waiting for
            // it; they get the content from memory.
            ThreadPool.QueueUserWorkItem((a) =>
            {
                File.WriteAllText(filePath, configContent);
            });

            OnConfigLoadedImpl(configName, configContent);
        }
    }

    /// <summary>
    /// 触发配置加载完成事件
    /// </summary>
    /// <param name="configName">配置名称</param>
    /// <param name="configContent">配置内容</param>
    private void OnConfigLoadedImpl(string configName, string configContent)
    {
        Debug.Log("OnConfigLoadedImpl: " + configName);
        if (configLoadedEvent != null)
        {
            configLoadedEvent(configName, configContent);
        }
    }

    /// <summary>
    /// 工作线程中在线获取配置
    /// </summary>
    /// <param name="state">配置名称参数</param>
    private void GetConfigOnlineOrFromCacheInWorker(object state)
    {
        string configName = (string)state;
        Debug.Log("GetConfigOnlineOrFromCache: " + configName);
        string filePath = GetFilesPersistentPath(configName, configName);
        // Goes straight to the online request; the path built above also fails with
        // ArgumentException if the name would leave the config folder.
        GetConfigOnlineInWorker(configName);
    }

    /// <summary>
    /// 获取配置文件持久化存储路径
    /// </summary>
    /// <param name="configName">配置名称</param>
    /// <returns>配置文件的完整路径</returns>
    private static string GetConfigPersistentPath(string configName)
    {
        return Path.Combine(persistentDataPath, Path.Combine(DIR_NAME, configName));
    }

    /// <summary>
    /// 获取配置文件中指定文件的持久化存储路径
    /// </summary>
    /// <param name="configName">配置名称</param>
    /// <param name="fileName">文件名称</param>
    /// <returns>文件的完整持久化路径</returns>
    public static string GetFilesPersistentPath(string configName, string fileName)
    {
        string configDir = GetConfigPersistentPath(configName);
        string filePath = Path.Combine(configDir, fileName);
        // The base ends in exactly one separator, so a sibling such as "activity2" is not taken as
        // inside "activity". A fileName of "../x" resolves outside the folder and throws.
        string basePath = Path.GetFullPath(configDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        if (!Path.GetFullPath(filePath).StartsWith(basePath, StringComparison.Ordinal))
        {
            throw new ArgumentException("File name must stay inside the config folder: " + fileName);
        }
        return filePath;
    }

    /// <summary>
    /// 计算指定文件的MD5校验值
    /// </summary>
    /// <param name="filePath">文件路径</param>
    /// <returns>文件的MD5十六进制字符串</returns>
    public static string GetFileMD5(string filePath)
    {
        MD5CryptoServiceProvider md5CSP = new MD5CryptoServiceProvider();
        FileStream fileStream = new FileStream(filePath, FileMode.Open);
        byte[] md5Array = md5CSP.ComputeHash(fileStream);
        fileStream.Dispose();

        StringBuilder md5Str = new StringBuilder();
        for (int i = 0; i < md5Array.Length; i++)
        {
            // "x2" gives two lowercase hex digits per byte, so the 16-byte hash becomes 32
            // characters. The callers compare with != and are case-sensitive.
            md5Str.Append(md5Array[i].ToString("x2"));
        }

        return md5Str.ToString();
    }

    /// <summary>
    /// 异步获取在线配置或从缓存获取
    /// </summary>
    /// <param name="configName">配置名称</param>
    public void GetConfigOnlineOrFromCacheAsync(string configName)
    {
        // Returns at once; the worker runs later on the thread pool.
        ThreadPool.QueueUserWorkItem(this.GetConfigOnlineOrFromCacheInWorker, configName);
    }

    /// <summary>
    /// 异步检查配置文件的本地缓存是否已过期或不完整
    /// </summary>
    /// <param name="configName">配置名称</param>
    /// <param name="fileNames">文件名称列表</param>
    /// <param name="md5">文件MD5校验值列表</param>
    /// <param name="onFinish">检查完成回调，返回不完整文件的索引数组</param>
    public void CheckFilesAsync(string configName, string[] fileNames, string[] md5, Action<int[]> onFinish)
    {
        Debug.Log("CheckFilesAsync: " + configName);
        ThreadPool.QueueUserWorkItem((a) =>
       {
           List<int> incompleteFiles = new List<int>();
           for (int i = 0; i < fileNames.Length; i++)
           {
               string toCheckingFilePath = GetFilesPersistentPath(configName, fileNames[i]);
               bool exists = File.Exists(toCheckingFilePath);
               // A missing file keeps an empty hash, and the check below reports it as incomplete.
               string realMd5 = string.Empty;
               if (exists)
               {
                   realMd5 = GetFileMD5(toCheckingFilePath);
               }
               Debug.Log("filePath = " + toCheckingFilePath + "\nexists = " + exists + "\nrealMd5 = " + realMd5 + "\nmd5 = " + md5[i]);
               // Reports an index when the file is missing or its hash differs from the expected
               // string in any character, including letter case.
               if (!exists || realMd5 != md5[i])
               {
                   incompleteFiles.Add(i);
               }
           }
           Debug.Log("CheckFilesAsync Done");
           int[] filesArray = incompleteFiles.ToArray();
           // The result is handed to the main-thread queue so that the callback can touch Unity
           // objects.
           MainThreadHandler.Instance.Enqueue(() =>
          {
              onFinish(filesArray);
          });
       });
    }

    /// <summary>
    /// 异步下载配置文件中的指定文件
    /// </summary>
    /// <param name="configName">配置名称</param>
    /// <param name="fileNames">要下载的文件名称列表</param>
    /// <param name="urls">要下载的文件URL列表</param>
    /// <param name="onFinish">下载完成回调，返回下载失败的文件索引数组</param>
    public void DownloadFilesAsync(string configName, string[] fileNames, string[] urls, Action<int[]> onFinish)
    {
        Debug.Log("DownloadFilesAsync:" + configName);
        StartCoroutine(DownloadFilesImpl(configName, fileNames, urls, onFinish));
    }

    /// <summary>
    /// 下载文件的协程实现（内部方法）
    /// </summary>
    /// <param name="configName">配置名称</param>
    /// <param name="fileNames">文件名称列表</param>
    /// <param name="urls">文件URL列表</param>
    /// <param name="onFinish">下载完成回调</param>
    /// <returns>协程枚举器</returns>
    private IEnumerator DownloadFilesImpl(string configName, string[] fileNames, string[] urls, Action<int[]> onFinish)
    {
        // counter counts files that are finished, whether their write is done or their download
        // failed. onFinish runs when it reaches fileNames.Length. Downloads run one after another
        // because each yield waits for the previous one. With empty lists onFinish is never
        // called.
        int counter = 0;
        List<int> rets = new List<int>();
        for (int i = 0; i < urls.Length; i++)
        {
            WWW www = new WWW(urls[i]);
            Debug.Log("start Download file:" + urls[i]);
            yield return www;
            // The bytes are copied out before the check, because www is disposed at the end of
            // this iteration.
            byte[] data = www.bytes;
            if (string.IsNullOrEmpty(www.error))
            {
                Debug.Log("finish Download file:" + urls[i]);
                int filesCount = fileNames.Length;
                // counter and rets are changed only on the main thread: here through the queue,
                // and below directly in the coroutine. For example, with three files where the
                // second fails, onFinish receives [1] once the third write ends.
                WriteFileAsync(GetFilesPersistentPath(configName, fileNames[i]), data, delegate()
                {
                    MainThreadHandler.Instance.Enqueue(() =>
                    {
                        counter++;
                        Debug.Log("counter = " + counter + " files count = " + filesCount);
                        if (counter == filesCount)
                        {
                            // Read when the last file is done, so later failures are included.
                            onFinish(rets.ToArray());
                        }
                    });
                });
            }
            else
            {
                Debug.Log("Download File error: " + www.error);
                rets.Add(i);
                ++counter;
                Debug.Log("counter = " + counter + " files count = " + fileNames.Length);
                // A failure counts at once, so if the failing file finishes last, this branch
                // makes the final call.
                if (counter == fileNames.Length)
                {
                    onFinish(rets.ToArray());
                }
            }
            // Releases the request before the next download starts.
            www.Dispose();
        }
    }

    /// <summary>
    /// 异步写入文件到指定路径
    /// </summary>
    /// <param name="filePath">文件保存路径</param>
    /// <param name="data">文件数据字节数组</param>
    /// <param name="onFinish">写入完成回调</param>
    private void WriteFileAsync(string filePath, byte[] data, Action onFinish)
    {
        ThreadPool.QueueUserWorkItem((a) =>
        {
            // If WriteAllBytes throws, onFinish is not called and the counter for this file never
            // advances. The callback runs on the pool thread, which is why the caller passes it on
            // to the main thread.
            File.WriteAllBytes(filePath, data);
            Debug.Log("finish write file");
            onFinish();
        });
    }
}
