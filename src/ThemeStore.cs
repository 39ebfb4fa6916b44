/*
 * Keeps one list of ThemeBean entries for each of four kinds: backdrop, main theme, card back and
 * card face. Each list merges locally configured ids, downloaded bundles and, after a refresh, the
 * server summary. A list is built lazily on first read, and assigning a new result merges the
 * local and downloaded entries into it again. RequestRefresh and RequestRefreshAll ask ResCenter
 * for summaries. OnGetResSummary then stores the parsed result, starts thumbnail downloads, raises
 * the unseen-new counter when the summary version grows, and runs the callbacks registered for
 * that kind. The instance lives on its own GameObject, which is kept across scene loads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Networking;

public class ThemeStore : MonoBehaviour
{
    private const string TAG = "[ThemeStore] -> ";
    /// <summary>
    /// Assigned in Awake, so it points at whichever ThemeStore component woke most recently.
    /// </summary>
    private static ThemeStore sInstance;
    private ThemeBeanResult mBackdropData;
    private ThemeBeanResult mThemeData;
    private ThemeBeanResult mCardBackData;
    private ThemeBeanResult mCardFaceData;
    /// <summary>
    /// Holds one multicast OnRefreshComplete per kind; an entry exists only while at least one
    /// callback is registered for it.
    /// </summary>
    private Dictionary<ThemeConfigType, OnRefreshComplete> refreshCallbackDic = new Dictionary<ThemeConfigType, OnRefreshComplete> ();

    public static ThemeStore Instance {
        get {
            if (sInstance == null) {
                // Init only creates the GameObject; Unity runs Awake inside AddComponent, which
                // sets sInstance before the getter returns it.
                Init ();
            }
            return sInstance;
        }
    }

    public static void Init ()
    {
        GameObject gameObject = new GameObject ("ThemeStore");
        gameObject.AddComponent<ThemeStore> ();
    }

    public ThemeBeanResult backdropData {
        get {
            // Built on first read with no network data, so it holds only local config and
            // downloaded bundles, already sorted.
            if (mBackdropData == null) {
                mBackdropData = new ThemeBeanResult ();
                mBackdropData.allList = new List<ThemeBean> ();
                AddLocalResource (ThemeConfigType.Backdrop, mBackdropData.allList);
            }
            return mBackdropData;
        }
        set {
            // The assigned object is kept and its allList is filled in place; a null allList is
            // replaced first so the merge has a list to add to.
            mBackdropData = value;
            if (mBackdropData.allList == null) {
                mBackdropData.allList = new List<ThemeBean> ();
            }
            AddLocalResource (ThemeConfigType.Backdrop, mBackdropData.allList);
        }
    }

    public ThemeBeanResult themeData {
        get {
            if (mThemeData == null) {
                mThemeData = new ThemeBeanResult ();
                mThemeData.allList = new List<ThemeBean> ();
                AddLocalResource (ThemeConfigType.MainTheme, mThemeData.allList);
            }
            return mThemeData;
        }
        set {
            mThemeData = value;
            if (mThemeData.allList == null) {
                mThemeData.allList = new List<ThemeBean> ();
            }
            // Unlike the other three setters, this one merges a network-loaded theme result
            // without sorting, which keeps the server's order; only a result without network data
            // is sorted.
            if (!mThemeData.hasLoadNetData) {
                AddLocalResource (ThemeConfigType.MainTheme, mThemeData.allList);
            } else {
                Debug.Log (">>>加载themeData：" + mThemeData.allList.Count);
                AddLocalResource (ThemeConfigType.MainTheme, mThemeData.allList, false);
                Debug.Log (">>>加载完themeData：" + mThemeData.allList.Count);
            }
        }
    }

    public ThemeBeanResult cardBackData {
        get {
            if (mCardBackData == null) {
                mCardBackData = new ThemeBeanResult ();
                mCardBackData.allList = new List<ThemeBean> ();
                AddLocalResource (ThemeConfigType.CardBack, mCardBackData.allList);
            }
            return mCardBackData;
        }
        set {
            mCardBackData = value;
            if (mCardBackData.allList == null) {
                mCardBackData.allList = new List<ThemeBean> ();
            }
            AddLocalResource (ThemeConfigType.CardBack, mCardBackData.allList);
        }
    }

    public ThemeBeanResult cardFaceData {
        get {
            if (mCardFaceData == null) {
                mCardFaceData = new ThemeBeanResult ();
                mCardFaceData.allList = new List<ThemeBean> ();
                AddLocalResource (ThemeConfigType.CardFace, mCardFaceData.allList);
            }
            return mCardFaceData;
        }
        set {
            mCardFaceData = value;
            if (mCardFaceData.allList == null) {
                mCardFaceData.allList = new List<ThemeBean> ();
            }
            AddLocalResource (ThemeConfigType.CardFace, mCardFaceData.allList);
        }
    }

    private void Awake ()
    {
        sInstance = this;
        // DontDestroyOnLoad keeps the store and its cached lists alive across scene changes.
        DontDestroyOnLoad (this);
    }

    /// <summary>
    /// Refreshes module ids and requests all four summaries with null callbacks, so nothing here
    /// stores the results and no registered refresh callback runs.
    /// </summary>
    public void RequestRefreshAllNotCallBack ()
    {
        ResConfig.RefreshModuleIds ();
        ResCenter.Instance.GetThemeResSummary (null, null, null);
        ResCenter.Instance.GetBackdropResSummary (null, null, null);
        ResCenter.Instance.GetCardFaceResSummary (null, null, null);
        ResCenter.Instance.GetCardBackResSummary (null, null, null);
    }

    public void RequestRefreshAll ()
    {
        ResConfig.RefreshModuleIds ();
        // The module name passed with each summary is what selects which list, pref keys and
        // callback OnGetResSummary uses.
        ResCenter.Instance.GetThemeResSummary ((ResSummary summary) => {
            OnGetResSummary ("theme", summary);
        }, null, null);
        ResCenter.Instance.GetBackdropResSummary ((ResSummary summary) => {
            OnGetResSummary ("backdrop", summary);
        }, null, null);
        ResCenter.Instance.GetCardFaceResSummary ((ResSummary summary) => {
            OnGetResSummary ("cardface", summary);
        }, null, null);
        ResCenter.Instance.GetCardBackResSummary ((ResSummary summary) => {
            OnGetResSummary ("cardback", summary);
        }, null, null);
    }

    void OnGetResSummary (string moduleName, ResSummary summary)
    {
        ThemeConfigType type = ThemeConfigType.Undefined;
        string unseen_new_count = string.Empty;
        string unseen_change = string.Empty;
        string store_version = string.Empty;
        // summary.childs must be non-null; an empty childs list produces a result whose three
        // lists are empty.
        Debug.Log (moduleName + ">>>设置AllList1:" + summary.childs.Count);
        ThemeBeanResult result = ThemeStoreParaser.GetThemeBeanResult (summary.childs);
        // Marking the result as network-loaded makes RequestRefresh skip this kind from then on,
        // and makes the theme setter skip sorting.
        result.hasLoadNetData = true;
        Debug.Log (">>>Result:" + result.allList.Count);
        switch (moduleName) {
        case "backdrop":
            // The setter merges local and downloaded entries into result.allList before thumbnails
            // are requested, so the merged list is what LoadThumbs walks; LoadThumb acts only on
            // network beans.
            backdropData = result;
            ThemeThumbLoader.instance.LoadThumbs (backdropData.allList);
            type = ThemeConfigType.Backdrop;
            unseen_new_count = "unseen_new_backdrop_count";
            unseen_change = "unseen_backdrop_change";
            store_version = "store_version_backdrop";
            break;
        case "theme":
            themeData = result;
            ThemeThumbLoader.instance.LoadThumbs (themeData.allList);
            type = ThemeConfigType.MainTheme;
            store_version = "store_version_theme";
            unseen_new_count = "unseen_new_theme_count";
            unseen_change = "unseen_theme_change";
            break;
        case "cardface":
            cardFaceData = result;
            ThemeThumbLoader.instance.LoadThumbs (cardFaceData.allList);
            type = ThemeConfigType.CardFace;
            unseen_new_count = "unseen_new_cardface_count";
            unseen_change = "unseen_cardface_change";
            store_version = "store_version_cardface";
            break;
        case "cardback":
            cardBackData = result;
            ThemeThumbLoader.instance.LoadThumbs (cardBackData.allList);
            type = ThemeConfigType.CardBack;
            unseen_new_count = "unseen_new_cardback_count";
            unseen_change = "unseen_cardback_change";
            store_version = "store_version_cardback";
            break;
        default:
            type = ThemeConfigType.Undefined;
            break;
        }
        // Example: if store_version_theme holds 3 and updateVersion is 5, unseen_new_theme_count
        // rises by one (not two), 5 is saved and unseen_theme_change is published. A summary at
        // version 5 or lower changes nothing.
        int newVersionDownloaded = summary.updateVersion;
        int currentVersionDownloaded = Prefs.Instance.GetInt (store_version);
        if (currentVersionDownloaded < newVersionDownloaded) {
            Prefs.Instance.SetInt (unseen_new_count, Prefs.Instance.GetInt (unseen_new_count) + 1);
            Prefs.Instance.SetInt (store_version, newVersionDownloaded);
            Prefs.Instance.Save ();
            Notification.Publisher.Instance.Publish (unseen_change, null);
        }
        // Callbacks run only after the list and counters are updated, so handlers see the new
        // data; an Undefined kind runs none.
        if (type != ThemeConfigType.Undefined && refreshCallbackDic.ContainsKey (type)) {
            refreshCallbackDic [type] ();
        }
    }


    /// <summary>
    /// Sends a request only while the kind has no network data, so once OnGetResSummary has stored
    /// a result later calls do nothing. Reading GetResourceData may build the local list as a side
    /// effect, and kinds outside the four cases are ignored.
    /// </summary>
    public void RequestRefresh (ThemeConfigType type)
    {
        switch (type) {
        case ThemeConfigType.Backdrop:
            if (!GetResourceData (type).hasLoadNetData) {
                ResCenter.Instance.GetBackdropResSummary ((ResSummary summary) => {
                    OnGetResSummary ("backdrop", summary);
                }, null, null);
            }
            break;
        case ThemeConfigType.CardBack:
            if (!GetResourceData (type).hasLoadNetData) {
                ResCenter.Instance.GetCardBackResSummary ((ResSummary summary) => {
                    OnGetResSummary ("cardback", summary);
                }, null, null);
            }
            break;
        case ThemeConfigType.CardFace:
            if (!GetResourceData (type).hasLoadNetData) {
                ResCenter.Instance.GetCardFaceResSummary ((ResSummary summary) => {
                    OnGetResSummary ("cardface", summary);
                }, null, null);
            }
            break;
        case ThemeConfigType.MainTheme:
            if (!GetResourceData (type).hasLoadNetData) {
                ResCenter.Instance.GetThemeResSummary ((ResSummary summary) => {
                    OnGetResSummary ("theme", summary);
                }, null, null);
            }
            break;
        }
    }

    /// <summary>
    /// Callbacks are combined into one delegate, so registering the same callback twice makes it
    /// run twice per refresh.
    /// </summary>
    public void RegisterRefreshCallback (ThemeConfigType type, OnRefreshComplete callback)
    {
        if (refreshCallbackDic.ContainsKey (type)) {
            refreshCallbackDic [type] += callback;
        } else {
            refreshCallbackDic.Add (type, callback);
        }
    }

    /// <summary>
    /// Removes only the callback passed in; the type's entry goes once no callback is left.
    /// </summary>
    public void UnregisterRefreshCallback (ThemeConfigType type, OnRefreshComplete callback)
    {
        if (refreshCallbackDic.ContainsKey (type)) {
            refreshCallbackDic [type] -= callback;
            // Subtracting the last callback leaves the delegate null, which is the signal to drop
            // the entry.
            if (refreshCallbackDic [type] == null) {
                refreshCallbackDic.Remove (type);
            }
        }
    }

    /// <summary>
    /// Parses every entry of the downloaded-asset JSON array into a ThemeBean of whatever kind it
    /// is; AddLocalResource filters them by type.
    /// </summary>
    private List<ThemeBean> GetDownloadedAssetList ()
    {
        List<ThemeBean> list = new List<ThemeBean> ();
        SimpleJSON.JSONArray jsonArr = AssetBundleUtils.GetDownloadedAssetArr ();
        for (int i = 0; i < jsonArr.Count; i++) {
            ThemeBean bean = ThemeParser.GetBean (jsonArr [i].Value);
            list.Add (bean);
            Debug.Log (">>>当前存储的bean Version：" + bean.version);
        }
        return list;
    }

    private void SortListData (List<ThemeBean> resource)
    {
        // Beans with a positive winCount go ahead of those with a negative one and are ordered by
        // ascending winCount. All other pairs compare by weight: zero first, then positive weights
        // ascending, then negative ones. Example: beans with winCount -1 and weights 3, 0, -2, 1
        // end up in the order 0, 1, 3, -2. List.Sort is not stable, so beans that compare equal
        // may change order.
        resource.Sort (delegate(ThemeBean x, ThemeBean y) {
            if (x.winCount > 0 && y.winCount < 0) {
                return -1;
            } else if (x.winCount < 0 && y.winCount > 0) {
                return 1;
            } else if (x.winCount > 0 && y.winCount > 0) {
                return x.winCount.CompareTo (y.winCount);
            } else {
                if (x.weight == 0 && y.weight != 0) {
                    return -1;
                } else if (x.weight != 0 && y.weight == 0) {
                    return 1;
                } else if (x.weight > 0 && y.weight > 0) {
                    return x.weight.CompareTo (y.weight);
                } else if (x.weight > 0 && y.weight < 0) {
                    return -1;
                } else if (x.weight < 0 && y.weight > 0) {
                    return 1;
                } else {
                    return 0;
                }
            }
        });
        // After sorting, the default theme, if present, is moved to index 0 whatever its sorted
        // position.
        int index = resource.FindIndex (delegate(ThemeBean item) {
            return item.id == GameTheme.DEFAULT_THEME_ID;
        });
        if (index >= 0 && index < resource.Count) {
            ThemeBean bean = resource [index];
            resource.RemoveAt (index);
            resource.Insert (0, bean);
        }
    }

    /// <summary>
    /// Appends the beans for this kind's locally configured ids, skipping any the list already
    /// contains. It then appends downloaded beans of the same type that are not already listed.
    /// Entries already in the list are kept, so a network result also gains the local and
    /// downloaded beans.
    /// </summary>
    private void AddLocalResource (ThemeConfigType type, List<ThemeBean> resource, bool needSort = true)
    {
        string[] localIds = ThemeLocalConfigReader.GetLocalResourceArray (type);
        for (int i = 0; i < localIds.Length; i++) {
            ThemeBean bean = ThemeParser.GetBean (localIds [i]);
            if (!resource.Contains (bean)) {
                resource.Add (bean);
            }
        }
        List<ThemeBean> downloadedAssets = GetDownloadedAssetList ();
        foreach (ThemeBean entry in downloadedAssets) {
            // The duplicate test runs over the whole list before the type test is applied.
            if (!ContainDownloadTheme (resource, entry) && type == entry.type) {
                resource.Add (entry);
                Debug.Log (">>>添加2：" + entry.id);
            }
        }
        if (needSort) {
            SortListData (resource);
        }
    }

    /// <summary>
    /// True when some listed bean has the same id, or an id larger by ResConfig.THEME_VERSION_DIS;
    /// a listed bean whose id is smaller by that amount does not count.
    /// </summary>
    private bool ContainDownloadTheme (List<ThemeBean> resource, ThemeBean bean)
    {
        for (int i = 0; i < resource.Count; i ++) {
            if (resource [i].id == bean.id) {
                return true;
            } else if (resource [i].id == bean.id + ResConfig.THEME_VERSION_DIS) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the live cached result for the four kinds, building it on first use; any other kind
    /// gets a fresh result whose lists are all null.
    /// </summary>
    public ThemeBeanResult GetResourceData (ThemeConfigType itemType)
    {
        switch (itemType) {
        case ThemeConfigType.Backdrop:
            {
                return backdropData;
            }
        case ThemeConfigType.CardBack:
            {
                return cardBackData;
            }
        case ThemeConfigType.CardFace:
            {
                return cardFaceData;
            }
        case ThemeConfigType.MainTheme:
            {
                return themeData;
            }
        default:
            return new ThemeBeanResult ();
        }
    }

    /// <summary>
    /// Picks uniformly among main-theme beans that have a coin price above zero and an OwnedItems
    /// count of zero; returns null when no bean qualifies.
    /// </summary>
    public ThemeBean GetRandomAwardableTheme ()
    {
        List<int> list = new List<int> ();
        for (int k = 0; k < themeData.allList.Count; k ++) {
            if (themeData.allList [k].price > 0
                && OwnedItems.GetInstance ().GetOwnedCount (themeData.allList [k].id) == 0) {
                list.Add (k);
            }
        }
        if (list.Count > 0) {
            // Reseeds Unity's shared generator from the millisecond part of the clock, a value
            // from 0 to 999, before Range picks an index in [0, list.Count).
            UnityEngine.Random.InitState (DateTime.Now.Millisecond);
            return themeData.allList [list [UnityEngine.Random.Range (0, list.Count)]];
        }
        return null;
    }

    /// <summary>
    /// Takes no arguments, so handlers read the refreshed lists back through GetResourceData or the
    /// data properties.
    /// </summary>
    public delegate void OnRefreshComplete ();
}
