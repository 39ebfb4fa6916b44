/*
 * Loads the remote "activity" config through RemoteConfigHelper and makes sure its single asset
 * bundle file is on disk with the expected MD5. Once both hold, it marks the activity ready and
 * raises onReadyEvent. Control moves by callbacks: Init requests the config, OnConfigLoaded parses
 * it and starts the file check, and OnAssetsChecked and OnAssetsDownloadFinish download again
 * until no index is reported. SetConfigReady ends the chain. All state is static and shared, and
 * the accessors read configJson and fileNames, so they expect OnConfigLoaded to have run first.
 */
using System;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// 活动配置控制器，负责处理游戏活动相关的配置加载和管理
/// </summary>
public class Activity
{
    /// <summary>
    /// 活动配置文件名
    /// </summary>
    public const string CONFIG_NAME = "activity";

    /// <summary>
    /// 配置文件中包含的文件名列表
    /// </summary>
    private static string[] fileNames;

    /// <summary>
    /// 配置文件的下载URL列表
    /// </summary>
    private static string[] urls;

    /// <summary>
    /// 配置文件的MD5校验值列表
    /// </summary>
    private static string[] md5;

    /// <summary>
    /// 标记配置是否已加载完成
    /// </summary>
    private static bool _isReady;

    /// <summary>
    /// 活动配置JSON数据
    /// </summary>
    private static JSONNode configJson = null;

    /// <summary>
    /// 活动开始时间
    /// </summary>
    public static DateTime validSince { get; private set; }

    /// <summary>
    /// 活动结束时间
    /// </summary>
    public static DateTime validUntil { get; private set; }

    /// <summary>
    /// 配置是否已准备就绪
    /// </summary>
    public static bool isReady { get { return _isReady; } }

    /// <summary>
    /// 配置准备就绪回调委托
    /// </summary>
    public delegate void OnReady();

    /// <summary>
    /// 配置准备就绪事件
    /// </summary>
    public static event OnReady onReadyEvent;

    /// <summary>
    /// 检查当前时间是否在活动有效期内
    /// </summary>
    /// <returns>如果当前时间在活动有效期内返回true，否则返回false</returns>
    public static bool isInValidTime
    {
        get
        {
            // Uses local time and includes both ends: a moment equal to validSince or validUntil
            // still counts as inside the window.
            DateTime now = DateTime.Now;
            return now.CompareTo(validSince) >= 0 && now.CompareTo(validUntil) <= 0;
        }
    }

    /// <summary>
    /// 初始化活动配置系统，订阅配置加载事件并开始获取配置
    /// </summary>
    public static void Init()
    {
        // Subscribes before requesting so the answer is not missed. The handler receives every
        // config the helper loads, not only "activity".
        RemoteConfigHelper.Instance.configLoadedEvent += OnConfigLoaded;
        // Returns at once, because the request is queued to a thread pool worker and the content
        // arrives later through configLoadedEvent.
        RemoteConfigHelper.Instance.GetConfigOnlineOrFromCacheAsync(CONFIG_NAME);
    }

    /// <summary>
    /// 配置加载完成回调，解析JSON数据并检查资源文件
    /// </summary>
    /// <param name="configName">配置名称</param>
    /// <param name="configContent">配置内容JSON字符串</param>
    private static void OnConfigLoaded(string configName, string configContent)
    {
        Debug.Log("OnConfigLoaded: " + configName);
        configJson = JSON.Parse(configContent);
        // Everything below is skipped when parsing yields null, so the activity never becomes
        // ready in that case.
        if (configJson != null)
        {
            // Only one bundle entry is read. Each array holds one element so that index 0 in
            // fileNames, urls and md5 refers to the same file in the helper's index-based calls.
            JSONObject assetJSON = configJson["asset_bundle"].AsObject;
            fileNames = new string[] { assetJSON["file_name"] };
            urls = new string[] { assetJSON["url"] };
            md5 = new string[] { assetJSON["md5"] };
            // DateTime.Parse throws on a malformed value, which stops the chain before the file
            // check.
            validSince = DateTime.Parse(configJson["valid_since"]);
            validUntil = DateTime.Parse(configJson["valid_until"]);

            // The callback receives the indices of files that are missing or whose MD5 differs,
            // and is run on the main thread.
            RemoteConfigHelper.Instance.CheckFilesAsync(configName, fileNames, md5, OnAssetsChecked);
        }
    }

