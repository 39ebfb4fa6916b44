/*
 * Loads built-in theme configs from Resources and caches them in static fields. One is a per-type
 * list of theme ids granted from the start; the other is a winnable-theme table that links items
 * to win-count thresholds. When AppUtils.winnableThemeItems is set, item ids are replaced from it
 * by win order, and items whose threshold the stored win count already meets are marked owned and
 * saved. GetLocalResourceArray merges both sources into id strings for one config type, and
 * GetItemsReachWinCount lists unowned items that are now unlocked, ordered by threshold.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class ThemeLocalConfigReader {
	private const string BORN_GRANTED_CONFIG_JSON = "Excel2Json/theme_born_granted";
	private const string WINNABLE_CONFIG_JSON = "Excel2Json/theme_winnable";
	private static Dictionary<ThemeConfigType, int[]> bornGrantedThemeConfig;
	private static WinnableThemeConfig winnableThemeConfig;
    /// <summary>
    /// Set once the override list has been seen, so the cached table is dropped and rebuilt with
    /// replaced ids a single time.
    /// </summary>
    private static bool isWinnableConfigFullyInited = false;

	private static Dictionary<string, JSONObject> mConfigDicBuiltin = null;

	private static Dictionary<ThemeConfigType, int[]> GetBornGrantedThemeConfig() {
		if (bornGrantedThemeConfig == null) {
			LoadBornGrantedThemeConfig();
		}
		return bornGrantedThemeConfig;
	}

	/// <summary>
	/// Each enum name is looked up as a JSON key. Names without an array get no dictionary entry,
	/// so GetLocalResourceArray throws KeyNotFoundException for those types.
	/// </summary>
	private static void LoadBornGrantedThemeConfig() {
		TextAsset configAsset = Resources.Load<TextAsset>(BORN_GRANTED_CONFIG_JSON);
		JSONNode node = JSON.Parse(configAsset.text);
		bornGrantedThemeConfig = new Dictionary<ThemeConfigType, int[]>();
		string[] names = System.Enum.GetNames(typeof(ThemeConfigType));
		foreach (string name in names) {
			ThemeConfigType type = (ThemeConfigType)System.Enum.Parse(typeof(ThemeConfigType), name);
			JSONArray jsonIds = node[name] as JSONArray;
			if (jsonIds != null) {
				int[] grantedResIds = new int[jsonIds.Count] ;
				if (bornGrantedThemeConfig.ContainsKey(type)) {
					bornGrantedThemeConfig[type] = grantedResIds;
				} else {
					bornGrantedThemeConfig.Add(type, grantedResIds);
				}

				for (int i = 0; i < jsonIds.Count; i++) {
					grantedResIds[i] = jsonIds[i].AsInt;
				}
			}
		}
	}

	/// <summary>
	/// If the table was built before AppUtils.winnableThemeItems became available, it is discarded
	/// here so the following lines reload it with the replaced ids.
	/// </summary>
	public static WinnableThemeConfig GetWinnableThemeConfig() {
        if (!isWinnableConfigFullyInited) {
			if (AppUtils.winnableThemeItems != null) {
				winnableThemeConfig = null;
                isWinnableConfigFullyInited = true;
			}
		}
		if (winnableThemeConfig == null) {
            LoadWinnableThemeConfigBuiltin();
		}
		return winnableThemeConfig;
	}

	private static void LoadWinnableThemeConfigBuiltin() {
		TextAsset configAsset = Resources.Load<TextAsset>(WINNABLE_CONFIG_JSON);
		JSONNode node = JSON.Parse(configAsset.text);
		winnableThemeConfig = new WinnableThemeConfig();
		// The JSON is read as an items array, with id, win_order and tab on each entry, plus a
		// win_counts array indexed by win_order.
		winnableThemeConfig.items = new WinnableThemeConfig.WinnableItem[node["items"].Count];
		for (int i = 0; i < winnableThemeConfig.items.Length; i++) {
			winnableThemeConfig.items[i] = new WinnableThemeConfig.WinnableItem();
			winnableThemeConfig.items[i].id = node["items"][i]["id"].AsInt;
			winnableThemeConfig.items[i].winOrder = node["items"][i]["win_order"].AsInt;
			winnableThemeConfig.items[i].tab = node["items"][i]["tab"].AsInt;
		}
		winnableThemeConfig.winCounts = new int[node["win_counts"].Count];
		for (int i = 0; i < winnableThemeConfig.winCounts.Length; i++) {
			winnableThemeConfig.winCounts[i] = node["win_counts"][i].AsInt;
		}

        // 替换掉资源Id
		if (AppUtils.winnableThemeItems != null) {
			for (int i = 0; i < winnableThemeConfig.items.Length; i++) {
				// winOrder indexes both the override array and winCounts. For example, win_order 2
				// takes the third override id and the tab that GetTabId derives from it.
				winnableThemeConfig.items[i].id = AppUtils.winnableThemeItems[winnableThemeConfig.items[i].winOrder];
                winnableThemeConfig.items[i].tab = ThemeParser.GetTabId(winnableThemeConfig.items[i].id);
			}
			// winnableThemeConfig is already assigned at this point, so the nested
			// GetWinnableThemeConfig call returns this table instead of loading it again.
			WinnableThemeConfig.WinnableItem[] newItems = GetItemsReachWinCount();
			if (newItems.Length > 0) {
				foreach (WinnableThemeConfig.WinnableItem item in newItems) {
					OwnedItems.GetInstance().SetOwnedCount(item.id, 1);
				}
				OwnedItems.GetInstance().OutputToPrefs();
				Prefs.Instance.Save();
			}
		}
	}

	public static string[] GetLocalResourceArray(ThemeConfigType type) {
		Dictionary<ThemeConfigType, int[]> configs = GetBornGrantedThemeConfig();
		int[] resIds = configs[type];
		List<string> resIdSringList = new List<string>();
		foreach (int resId in resIds) {
			resIdSringList.Add(resId.ToString());
		}

		WinnableThemeConfig winnableConfigs = GetWinnableThemeConfig();
		foreach (WinnableThemeConfig.WinnableItem item in winnableConfigs.items) {
			// Winnable items are added when the type digits of their id map to the requested type.
			// Ids that also appear in the born-granted list are not deduplicated.
			if (ThemeParser.GetConfigType(item.id.ToString()) == type) {
				resIdSringList.Add(item.id.ToString());
			}
		}

		return resIdSringList.ToArray();
	}

	public static WinnableThemeConfig.WinnableItem GetItemConfig(int id) {
		WinnableThemeConfig config = GetWinnableThemeConfig();
		return System.Array.Find(config.items, item => item.id == id);
	}

	public static WinnableThemeConfig.WinnableItem[] GetItemsReachWinCount() {
		int winCount = Prefs.Instance.GetInt("win_count");
		WinnableThemeConfig configs = GetWinnableThemeConfig();
		List<WinnableThemeConfig.WinnableItem> items = new List<WinnableThemeConfig.WinnableItem>();
		for (int i = 0; i < configs.items.Length; i++) {
			int id = configs.items[i].id;
			if (OwnedItems.GetInstance().GetOwnedCount(id) > 0) {
				continue;
			}
			// A negative threshold in win_counts marks an item that wins never unlock.
			int currentWinCount = configs.winCounts[configs.items[i].winOrder];
			if (currentWinCount < 0) {
				continue;
			}
			if (winCount >= currentWinCount) {
				items.Add(configs.items[i]);
			}
		}
        // Sorted ascending by threshold; for example, items needing 10 and 3 wins come out with
        // the 3-win item first.
        items.Sort(
        (WinnableThemeConfig.WinnableItem item1, WinnableThemeConfig.WinnableItem item2) => {
			return configs.winCounts[item1.winOrder] - configs.winCounts[item2.winOrder];
		});
		return items.ToArray();
	}
}
