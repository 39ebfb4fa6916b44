/*
 * Keeps the saved theme selection in a JSON object under KEY_THEME_CONFIG and notifies observers
 * when it changes. The object holds one id per ThemeConfigType plus the last chosen card face and
 * card back. A lazily created singleton loads or seeds it, and ChangeConfig updates it, saves it
 * and notifies observers with the affected type. BaseChild components register in Awake, apply in
 * Start and reapply on notification, loading assets from the applied id's bundle through the
 * AssetBundleUtils cache. SpriteChild adds sprite handling with fallbacks to built-in Resources,
 * and isCommonTheme switches some parts to those resources.
 */
using Object = UnityEngine.Object;
using UnityEngine;
using SimpleJSON;

public class GameTheme : Observable
{
    private const string TAG = "[GameTheme]";
    private static GameTheme sInstance;

    const string KEY_THEME_CONFIG = "GT";
    const string KEY_LAST_SELECTED_CARDFACE = "last_selected_cardface";
    const string KEY_LAST_SELECTED_CARDBACK = "last_selected_cardback";

    const string DEFAULT_NAV_MODE_IMAGE = "Default/mode";

    public const int DEFAULT_THEME_ID = 1000000;

    /// <summary>
    /// Keys are ThemeConfigType names plus the two last-selected keys; every value is an id string.
    /// </summary>
    JSONObject mConfig;

    /// <summary>
    /// True when the backdrop id differs from the main theme id; set in the constructor and again
    /// on each ChangeConfig.
    /// </summary>
    bool isCommonTheme;

    GameTheme()
    {
        mConfig = Prefs.Instance.GetJson(KEY_THEME_CONFIG);
        if (mConfig.Count == 0)//空的情况，有3种情况：1、第一次进入游戏；2、从独立背景切回游戏；3、独立背景被隐藏后改回游戏
        {
            // "selected_background" is used when present, otherwise "selected_theme"; a stored
            // value that is not positive falls back to DEFAULT_THEME_ID.
            bool legacyMark = Prefs.Instance.ContainsKey("selected_background");//加载以前的背景，以后就没用了
            int legacyBackgroud = -1;
            if (legacyMark)
            {
                legacyBackgroud = Prefs.Instance.GetInt("selected_background");
            }
            else
            {
                legacyBackgroud = Prefs.Instance.GetInt("selected_theme");
            }

            if (legacyBackgroud > 0)
            {
                mConfig[ThemeConfigType.Backdrop.ToString()] = legacyBackgroud + "";
            }
            else
            {
                mConfig[ThemeConfigType.Backdrop.ToString()] = GameTheme.DEFAULT_THEME_ID + "";
            }

            mConfig[ThemeConfigType.CardFace.ToString()] = GameTheme.DEFAULT_THEME_ID + "";
            mConfig[ThemeConfigType.CardBack.ToString()] = GameTheme.DEFAULT_THEME_ID + "";
            mConfig[ThemeConfigType.MainTheme.ToString()] = GameTheme.DEFAULT_THEME_ID + "";

            //保存一份
            Prefs.Instance.SetJson(KEY_THEME_CONFIG, mConfig);
            Prefs.Instance.Save();

            //设置拥有数量
            OwnedItems.GetInstance().SetOwnedCount(DEFAULT_THEME_ID, 1);
            OwnedItems.GetInstance().OutputToPrefs();
        }

        // Seeding writes four keys, so a count below six means the last-selected keys are missing;
        // both are then set to DEFAULT_THEME_ID and saved.
        if (mConfig.Count < 6)
        {
            mConfig[KEY_LAST_SELECTED_CARDBACK] = GameTheme.DEFAULT_THEME_ID + "";
            mConfig[KEY_LAST_SELECTED_CARDFACE] = GameTheme.DEFAULT_THEME_ID + "";
            Prefs.Instance.SetJson(KEY_THEME_CONFIG, mConfig);
            Prefs.Instance.Save();
        }

        // Example: backdrop "1000005" with main theme "1000000" gives true; equal ids give false.
        isCommonTheme = !string.Equals(mConfig[ThemeConfigType.Backdrop.ToString()], mConfig[ThemeConfigType.MainTheme.ToString()]);
    }

