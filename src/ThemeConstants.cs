/// <summary>
/// Holds compile-time constants for the theme code: a default theme id, a preferences key, a store
/// prefix string, JSON key names and two paths relative to a bundle root.
/// </summary>
public class ThemeConstants {
	public const int THEME_ID_DEFAULT = 1000000;
	public const string THEME_PREFS_JSON_KEY = "GT";
	public const string ITEM_STORE_PREFIX = "com.solitaire.";

	public const string RESULT_JSON_KEY_HOT = "list_hot";
    public const string RESULT_JSON_KEY_NEW = "list_new";
    public const string RESULT_JSON_KEY_ALL = "list_all";
    public const string RESULT_JSON_KEY_VERSION = "version";
    public const string RESULT_JSON_KEY_VERSION_INNER = "updateversion";
    public const string RESULT_JSON_KEY_CONTENTS = "contents";
    public const string RESULT_JSON_KEY_CONTENTS_INFO = "contentInfo";
    public const string RESULT_JSON_KEY_INNER_NAME = "name";
    /// <summary>
    /// The REUSLT spelling is part of these constant names, so references must use it exactly as
    /// written.
    /// </summary>
    public const string REUSLT_JSON_KEY_INNER_ID = "pkgname";
    public const string RESULT_JSON_KEY_INNER_THUMB = "preview";
    public const string REUSLT_JSON_KEY_INNER_URL = "downurl";
    public const string RESULT_JSON_KEY_INNER_VER_NAME = "versionname";
    public const string RESULT_JSON_KEY_INNER_VER_CODE = "versioncode";
    public const string RESULT_JSON_KEY_INNER_PRICE = "price";
    public const string RESULT_JSON_KEY_INNER_PAY_TYPE = "paytype";

	/// <summary>
	/// This matches the Backdrop prefix that ThemePathUtils.GetBundleAssetPath hardcodes
	/// separately. Editing one string does not update the other.
	/// </summary>
	public const string PATH_BUNDLE_INNER_BACKDROP = "Backdrop/desk.jpg";
	public const string PATH_BUNDLE_INNER_BACKDROP_THUMB = "Backdrop/Thumb/desk.png";
}
