/*
 * Caches loaded asset bundles by file path and downloads theme bundles, recording each finished
 * download in saved preferences. LoadFromLocalFile and Unload share one static dictionary, so a
 * bundle is reused until Unload releases it and drops its entry. DownloadThemeAsset queues a
 * download task. On success its completion callback adds the theme id to a JSON array under
 * KEY_DOWNLOADED_ASSET, stores the owned version and reports the result, then calls
 * completeCallback. GetDownloadedAssetArr reads that array back and prunes entries that are
 * negative, whose bundle file is missing, or whose owned count is not positive, saving only if
 * something was removed.
 */
using UnityEngine;

using System.Collections.Generic;
using SimpleJSON;

public class AssetBundleUtils
{
    private const string TAG = "[AssetBundleUtils] ->";

    public static string KEY_DOWNLOADED_ASSET = "local_asset";
    public static string JSON_KEY_ASSET_ARRAY = "arr";

    /// <summary>
    /// Keyed by bundle path and shared by every caller, so a path is read from disk again only when
    /// its entry is absent or null.
    /// </summary>
    static Dictionary<string, AssetBundle> bundleDic = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// 获取对应的AssetBundle
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static AssetBundle LoadFromLocalFile(string path)
    {
        // A cached null, such as one left by a failed load, counts as absent, so the load is tried
        // again.
        if (bundleDic.ContainsKey(path) && bundleDic[path] != null)
        {
            return bundleDic[path];
        }

        // Whatever LoadFromFile returns is stored, a null included, and the check above makes the
        // next call retry it.
        var bundle = AssetBundle.LoadFromFile(path);
        bundleDic[path] = bundle;

        return bundle;
    }

    /// <summary>
    /// 卸载AssetBundles
    /// </summary>
    /// <param name="path"></param>
    /// <param name="unloadAllLoadedObject"></param>
    public static void Unload(string path, bool unloadAllLoadedObject)
    {
        // Only bundles held in this cache can be released here; an unknown path is ignored. With
        // unloadAllLoadedObject true, AssetBundle.Unload also destroys assets already loaded from
        // the bundle.
        if (bundleDic.ContainsKey(path) && bundleDic[path] != null)
        {
            bundleDic[path].Unload(unloadAllLoadedObject);
            bundleDic.Remove(path);
        }
    }