    /// <summary>
    /// 资源文件检查完成回调，如有不完整文件则进行下载
    /// </summary>
    /// <param name="incompletes">不完整文件的索引数组</param>
    private static void OnAssetsChecked(int[] incompletes)
    {
        Debug.Log("OnAssetsChecked imcompletes count = " + incompletes.Length);
        // When any file is incomplete, every entry in fileNames is downloaded again, not only the
        // reported indices.
        if (incompletes.Length > 0)
        {
            RemoteConfigHelper.Instance.DownloadFilesAsync(CONFIG_NAME, fileNames, urls, OnAssetsDownloadFinish);
        }
        else
        {
            SetConfigReady();
        }
    }

    /// <summary>
    /// 资源文件下载完成回调，如下载失败则重试
    /// </summary>
    /// <param name="incompletes">下载失败的文件索引数组</param>
    private static void OnAssetsDownloadFinish(int[] incompletes)
    {
        if (incompletes.Length > 0)
        {
            // Retries with no limit and no delay, so each failed round immediately starts another
            // full download.
            RemoteConfigHelper.Instance.DownloadFilesAsync(CONFIG_NAME, fileNames, urls, OnAssetsDownloadFinish);
        }
        else
        {
            SetConfigReady();
        }
    }

    /// <summary>
    /// 设置配置为就绪状态并触发事件
    /// </summary>
    private static void SetConfigReady()
    {
        // Set before raising the event so that handlers already see isReady as true.
        _isReady = true;
        if (onReadyEvent != null)
        {
            onReadyEvent();
        }
        Debug.Log("SetConfigReady");
    }

    /// <summary>
    /// 从活动配置中获取指定键的字符串值
    /// </summary>
    /// <param name="key">字符串键</param>
    /// <returns>对应键的字符串值，如果不存在则返回null</returns>
    public static string GetString(string key)
    {
        JSONObject stringsJSON = configJson["strings"].AsObject;
        if (stringsJSON != null)
        {
            // Takes the string form of whatever node the key yields, so a missing key does not by
            // itself produce null.
            return stringsJSON[key].Value;
        }
        return null;
    }

    /// <summary>
    /// 检查游戏菜单是否满足预加载条件
    /// </summary>
    /// <returns>如果满足条件返回true，否则返回false</returns>
    public static bool PrecheckGameMenu()
    {
        // Hands the "precheck" sub-object of "game_menu" to Prechecker, whose result decides the
        // answer.
        return Prechecker.RunCheck(configJson["game_menu"].AsObject["precheck"].AsObject);
    }

    /// <summary>
    /// 检查胜利宝箱是否满足预加载条件
    /// </summary>
    /// <returns>如果满足条件返回true，否则返回false</returns>
    public static bool PrecheckChestOnWin()
    {
        return Prechecker.RunCheck(configJson["video_chest_on_win"].AsObject["precheck"].AsObject);
    }

    /// <summary>
    /// 胜利宝箱金币倍数
    /// </summary>
    public static float chestOnWinCoinTimes
    {
        // Read afresh from the JSON on each access and converted with SimpleJSON's AsFloat.
        get { return configJson["video_chest_on_win"].AsObject["coin_times"].AsFloat; }
    }

    /// <summary>
    /// 加载游戏菜单资源
    /// </summary>
    /// <returns>加载的游戏菜单GameObject，如果加载失败则返回null</returns>
    public static GameObject LoadGameMenuAsset()
    {
        return LoadGameObject(configJson["game_menu"].AsObject["prefab_name"]);
    }

    /// <summary>
    /// 加载活动总结资源
    /// </summary>
    /// <returns>加载的活动总结GameObject，如果加载失败则返回null</returns>
    public static GameObject LoadSummaryAsset()
    {
        return LoadGameObject(configJson["summary"].AsObject["prefab_name"]);
    }

    /// <summary>
    /// 加载胜利宝箱资源
    /// </summary>
    /// <returns>加载的胜利宝箱GameObject，如果加载失败则返回null</returns>
    public static GameObject LoadChestOnWinAsset()
    {
        return LoadGameObject(configJson["video_chest_on_win"].AsObject["prefab_name"]);
    }

    /// <summary>
    /// 从AssetBundle中加载指定的GameObject资源
    /// </summary>
    /// <param name="assetName">资源名称</param>
    /// <returns>加载的资源对象，如果加载失败则返回null</returns>
    public static GameObject LoadGameObject(string assetName)
    {
        // Opens the bundle from disk on every call. fileNames[0] is the only entry stored by
        // OnConfigLoaded.
        AssetBundle ab = AssetBundleUtils.LoadFromLocalFile(RemoteConfigHelper.GetFilesPersistentPath(CONFIG_NAME, fileNames[0]));
        // Unity's LoadAsset returns null when the bundle has no GameObject with this name.
        return ab.LoadAsset<GameObject>(assetName);
    }
}
