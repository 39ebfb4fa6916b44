/*
 * Builds file locations for theme content. Bundle files live on disk under a data path chosen by
 * bundle type and split into folders by the id's type digits. Asset paths sit inside a per-theme
 * folder by ThemeChildType, and common-theme sprites come from fixed Resources paths.
 * GetBundlePath falls back from type folders 4 and above to the folder four lower when the file is
 * absent, unless the caller is saving.
 */
using System.IO;
using UnityEngine;

public class ThemePathUtils {
	private const string PATH_COMMON_THEME_STATUS_BAR_BG = "Sprites/CommonTheme/status_bg";
	private const string PATH_COMMON_THEME_NAVI_BAR_BG = "Sprites/CommonTheme/navigation_bg";
	private const string PATH_COMMON_THEME_FOUNDATION = "Sprites/CommonTheme/foundation";
	private const string PATH_COMMON_THEME_DECK_BANNED = "Sprites/CommonTheme/deck_banned";
	private const string PATH_COMMON_THEME_RECYCLE = "Sprites/CommonTheme/deck_recycle";

	private static string GetDataPath(int bundleType) {
		if (bundleType == ThemeParser.BUNDLE_TYPE_LOCAL) {
			// Local bundles use the app data path with "!assets/" appended directly, while net
			// bundles use the persistent data path.
			return Application.dataPath + "!assets/";
		} else {
			return Application.persistentDataPath;
		}
	}

	/// <summary>
	/// Returns the folder of the theme's config type under the data path of its bundle type.
	/// </summary>
	/// <returns>The parent path.</returns>
	/// <param name="id">Identifier.</param>
	public static string GetParentPath(string id, bool isDefault) {
		// isDefault subtracts 4 from the type number, so type digits 05 map to folder "1" instead
		// of "5".
		int type = isDefault ? (ThemeParser.GetConfigTypeInt(id) - 4) : ThemeParser.GetConfigTypeInt(id);
		return Path.Combine(GetDataPath(ThemeParser.GetBundleType(id)), type + string.Empty);
	}

	public static string GetBundlePath(string id, bool isSave = false) {
		// The primary path is the data path, then the type number, then the source id. For
		// example, id "2051234" gives persistentDataPath/5/1234.
		string path = Path.Combine(GetParentPath(id, false), ThemeParser.GetSourceId(id) + string.Empty);
		Debug.Log (id + ">>>GetBundlePath:" + path);
		// Type numbers below 4 never fall back to another folder.
		if (ThemeParser.GetConfigTypeInt(id) < 4) {
			return path;
		}
		// isSave keeps the primary path even when its file is absent. When loading a missing file,
		// the path switches to the folder four lower, and that path is returned whether or not it
		// exists.
		if (!File.Exists(path) && !isSave) {
			Debug.Log(">>>不存在：" + path);
			path = Path.Combine(GetParentPath(id, true), ThemeParser.GetSourceId(id) + string.Empty);	
			if(File.Exists(path))
			{
				Debug.Log(">>>存在：" + path);
			}
		}
		return path;
	}	

	public static string GetAssetParentPath(string id) {
		return "Assets/Theme/" + id + "/";
	}

	private static string GetSourceDir(ThemeConfigType sourceType) {
		return (int)sourceType + string.Empty;
	}

	/// <summary>
	/// Child types without a common sprite, such as CardBack, map to an empty string.
	/// </summary>
	public static string GetCommonThemeResPath(ThemeChildType childType)
	{
		string path;
		switch (childType)
		{
			case ThemeChildType.NavigationBarBg:
				path = PATH_COMMON_THEME_NAVI_BAR_BG;
				break;
			case ThemeChildType.Foundation:
				path = PATH_COMMON_THEME_FOUNDATION;
				break;
			case ThemeChildType.DeckBaseBanned:
				path = PATH_COMMON_THEME_DECK_BANNED;
				break;
			case ThemeChildType.DeckBaseRecycle:
				path = PATH_COMMON_THEME_RECYCLE;
				break;
			case ThemeChildType.StatusBarBg:
				path = PATH_COMMON_THEME_STATUS_BAR_BG;
				break;
			default:
				path = string.Empty;
				break;
		}
		return path;
	}

	/// <summary>
	/// Unlisted child types leave the prefix empty, so the result is the theme folder itself.
	/// CardFace and Font yield folder paths ending in a slash. For example, id 1051234 with
	/// CardBack gives Assets/Theme/1051234/CardBack/cardback.png.
	/// </summary>
	public static string GetBundleAssetPath(string id, ThemeChildType childType) {
		string path = GetAssetParentPath(id);
		string prefix = string.Empty;

		switch (childType) {
		case ThemeChildType.Backdrop:
			prefix = "Backdrop/desk.jpg";
			break;
		case ThemeChildType.CardBack:
			prefix = "CardBack/cardback.png";
			break;
		case ThemeChildType.CardFace:
			prefix = "CardFace/";
			break;
		case ThemeChildType.StatusBarBg:
			prefix = "StatusBar/Background/bg.png";
			break;
		case ThemeChildType.NavigationBarGame:
			prefix = "Navigation/Button/game.png";
			break;
		case ThemeChildType.NavigationBarMode:
			prefix = "Navigation/Button/mode.png";
			break;
		case ThemeChildType.NavigationBarHints:
			prefix = "Navigation/Button/hint.png";
			break;
		case ThemeChildType.NavigationBarTheme:
			prefix = "Navigation/Button/theme.png";
			break;
		case ThemeChildType.NavigationBarUndo:
			prefix = "Navigation/Button/undo.png";
			break;
		case ThemeChildType.NavigationBarBg:
			prefix = "Navigation/Background/bg.png";
			break;
		case ThemeChildType.AutoCollectButton:
			prefix = "AutoCollect/autocollect.png";
			break;
		case ThemeChildType.DeckBaseBanned:
			prefix = "other/deck_banned.png";
			break;
		case ThemeChildType.DeckBaseRecycle:
			prefix = "other/deck_recycle.png";
			break;
		case ThemeChildType.Foundation:
			prefix = "other/foundation.png";
			break;
		case ThemeChildType.TableauBase:
			prefix = "other/tableau.png";
			break;
		case ThemeChildType.Font:
			prefix = "Font/";
			break;
		case ThemeChildType.FontConfig:
			prefix = "Font/config.json";
			break;
		}
		return Path.Combine(path, prefix);
	}
}
