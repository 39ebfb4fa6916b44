/*
 * Holds the store module and submodule ids for themes, backdrops, card faces and card backs.
 * Built-in defaults can be replaced by RefreshModuleIds with values read from an Android Java
 * class. submoduleNames maps each module id to its submodule ids and their labels "hot", "new" or
 * "all". Because its keys are the ids themselves, it is built in the static constructor and
 * rebuilt after each refresh. GetSubmoduleName looks a label up in it, and the properties expose
 * the current ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResConfig
{
    static string _themeModule = "388";
    static string _themeSubmoduleAll = "105375";

    static string _backdropModule = "376";
    static string _backdropSubmoduleHot = "103301";
    static string _backdropSubmoduleNew = "103303";
    static string _backdropSubmoduleAll = "103299";

    static string _cardfaceModule = "379";
    static string _cardfaceSubmoduleNew = "103317";
    static string _cardfaceSubmoduleHot = "103315";
    static string _cardfaceSubmoduleAll = "103313";

    static string _cardbackModule = "378";
    static string _cardbackSubmoduleNew = "103311";
    static string _cardbackSubmoduleHot = "103309";
    static string _cardbackSubmoduleAll = "103307";

    /// <summary>
    /// Subtracted from a theme id by GameTheme.ChangeConfig when the owned version is behind the
    /// server version.
    /// </summary>
    public static int THEME_VERSION_DIS = 40000;

    /// <summary>
    /// Outer key is a module id, inner key a submodule id, value the list label.
    /// </summary>
    static Dictionary<string, Dictionary<string, string>> submoduleNames;

    static ResConfig()
    {
        // Built before first use, so lookups work with the default ids.
        RefreshSubmoduleNames();
    }

    static void RefreshSubmoduleNames()
    {
        // If refreshed ids ever make two module ids, or two submodule ids of one module, equal,
        // the initializer's Add throws ArgumentException.
        submoduleNames = new Dictionary<string, Dictionary<string, string>>()
        {
            {
                _themeModule, new Dictionary<string, string>(){
                    {_themeSubmoduleAll , "all"}
                }
            },
            {
                _backdropModule, new Dictionary<string,string>(){
                    {_backdropSubmoduleHot, "hot"},
                    {_backdropSubmoduleNew, "new"},
                    {_backdropSubmoduleAll, "all"}
                }
            },
            {
                _cardfaceModule, new Dictionary<string,string>(){
                    {_cardfaceSubmoduleHot, "hot"},
                    {_cardfaceSubmoduleNew, "new"},
                    {_cardfaceSubmoduleAll, "all"}
                }
            },
            {
                _cardbackModule, new Dictionary<string,string>(){
                    {_cardbackSubmoduleHot, "hot"},
                    {_cardbackSubmoduleNew, "new"},
                    {_cardbackSubmoduleAll, "all"}
                }
            },
        };
    }

    public static void RefreshModuleIds()
    {
        // using var disposes the Java class handle when the method returns.
        using var jo = new AndroidJavaClass("com.jalmedex.card.store.InnerStoreConstants");

        int themeType = jo.GetStatic<int>("STORE_TYPE_THEME");
        int backdropType=jo.GetStatic<int>("STORE_TYPE_BACKGOUND");
        int cardBackType=jo.GetStatic<int>("STORE_TYPE_CARDBACK");
        int cardFaceType=jo.GetStatic<int>("STORE_TYPE_CARDFACE");

        // These index constants tell getSubStoreId which list each submodule id belongs to.
        int indexAll = jo.GetStatic<int>("INDEX_LIST_ALL");
        int indexHot = jo.GetStatic<int>("INDEX_LIST_HOT");
        int indexNew = jo.GetStatic<int>("INDEX_LIST_NEW");

        // Each submodule id is requested with its module id, so the module id must be read first.
        _themeModule = jo.CallStatic<string>("getStoreId", themeType);
        _themeSubmoduleAll = jo.CallStatic<string>("getSubStoreId", _themeModule, indexAll);

        _backdropModule = jo.CallStatic<string>("getStoreId", backdropType);
        _backdropSubmoduleHot = jo.CallStatic<string>("getSubStoreId", _backdropModule, indexHot);
        _backdropSubmoduleNew = jo.CallStatic<string>("getSubStoreId", _backdropModule, indexNew);
        _backdropSubmoduleAll = jo.CallStatic<string>("getSubStoreId", _backdropModule, indexAll);

        _cardfaceModule = jo.CallStatic<string>("getStoreId", cardFaceType);
        _cardfaceSubmoduleHot = jo.CallStatic<string>("getSubStoreId", _cardfaceModule, indexHot);
        _cardfaceSubmoduleNew = jo.CallStatic<string>("getSubStoreId", _cardfaceModule, indexNew);
        _cardfaceSubmoduleAll = jo.CallStatic<string>("getSubStoreId", _cardfaceModule, indexAll);

        _cardbackModule = jo.CallStatic<string>("getStoreId", cardBackType);
        _cardbackSubmoduleHot = jo.CallStatic<string>("getSubStoreId", _cardbackModule, indexHot);
        _cardbackSubmoduleNew = jo.CallStatic<string>("getSubStoreId", _cardbackModule, indexNew);
        _cardbackSubmoduleAll = jo.CallStatic<string>("getSubStoreId", _cardbackModule, indexAll);

        // Rebuilding keys the labels by the new ids; without it GetSubmoduleName would search
        // under the old ids and return null.
        RefreshSubmoduleNames();
    }

    public static string GetSubmoduleName(string moduleId, string submoduleId)
    {
        // Stays null when either id is unknown.
        string name = null;

        Dictionary<string, string> dic;
        if (submoduleNames.TryGetValue(moduleId, out dic))
        {
            dic.TryGetValue(submoduleId, out name);
        }

        return name;
    }

    public static string themeModule
    {
        get
        {
            // Each read of this property writes the id to the log.
            Debug.Log(">>>ThemeId:" + _themeModule);
            return _themeModule;
        }
    }

    public static string themeSubModuleAll
    {
        get { return _themeSubmoduleAll; }
    }

    public static string backdropModule
    {
        get { return _backdropModule; }
    }

    public static string backdropSubModuleAll
    {
        get { return _backdropSubmoduleAll; }
    }

    public static string backdropSubModuleHot
    {
        get { return _backdropSubmoduleHot; }
    }

    public static string backdropSubModuleNew
    {
        get { return _backdropSubmoduleNew; }
    }

    public static string cardfaceModule
    {
        get { return _cardfaceModule; }
    }

    public static string cardfaceSubModuleAll
    {
        get { return _cardfaceSubmoduleAll; }
    }

    public static string cardfaceSubModuleHot
    {
        get { return _cardfaceSubmoduleHot; }
    }

    public static string cardfaceSubModuleNew
    {
        get { return _cardfaceSubmoduleNew; }
    }

    public static string cardbackModule
    {
        get { return _cardbackModule; }
    }

    public static string cardbackSubModuleAll
    {
        get { return _cardbackSubmoduleAll; }
    }

    public static string cardbackSubModuleHot
    {
        get { return _cardbackSubmoduleHot; }
    }

    public static string cardbackSubModuleNew
    {
        get { return _cardbackSubmoduleNew; }
    }
}
