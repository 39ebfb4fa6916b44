/*
 * Converts a server summary's modules into a ThemeBeanResult. Each item under a module named
 * "hot", "new" or "all" goes into the matching list, and items in modules with any other name are
 * dropped. Items whose id ThemeParser reports as local become beans built from the id alone. All
 * other items become beans filled from the item's id, price, pay type, preview and download URLs
 * and version. ThemeBeanResult is the container those lists and the network flag travel in.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThemeStoreParaser {
	public const string KEY_MODULE_HOT = "list_hot";
	public const string KEY_MODULE_NEW = "list_new";
	public const string KEY_MODULE_ALL = "list_all";
	public const string KEY_MODULE_VERSION = "version";
	public const string KEY_LIST_CONTENTS = "contents";
	public const string KEY_CONTENT_INFO = "contentInfo";
	public const string KEY_NAME = "name";
	public const string KEY_ID = "pkgname";
	public const string KEY_THUMB = "preview";
	public const string KEY_URL = "downurl";
	public const string KEY_VER_NAME = "versionname";
	public const string KEY_VER_CODE = "versioncode";
	public const string KEY_PRICE = "price";
	public const string KEY_PAY_TYPE = "paytype";
	private const string ID_PREFIX = "com.solitaire.";
	/// <summary>
	/// Only COIN fills price and only WIN fills winCount; any other pay type, FREE included, leaves
	/// both at -1.
	/// </summary>
	public const int PAY_TYPE_FREE = -1;
	public const int PAY_TYPE_COIN = 3;
	public const int PAY_TYPE_WIN = 4;

	public static ThemeBeanResult GetThemeBeanResult (List<ResModuleData> data) {
        ThemeBeanResult result = new ThemeBeanResult () {
            allList = new List<ThemeBean>(),
            hotList = new List<ThemeBean>(),
            newList = new List<ThemeBean>()
        };
        // data and every module's childs must be non-null; an empty data list gives a result with
        // three empty lists.
        for (int i = 0; i < data.Count; i ++) {
            for (int j = 0; j < data[i].childs.Count; j ++) {
                ResItem resItem = data[i].childs[j];
                List<ThemeBean> tempResult = null;
                Debug.Log (">>>list name:"+data[i].name);
                if (data[i].name == "hot") {
                    tempResult = result.hotList;
                } else if (data[i].name == "new") {
                    tempResult = result.newList;
                } else if (data[i].name == "all") {
                    tempResult = result.allList;
                }


                if (tempResult != null) {
                    Debug.Log (">>>List No Null");
                    //补充表现模式下的主题不用请求接口获取数据
                    if (ThemeParser.GetBundleType (resItem.id) == ThemeParser.BUNDLE_TYPE_LOCAL) {
                        tempResult.Add (ThemeParser.GetBean (resItem.id));
                        Debug.Log (">>>Add1:" + resItem.id);
                    } else {
                        // Non-local ids must be numeric: int.Parse throws on anything else, and
                        // the exception ends the method without a result.
                        int tabId = ThemeParser.GetTabId (int.Parse (resItem.id));
                        int parsedPrice = -1;
                        // If the price does not parse, TryParse sets parsedPrice to 0, not -1.
                        int.TryParse (resItem.price, out parsedPrice);
                        // Example: an item with payType 3 and price "200" gets price 200 and
                        // winCount -1, while payType 4 with price "15" gets winCount 15 and price
                        // -1. A tab id of 0 or less is stored as 0.
                        tempResult.Add (new ThemeBean () {
                            id = int.Parse (resItem.id),
                            bundleType = ThemeParser.GetBundleType (resItem.id),
                            type = ThemeParser.GetConfigType (resItem.id),
                            sourceId = ThemeParser.GetSourceId (resItem.id),
                            winCount = resItem.payType == PAY_TYPE_WIN ? parsedPrice : -1,
                            price = resItem.payType == PAY_TYPE_COIN ? parsedPrice : -1,
                            tab = tabId > 0 ? tabId : 0,
                            thumbUrl = resItem.previewUrl,
                            downUrl = resItem.downloadUrl,
                            version = resItem.version
                        });
                        Debug.Log (">>>Add2:" + resItem.id);
                    }
                }
            }
        }
        return result;
    }
}

/// <summary>
/// All three lists are null on a new instance. GetThemeBeanResult creates all three, and
/// ThemeStore's setters create allList when it is missing. hasLoadNetData is set once a result has
/// come from a server summary.
/// </summary>
public class ThemeBeanResult
{
    public List<ThemeBean> hotList;
    public List<ThemeBean> newList;
    public List<ThemeBean> allList;
    public bool hasLoadNetData;
}