    public static GameTheme instance
    {
        get
        {
            // Created on first access, and the constructor reads Prefs, so that first access needs
            // Prefs to be usable.
            if (sInstance == null)
            {
                sInstance = new GameTheme();
            }
            return sInstance;
        }
    }


    /// <param name="type"></param>
    /// <param name="value"></param>
    public void ChangeConfig(ThemeConfigType type, string value)
    {
        // A backdrop turns the common-theme mode on and a main theme turns it off, a default
        // backdrop included, since it recurses into MainTheme; card face and back keep it.
        isCommonTheme = type == ThemeConfigType.Backdrop || (isCommonTheme && type != ThemeConfigType.MainTheme);

        switch (type)
        {
            case ThemeConfigType.Backdrop:
                // Choosing the default backdrop is handled as choosing the default main theme.
                if (string.Equals(GameTheme.DEFAULT_THEME_ID + "", value))
                {
                    ChangeConfig(ThemeConfigType.MainTheme, GameTheme.DEFAULT_THEME_ID + "");
                    return;
                }
                mConfig[ThemeConfigType.Backdrop.ToString()] = value;
                // A separate backdrop resets the main theme to the default and restores the last
                // chosen card back and face, because a main theme change overwrites both.
                mConfig[ThemeConfigType.MainTheme.ToString()] = GameTheme.DEFAULT_THEME_ID + "";
                var lastCardface = mConfig[KEY_LAST_SELECTED_CARDFACE];
                var lastCardback = mConfig[KEY_LAST_SELECTED_CARDBACK];
                if (!string.IsNullOrEmpty(lastCardback))
                {
                    mConfig[ThemeConfigType.CardBack.ToString()] = lastCardback;
                }
                if (!string.IsNullOrEmpty(lastCardface))
                {
                    mConfig[ThemeConfigType.CardFace.ToString()] = lastCardface;
                }
                // Observers are told MainTheme, so every child reapplies and not only backdrops.
                type = ThemeConfigType.MainTheme;
                break;
            case ThemeConfigType.CardBack:
                mConfig[ThemeConfigType.CardBack.ToString()] = value;
                // The choice is also kept under the last-selected key so that a later backdrop
                // choice can restore it.
                mConfig[KEY_LAST_SELECTED_CARDBACK] = value;
                break;
            case ThemeConfigType.CardFace:
                mConfig[ThemeConfigType.CardFace.ToString()] = value;
                mConfig[KEY_LAST_SELECTED_CARDFACE] = value;
                break;
            case ThemeConfigType.MainTheme:
                //>>修复为使用老版本的主题时更换资源为老版本
                if (OwnedItems.GetInstance().GetOwnedCount(int.Parse(value)) < ResCenter.Instance.GetItemVersion(int.Parse(value)))
                {//不是当前版本，切换
                    //当前使用的资源为新版本 小于40000的值为目前的版本代号
                    value = (int.Parse(value) - ResConfig.THEME_VERSION_DIS).ToString();
                }

                // Example: value "1040007" with an owned count below the server version becomes
                // "1000007" (1040007 minus 40000), and all four slots get that id; int.Parse
                // throws if value is not a number.
                mConfig[ThemeConfigType.Backdrop.ToString()] = value;
                mConfig[ThemeConfigType.CardBack.ToString()] = value;
                mConfig[ThemeConfigType.CardFace.ToString()] = value;
                mConfig[ThemeConfigType.MainTheme.ToString()] = value;
                break;
            default:
                // Any other type is stored under its own name.
                mConfig[type.ToString()] = value;
                break;
        }

        Prefs.Instance.SetJson(KEY_THEME_CONFIG, mConfig);
        Prefs.Instance.Save();

        // type may have been rewritten to MainTheme in the Backdrop case.
        NotifyObservers(type);
    }

    public string GetAppliedID(ThemeConfigType type)
    {
        return mConfig[type.ToString()];
    }

    /// <summary>
    /// 获取当前ID int值
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetAppliedIDint(ThemeConfigType type)
    {
        return mConfig[type.ToString()].AsInt;
    }

