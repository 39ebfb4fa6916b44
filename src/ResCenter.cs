using UnityEngine;

using System.Collections.Generic;
using System;

/// <summary>
/// Process-wide holder of the four store lists and of the latest known version of each theme id.
/// </summary>
public class ResCenter : MonoBehaviour
{
    static ResCenter sInstance;

    public static ResCenter Instance
    {
        get
        {
            // Created on first access and kept across scene loads by Awake, so it lives as long as
            // the app.
            if (sInstance == null)
            {
                var go = new GameObject(OBJ_NAME);

                sInstance = go.AddComponent<ResCenter>();
            }

            return sInstance;
        }

        set { sInstance = value; }
    }

    public Dictionary<int, int> ThemeVersionDic = new Dictionary<int, int>();

    const string OBJ_NAME = "ResCenter";

    ResApiService mService;

    /// <summary>
    /// 各分组数据，分主题、背景、卡面、卡背存储
    /// </summary>
    Dictionary<string, ResSummary> resSummaries = new Dictionary<string, ResSummary>();

    private void Awake()
    {
        Init();

        DontDestroyOnLoad(gameObject);
    }

    private void Init()
    {
        mService = new ResApiService();
        mService.PheadString = AppUtils.GetRequestPhead();
    }
    /// <summary>
    /// 获取所有主题资源
    /// </summary>
    /// <param name="action"></param>
    /// <param name="retryClick"></param>
    /// <param name="cancel"></param>
    public void GetThemeResSummary(Action<ResSummary> action, Action retryClick, Action cancel)
    {
        InternalGetResSummary(ResConfig.themeModule, "theme", action, retryClick, cancel);
    }
    /// <summary>
    /// 获取背景主题资源
    /// </summary>
    /// <param name="action"></param>
    /// <param name="retryClick"></param>
    /// <param name="cancel"></param>
    public void GetBackdropResSummary(Action<ResSummary> action, Action retryClick, Action cancel)
    {
        InternalGetResSummary(ResConfig.backdropModule, "backdrop", action, retryClick, cancel);
    }
    /// <summary>
    /// 获取卡面资源
    /// </summary>
    /// <param name="action"></param>
    /// <param name="retryClick"></param>
    /// <param name="cancel"></param>
    public void GetCardFaceResSummary(Action<ResSummary> action, Action retryClick, Action cancel)
    {
        InternalGetResSummary(ResConfig.cardfaceModule, "cardface", action, retryClick, cancel);
    }
    /// <summary>
    /// 获取卡背资源
    /// </summary>
    /// <param name="action"></param>
    /// <param name="retryClick"></param>
    /// <param name="cancel"></param>
    public void GetCardBackResSummary(Action<ResSummary> action, Action retryClick, Action cancel)
    {
        InternalGetResSummary(ResConfig.cardbackModule, "cardback", action, retryClick, cancel);
    }

    /// <summary>
    /// 获取对应分组下的资源信息
    /// </summary>
    /// <param name="tag"></param>
    /// <returns></returns>
    private ResSummary GetSummary(string tag)
    {
        ResSummary data;
        resSummaries.TryGetValue(tag, out data);
        return data;
    }

    /// <summary>
    /// 设置对应分组下的资源信息
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="summary"></param>
    private void SetSummary(string tag, ResSummary summary)
    {
        resSummaries[tag] = summary;
    }
    /// <summary>
    /// 获取资源列表
    /// </summary>
    /// <param name="moduleId"></param>
    /// <param name="tag"></param>
    /// <param name="action"></param>
    /// <param name="retryClick"></param>
    /// <param name="cancel"></param>
    private void InternalGetResSummary(string moduleId, string tag, Action<ResSummary> action, Action retryClick, Action cancel)
    {
        // Only non-empty cached summaries are served from memory; otherwise the store is asked
        // again.
        if (GetSummary(tag) != null && !GetSummary(tag).IsEmpty)
        {
            if (action != null)
            {
                action(resSummaries[tag]);
            }
        }
        else
        {
            RequestThemeSummary(moduleId, tag, action, retryClick, cancel);
        }
    }

    private void RequestThemeSummary(string moduleId, string tag, Action<ResSummary> action, Action retryClick, Action cancel)
    {
        // On failure nothing is cached and cancel is invoked, so the caller can stop waiting.
        mService.GetModuleData(moduleId, (summary, isSuccess) =>
        {
            if (isSuccess)
            {
                // Replaces any previous summary for the tag, so the latest response always wins.
                SetSummary(tag, summary);

                if (action != null)
                {
                    action(summary);
                }
            }
            else
            {
                //暂不用加载提示
                if (cancel != null)
                {
                    cancel();
                }
            }
        });
    }

    /// <summary>
    /// 添加主题版本信息
    /// </summary>
    /// <param name="id"></param>
    /// <param name="version"></param>
    public void AddVersionItem(int id, int version)
    {
        // Later calls overwrite earlier ones; the last reported version for an id is kept.
        if (ThemeVersionDic.ContainsKey(id))
        {
            ThemeVersionDic[id] = version;
        }
        else
        {
            ThemeVersionDic.Add(id, version);
        }
    }

    /// <summary>
    /// 获取主题版本信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int GetItemVersion(int id)
    {
        if (ThemeVersionDic.ContainsKey(id))
        {
            return ThemeVersionDic[id];
        }
        else
        {
            return 1; 
        }
    }
}