    /// <summary>
    /// 开始下载主题资源bundles
    /// </summary>
    /// <param name="bean"></param>
    /// <param name="progressCallback"></param>
    /// <param name="completeCallback"></param>
    /// <returns></returns>
    public static WWWExecutor.Task DownloadThemeAsset(ThemeBean bean, System.Action<float> progressCallback = null, System.Action completeCallback = null)
    {
        var localPath = ThemePathUtils.GetBundlePath(bean.id + "", true);
        Debug.Log(">>>开始下载主题：" + bean.downUrl);
        // The task is only built here; it runs after WWWExecutor takes it from AddTask, and the
        // lambda receives the response code and error when it ends.
        var task = new DownloadTask(bean.downUrl,
            localPath,
            progressCallback,
            (responseCode, error) =>
            {
                // itemType stays empty for any other bean.type, and the report below is still sent
                // with that empty type.
                string itemType = string.Empty;
                switch (bean.type)
                {
                    case ThemeConfigType.Backdrop:
                        itemType = "solitaire_background_download"; break;
                    case ThemeConfigType.CardBack:
                        itemType = "solitaire_cardback_download"; break;
                    case ThemeConfigType.CardFace:
                        itemType = "solitaire_cardface_download"; break;
                    case ThemeConfigType.MainTheme:
                        itemType = "solitaire_theme_download"; break;
                    default:
                        break;
                }

                // Only RESPONSE_CODE_SUCCESS counts as a finished download; any other code is
                // reported with result 0 and leaves the saved list and owned version untouched.
                if (responseCode == WWWUtils.RESPONSE_CODE_SUCCESS)
                {
                    //已经下载完成，记录下来
                    var downloadedJson = Prefs.Instance.GetJson(KEY_DOWNLOADED_ASSET);
                    JSONArray jsonArray = downloadedJson[JSON_KEY_ASSET_ARRAY].AsArray;
                    // An id already listed, e.g. downloaded again after a version update, is not
                    // added twice; GetDownloadedAssetArr later removes entries that are no longer
                    // valid.
                    bool listed = false;
                    for (int i = 0; i < jsonArray.Count; i++)
                    {
                        // The OR runs over the whole array without stopping early; e.g. with
                        // ["5","7"] and bean.id 7, listed ends true and nothing is added.
                        listed |= jsonArray[i].Value == bean.id + "";
                    }
                    if (!listed)
                    {
                        jsonArray.Add(bean.id + "");
                    }
                    // The changed object is written back and saved at once, so the record survives
                    // an app exit.
                    Prefs.Instance.SetJson(KEY_DOWNLOADED_ASSET, downloadedJson);
                    Prefs.Instance.Save();

                    //下载完成，记录拥有的版本号
                    OwnedItems.GetInstance().SetOwnedCount(bean.id, ResCenter.Instance.GetItemVersion(bean.id));
                    // The owned count holds the version that was current at download;
                    // GameTheme.ChangeConfig compares it with GetItemVersion to pick an older id
                    // for an outdated bundle.
                    OwnedItems.GetInstance().OutputToPrefs();

                    Debug.Log(">>>下载主题：" + bean.id + "版本号为：" + ResCenter.Instance.GetItemVersion(bean.id));
                    AppUtils.Upload101(itemType, "", bean.id + "", 1, true);
                }
                else
                {
                    AppUtils.Upload101(itemType, responseCode + "", bean.id + "", 0, true);
                }

                // Runs on success and failure alike, after the bookkeeping, so a listener already
                // sees the updated preferences.
                if (completeCallback != null)
                {
                    completeCallback();
                }

            });
        WWWExecutor.Instance.AddTask(task);
        return task;
    }

    /// <summary>
    /// 检查资源是否已经下载过
    /// </summary>
    /// <param name="bean"></param>
    /// <returns></returns>
    public static bool CheckIfAssetDownloaded(ThemeBean bean)
    {
        var localPath = ThemePathUtils.GetBundlePath(bean.id + "", false);
        // Only the file's existence is checked; the saved list and the owned version are not
        // consulted.
        return System.IO.File.Exists(localPath);
    }

    public static JSONArray GetDownloadedAssetArr()
    {
        var downloadedJson = Prefs.Instance.GetJson(KEY_DOWNLOADED_ASSET);
        JSONArray jsonArray = downloadedJson[JSON_KEY_ASSET_ARRAY].AsArray;

        bool modified = false;
        for (int i = 0; i < jsonArray.Count; i++)
        {
            int idnum = -1;
            // int.TryParse sets idnum to 0 when the entry is not a number, so the -1 start value
            // never survives; such an entry passes this test and goes on to the file and
            // owned-count check.
            int.TryParse(jsonArray[i], out idnum);
            if (idnum < 0)
            {
                // Remove(i--) removes index i and steps back so the loop revisits that index; e.g.
                // removing "-2" from ["3","-2","8"] leaves the next pass on index 1, now "8".
                jsonArray.Remove(i--);
                modified = true;
            }
            else
            {
                var itemVersion = OwnedItems.GetInstance().GetOwnedCount(idnum);
                var localPath = ThemePathUtils.GetBundlePath(idnum + "", false);

                // An entry stays only if both hold: the bundle file is on disk and its owned count
                // is above 0.
                if (!System.IO.File.Exists(localPath) || itemVersion <= 0)
                {
                    jsonArray.Remove(i--);
                    modified = true;
                }
            }
        }

        // Preferences are written only when at least one entry was dropped.
        if (modified)
        {
            Prefs.Instance.SetJson(KEY_DOWNLOADED_ASSET, downloadedJson);
            Prefs.Instance.Save();
        }

        return jsonArray;
    }
}
