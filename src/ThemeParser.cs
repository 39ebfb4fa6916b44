/// <summary>
/// Decodes a theme id from its decimal digits: the first digit is the bundle type, the next two
/// give the config type number, and the rest is the source id. GetBean fills a ThemeBean from these
/// parts and, for local bundles, adds the win count and tab from the winnable config.
/// </summary>
public class ThemeParser {
	public const int BUNDLE_TYPE_LOCAL = 1;
	public const int BUNDLE_TYPE_NET = 2;
	public static ThemeConfigType GetConfigType(string id) {
		// For example, id "1051234" has type digits 05, and 5 % 4 = 1. Type numbers 04 to 07
		// therefore share the enum values of 00 to 03.
		int typeInt = int.Parse(id.Substring(1, 2)) % 4;
		return (ThemeConfigType)typeInt;
	}

	public static int GetConfigTypeInt(string id) {
		return int.Parse(id.Substring(1, 2));
	}

	public static int GetBundleType(string id) {
		return int.Parse(id.Substring(0, 1));
	}

	public static int GetSourceId(string id) {
		return int.Parse(id.Substring(3, id.Length - 3));
	}

    public static int GetTabId(int id) {
        // The tab is the last four decimal digits of the id; for example, 1051234 gives 1234.
        return id % 10000;
    }

	public static ThemeBean GetBean(int id) {
		return GetBean(id.ToString());
	}

	public static ThemeBean GetBean(string id) {
		ThemeBean bean = new ThemeBean();
		bean.bundleType = GetBundleType(id);
		bean.type = GetConfigType(id);
		bean.sourceId = GetSourceId(id);
		int.TryParse(id, out bean.id);

		if (bean.bundleType == BUNDLE_TYPE_LOCAL) {
			// Only ids found in the winnable table get a win count and tab; others keep winCount
			// -1 and tab 0.
			WinnableThemeConfig.WinnableItem item = ThemeLocalConfigReader.GetItemConfig(int.Parse(id));
			if (item != null) {
				WinnableThemeConfig config = ThemeLocalConfigReader.GetWinnableThemeConfig();
				bean.winCount = config.winCounts[item.winOrder];
                bean.tab = item.tab;
			}
		}

		return bean;
	}
}