    public bool IsUseCommonTheme()
    {
        return isCommonTheme;
    }

    /// <summary>
    /// ExecuteInEditMode makes Awake, Start and OnDestroy run in the editor too, which is why the
    /// asset code checks Application.isPlaying.
    /// </summary>
    [ExecuteInEditMode]
    public abstract class BaseChild : MonoBehaviour, Observer
    {
        [SerializeField]
        bool _applyConfigOnStart = true;
        public bool applyConfigOnStart
        {
            get { return _applyConfigOnStart; }
            set { _applyConfigOnStart = value; }
        }

        public abstract ThemeConfigType Type { get; }

        public virtual void Awake()
        {
            // Paired with DeleteObserver in OnDestroy; in the editor this access also creates the
            // singleton.
            GameTheme.instance.AddObserver(this);
        }

        public virtual void Start()
        {
            if (applyConfigOnStart)
            {
                ApplyConfig();
            }
        }

        public abstract void ApplyConfig();

        public virtual void OnDestroy()
        {
            GameTheme.instance.DeleteObserver(this);
        }

        public void OnUpdate(Observable o, object arg)
        {
            if (o is GameTheme)
            {
                var type = (ThemeConfigType)arg;

                // Notifications for other types are ignored.
                if (type == ThemeConfigType.MainTheme || type == this.Type)
                {
                    ApplyConfig();
                }
            }
        }

        private string GetCurrentSourceId()
        {
            // In edit mode the default theme is shown and the saved config is not read.
            if (Application.isPlaying)
            {
                return GameTheme.instance.GetAppliedID(Type);
            }
            else
            {
                return GameTheme.DEFAULT_THEME_ID.ToString();
            }
        }

        private AssetBundle GetAssetBundle(out string path)
        {
            path = ThemePathUtils.GetBundlePath(GetCurrentSourceId(), false);
            return AssetBundleUtils.LoadFromLocalFile(path);
        }

        protected virtual string GetAssetPath(ThemeChildType childType)
        {
            return ThemePathUtils.GetBundleAssetPath(GetCurrentSourceId(), childType);
        }

        protected T GetAsset<T>(ThemeChildType childType) where T : Object
        {
            string path;
            var bundle = GetAssetBundle(out path);

            // GetAssetPath is virtual, so a subclass such as CardFace can point at a file inside
            // the child's folder.
            T asset = bundle.LoadAsset<T>(GetAssetPath(childType));

            if (!Application.isPlaying)
            {
                // In the editor the bundle is released with false right after loading, which keeps
                // the loaded asset while the next call loads the bundle again.
                AssetBundleUtils.Unload(path, false);
            }

            if (asset == null)
            {
                Debug.Log(">>>Asset is NULL!  " + path);
            }

            return asset;
        }
    }

    public abstract class SpriteChild : BaseChild
    {
        private const string TAG = "[SpriteChild]";

        public ThemeChildType childType;

        public override void ApplyConfig()
        {

            // In common-theme mode only these three child types come from built-in Resources;
            // every other child still reads the theme bundle.
            if (GameTheme.instance.IsUseCommonTheme() && (childType == ThemeChildType.NavigationBarBg || childType == ThemeChildType.StatusBarBg || childType == ThemeChildType.Foundation))
            {
                string assetPath = ThemePathUtils.GetCommonThemeResPath(childType);
                // An empty path leaves the current sprite unchanged.
                if (!string.IsNullOrEmpty(assetPath))
                {
                    Sprite asset = Resources.Load<Sprite>(assetPath);
                    OnSpriteUpdate(asset);
                }
            }
            else
            {
                Sprite sprite = GetAsset<Sprite>(childType);
                if (sprite == null)
                {
                    Debug.Log(">>>!!NULL  sprite:" + childType);
                    if (childType == ThemeChildType.NavigationBarMode)
                    {
                        // Only the navigation-bar mode child has a fallback; any other child
                        // receives null.
                        sprite = Resources.Load<Sprite>(DEFAULT_NAV_MODE_IMAGE);
                    }
                }


                OnSpriteUpdate(sprite);
            }
        }

        public abstract void OnSpriteUpdate(Sprite sprite);
    }
}
