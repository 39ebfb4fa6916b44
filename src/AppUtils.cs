using UnityEngine;

/// <summary>
/// Static bridge from game code to the Android activity and host-side classes; most calls go
/// through UnityPlayer.currentActivity and only make sense on a device.
/// </summary>
public class AppUtils
{
    /// <summary>
    /// Cached host probe result: 0 = not yet probed, 1 = host present, -1 = probe failed. It is
    /// never reset, so the first probe decides for the whole session.
    /// </summary>
    static int sAndroidHost = 0;
    static string[] sSign = { "5ZXV7Z66V0XW6886ZWYY9VYXV5VVW09X4U56661Y" };

    /// <summary>
    /// Probes once by calling isHost on the current activity; any exception (method missing, no
    /// JNI) marks the host as absent, and later calls return the cached answer.
    /// </summary>
    static bool HasAndroidHost()
    {
        if (0 == sAndroidHost)
        {
            AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
            try
            {
                activity.Call("isHost");
                sAndroidHost = 1;
            }
            catch (System.Exception)
            {
                sAndroidHost = -1;
                Debug.Log("HasAndroidHost: -1");
            }
        }
        
        return sAndroidHost > 0;
    }

    /// <summary>
    /// Quits the app unless the first signing certificate, after the host-side dt/bths/sds
    /// transforms, equals one entry of sSign. It does nothing when no host is detected.
    /// </summary>
    public static void VerifyHostSignature()
    {
        if(!HasAndroidHost())
        {
            return;
        }

        // Stays empty if any JNI step throws or no signature is found, and that empty value then
        // goes into the comparison below.
        string sign = string.Empty;

        try
        {
            AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
            string packageName = activity.Call<string>("getPackageName");
            // 0x40 is Android's PackageManager.GET_SIGNATURES flag; without it the signatures
            // field of the PackageInfo is not filled in.
            int flags = 0x00000040;
            AndroidJavaObject pkgInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, flags);
            AndroidJavaObject signatures = pkgInfo.Get<AndroidJavaObject>("signatures");
            // A null Java array gives a zero raw pointer, and converting it would fail, so that
            // case is checked before the conversion.
            System.IntPtr ptr = signatures.GetRawObject();
            if(System.IntPtr.Zero != ptr)
            {
                AndroidJavaObject[] jvals = AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]>(signatures.GetRawObject());
                if(jvals.Length > 0)
                {
                    // Only the first certificate is used; any further signers are ignored.
                    AndroidJavaObject sig = jvals[0].Call<AndroidJavaObject>("toByteArray");
                    sig = activity.Call<AndroidJavaObject>("dt", sig, "SHA");
                    string hex = activity.Call<string>("bths", sig);
                    sign = activity.Call<string>("sds", hex);
                }
            }
        }
        catch(System.Exception)
        {
            
        }

        // isMatch is true while no entry has matched; a match clears it, and only a non-matching
        // result reaches Application.Quit.
        bool isMatch = true;
        foreach(string s in sSign)
        {
            if(s.Equals(sign))
            {
                isMatch = false;
            }
        }

        if(isMatch)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Converts the int tab to its decimal text (7 becomes "7") and forwards it to the string
    /// overload.
    /// </summary>
    public static void Upload101(string operationCode, string statisticsObject, string entrance, int tabId, bool success = true)
    {
        var tabStr = tabId + string.Empty;
        Upload101(operationCode, statisticsObject, entrance, tabStr, success);
    }

    /// <summary>
    /// Forwards one 101-type statistics record to the host's StatisticsUploader singleton, built
    /// from the current activity. It is a no-op without a host.
    /// </summary>
    public static void Upload101(string operationCode, string statisticsObject, string entrance, string tabId, bool success = true)
    {
        if(!HasAndroidHost())
        {
            return;
        }

        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass statCls = new AndroidJavaClass("com.jalmedex.card.statistics.StatisticsUploader");
        AndroidJavaObject statObj = statCls.CallStatic<AndroidJavaObject>("getInstance", activity);
        statObj.Call("upload101Statistics", operationCode, statisticsObject, entrance, tabId, success);
    }

    /// <summary>
    /// Entrance-only shortcut: tab 0 and success true.
    /// </summary>
    public static void Upload101WithEntrance(string operationCode, string statisticsObject = "", string entrance = "")
    {
        Upload101(operationCode, statisticsObject, entrance, 0, true);
    }

    /// <summary>
    /// Tab-only shortcut: empty entrance and success true.
    /// </summary>
    public static void Upload101WithTab(string operationCode, string statisticsObject, int tabId = 0)
    {
        Upload101(operationCode, statisticsObject, string.Empty, tabId, true);
    }

    /// <summary>
    /// Uses the three-argument upload103Statistics with no entrance; Upload103 below passes the
    /// entrance last, so the two calls reach different Java overloads.
    /// </summary>
    public static void Upload103WithTab(string operationCode, string statisticsObject, int tabId)
    {
        if (!HasAndroidHost())
        {
            return;
        }

        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass statCls = new AndroidJavaClass("com.jalmedex.card.statistics.StatisticsUploader");
        AndroidJavaObject statObj = statCls.CallStatic<AndroidJavaObject>("getInstance", activity);
        statObj.Call("upload103Statistics", operationCode, statisticsObject, tabId);
    }

    public static void Upload103(string operationCode, string statisticsObject, string entrance, int tabId)
    {
        if (!HasAndroidHost())
        {
            return;
        }

        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass statCls = new AndroidJavaClass("com.jalmedex.card.statistics.StatisticsUploader");
        AndroidJavaObject statObj = statCls.CallStatic<AndroidJavaObject>("getInstance", activity);
        statObj.Call("upload103Statistics", operationCode, statisticsObject, tabId, entrance);
    }

    public static void PlayVideo(string fileName)
    {
    }

    /// <summary>
    /// The Java sendMessage overload is chosen by argument count and types, so the extra string and
    /// the delay must keep their positions and types.
    /// </summary>
    public static void SendHostMessage(int what, int arg1 = 0, int arg2 = 0)
    {
        if(!HasAndroidHost())
        {
            return;
        }

        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call("sendMessage", what, arg1, arg2);
    }

    public static void SendHostMessage(int what, int arg1, int arg2, string extra)
    {
        if (!HasAndroidHost())
        {
            return;
        }

        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call("sendMessage", what, arg1, arg2, extra);
    }

    /// <summary>
    /// This overload calls the Java method "PostHostMessage", while the overload that takes extra
    /// calls "PostMessage". Both names must exist on the activity.
    /// </summary>
    public static void PostHostMessage(int what, int arg1, int arg2, long delay)
    {
        if (!HasAndroidHost())
        {
            return;
        }

        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        // delay is a C# long and is passed as a Java long, so the Java signature has to take a
        // long.
        activity.Call("PostHostMessage", what, arg1, arg2, delay);
    }

    public static void PostHostMessage(int what, int arg1, int arg2, string extra, long delay)
    {
        if (!HasAndroidHost())
        {
            return;
        }

        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call("PostMessage", what, arg1, arg2, extra, delay);
    }

    /// <summary>
    /// Reachability only reports whether a network route exists; it does not prove a server can be
    /// reached.
    /// </summary>
    public static bool IsNetworkConnected()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Returns an empty string without a host, so callers must handle "" as well as a real path.
    /// </summary>
    public static string GetInternalStorage()
    {
        if (!HasAndroidHost())
        {
            return string.Empty;
        }

        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        return activity.Call<string>("getInternalStorage");
    }

    /// <summary>
    /// UAC calls skip the host check, so they throw if the tracker class or activity is missing.
    /// </summary>
    public static void UACTrackEvent(string eventName)
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass clsUAC = new AndroidJavaClass("com.jalmedex.card.uac.UACTracker");
        clsUAC.CallStatic("trackEvent", activity, eventName);
    }

    public static void UACTrackEvent(string eventName, int count)
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass clsUAC = new AndroidJavaClass("com.jalmedex.card.uac.UACTracker");
        clsUAC.CallStatic("trackEvent", activity, eventName, count);
    }

    /// <summary>
    /// Read from the Java BuildConfig on every access; nothing is cached.
    /// </summary>
    public static int VERSION_CODE
    {
        get
        {
            AndroidJavaClass buildConfigCls = new AndroidJavaClass("com.jalmedex.card.solitairefree.BuildConfig");
            return buildConfigCls.GetStatic<int>("VERSION_CODE");
        }
    }

    public static string VERSION_NAME
    {
        get
        {
            AndroidJavaClass buildConfigCls = new AndroidJavaClass("com.jalmedex.card.solitairefree.BuildConfig");
            return buildConfigCls.GetStatic<string>("VERSION_NAME");
        }
    }

    /// <summary>
    /// The value comes from the A/B-test SDK and is fetched again on each read.
    /// </summary>
    public static int botBannerConfig
    {
        get
        {
            AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass clsAbtest = new AndroidJavaClass("com.jalmedex.card.outside.AbtestSdk");
            return clsAbtest.CallStatic<int>("getBotBannerConfig", activity);
        }
    }

    /// <summary>
    /// Loads an R.mipmap resource by field name into an RGBA32 texture with mip chain off and
    /// linear color. An unknown name throws from GetStatic.
    /// </summary>
    public static Texture2D ReadNativeImage(string name, int width, int height)
    {
        // The width and height are only initial sizes; LoadImage resizes the texture to the
        // decoded image.
        var texture = new Texture2D(width, height, TextureFormat.RGBA32, false, true);

        AndroidJavaClass clrR = new AndroidJavaClass("com.jalmedex.card.solitairefree.R$mipmap");
        int id = clrR.GetStatic<int>(name);

        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject resources = activity.Call<AndroidJavaObject>("getResources");
        AndroidJavaObject stream = resources.Call<AndroidJavaObject>("openRawResource", id);

        var list = new System.Collections.Generic.List<byte>();
        // Reads one byte per JNI call until read() returns -1, the end of the stream. This is slow
        // for large images but needs no Java byte-array marshalling.
        while (true)
        {
            var read = stream.Call<int>("read");
            if (read == -1)
            {
                break;
            }

            list.Add((byte)read);
        }

        // Closed only on the normal path; an exception inside the loop leaves the stream open.
        stream.Call("close");

        // LoadImage expects encoded PNG or JPG bytes and replaces the texture's contents.
        texture.LoadImage(list.ToArray());
        texture.Apply();
        return texture;
    }

    public static int GetAppInstallTimeHour()
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass clsAppUtil = new AndroidJavaClass("com.jalmedex.card.util.AppUtil");
        return clsAppUtil.CallStatic<int>("getAppInstallTimeHour", activity);
    }

    public static void SendFeedBack(string content)
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass clsFeedBack = new AndroidJavaClass("com.jalmedex.card.rating.FeedBackRequest");
        clsFeedBack.CallStatic("sendFeedBack", activity, content);
    }

    public static void GotoPlayStore()
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass clsAppUtil = new AndroidJavaClass("com.jalmedex.card.util.AppUtil");
        clsAppUtil.CallStatic("goToGooglePlayStore", activity);
    }

    /// <summary>
    /// Reads from the "Solitaire" preference file in mode 0, which is Context.MODE_PRIVATE.
    /// defaultValue is returned when the key is absent.
    /// </summary>
    public static int GetSharedPreferences(string key, int defaultValue)
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject sp = activity.Call<AndroidJavaObject>("getSharedPreferences", "Solitaire", 0);
        return sp.Call<int>("getInt", key, defaultValue);
    }

    /// <summary>
    /// Parses the comma-separated list from the A/B SDK, so "3,5,9" gives [3,5,9]. A null string
    /// gives null, and a non-numeric or empty element (e.g. from "" or "1,,2") makes int.Parse
    /// throw.
    /// </summary>
    public static int[] winnableThemeItems
    {
        get
        {
            AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass clsAbtest = new AndroidJavaClass("com.jalmedex.card.outside.AbtestSdk");
            string items = clsAbtest.CallStatic<string>("getWinnableBackdrops", activity);

            if (null != items)
            {
                string[] arr = items.Split(',');
                int[] ret = new int[arr.Length];
                for (int i = 0; i < ret.Length; ++i)
                {
                    ret[i] = int.Parse(arr[i]);
                }
                return ret;
            }
            return null;
        }
    }

    public static bool isInterstitialWild
    {
        get { return true; }
    }

    /// <summary>
    /// Fills the host cache before telling the activity; launchFinish itself is called even when no
    /// host was found and throws if it is absent.
    /// </summary>
    public static void TellAndroidLaunchFinish()
    {
        HasAndroidHost();
        
        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call("launchFinish");
    }

    /// <summary>
    /// Calls static members on GameApplication without an activity argument, so no host check
    /// applies.
    /// </summary>
    public static int GetRewardCoinsOnEnter()
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.jalmedex.card.solitairefree.GameApplication");
        return cls.CallStatic<int>("getRewardCoinsOnEnter");
    }

    public static void AddRewardCoinsOnEnter(int coins)
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.jalmedex.card.solitairefree.GameApplication");
        cls.CallStatic("addRewardCoinsOnEnter", coins);
    }

    public static long GetLastEnterTime()
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        return activity.Call<long>("getLastEnterTime");
    }

    public static string GetRequestPhead()
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.jalmedex.card.store.InnerStoreConstants");
        return cls.CallStatic<string>("getPHead");
    }

    public static bool autoCollectInterstitialSwitch
    {
        get
        {
            AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass clsAbtest = new AndroidJavaClass("com.jalmedex.card.outside.AbtestSdk");
            return clsAbtest.CallStatic<bool>("getAutoCollectInterstitialSwitch", activity);
        }
    }

    public static bool giftboxSwitch
    {
        get
        {
            AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass clsAbtest = new AndroidJavaClass("com.jalmedex.card.outside.AbtestSdk");
            return clsAbtest.CallStatic<bool>("getGiftboxSwitch", activity);
        }
    }

    /// <summary>
    /// Asks the activity to show its name toast; the log entry marks the over-length-text case.
    /// </summary>
    public static void ShowToast()
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call("showNameToast");//调用从安卓那边传回

        Debug.Log(">>>字数超标");
    }
}
