/*
 * Finds and caches preview thumbnails for theme beans. LoadThumb downloads a network bean's
 * thumbnail to a temporary cache file named by the URL's MD5, unless that file already exists.
 * Once a download succeeds, observers are notified with the bean id. GetThumbTexture looks for a
 * thumbnail in the local bundle, the downloaded bundle or the cache file, and loads a cache file
 * asynchronously through a LoadTextureTask on WWWExecutor. CheckIfThumbHasLoad runs the same
 * source checks as a yes-or-no test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ThemeThumbLoader : Observable {
	/// <summary>
	/// Paths inside a bundle, relative to the bean's asset parent folder and without extension;
	/// .png is tried before .jpg.
	/// </summary>
	public const string FILE_PATH_THEME_THUMB = "Thumb/thumb";
	public const string FILE_PATH_BACKDROP_THUMB = "Backdrop/Thumb/desk";
	public const string FILE_PATH_CARD_FACE_THUMB = "CardFace/Thumb/thumb";
	public const string FILE_PATH_CARD_BACK_THUMB = "CardBack/Thumb/thumb";
	private static ThemeThumbLoader mInstance;

	/// <summary>
	/// The constructor is private, so the lazily created static instance is the only one.
	/// </summary>
	private ThemeThumbLoader() {
	}
	
	public static ThemeThumbLoader instance {
		get {
			if (mInstance == null) {
				mInstance = new ThemeThumbLoader ();
			}
			return mInstance;
		}
	}

	/// <summary>
	/// The cache file name is the MD5 of the URL, the same in every run, so a thumbnail cached
	/// once is found again at the next launch.
	/// </summary>
	public static string GetCacheFullPath(string url) {
		string fileName = Cipher.EncryptMD5 (url);
		return Path.Combine (Application.temporaryCachePath, fileName);
	}


	public void LoadThumb(ThemeBean bean) {
		// Local-bundle beans are skipped because GetThumbTexture reads their thumbnails straight
		// from the bundle.
		if (bean.bundleType == ThemeParser.BUNDLE_TYPE_NET) {
			new DownloadThumbTask (bean).Download (OnTaskComplete);
		}
	}

	public void LoadThumbs (List<ThemeBean> beans)
	{
		foreach (ThemeBean bean in beans) {
			LoadThumb (bean);
		}
	}

	/// <summary>
	/// Runs only after a successful download; observers receive the bean id, not the bean.
	/// </summary>
	public void OnTaskComplete(ThemeBean bean) {
		NotifyObservers (bean.id);
	}

    /// <summary>
    /// Local beans, and beans whose bundle file exists, call back at once with a second argument of
    /// false and return null. A network bean with only a cached thumbnail returns the queued
    /// LoadTextureTask, whose callback later passes true. If neither file exists, nothing is called
    /// back and null is returned.
    /// </summary>
    public LoadTextureTask GetThumbTexture (ThemeBean bean, ThemeConfigType configType, Action<Texture2D, bool> callback)
    {
        string path = GetThumbFilePath (configType);
        if (bean.bundleType == ThemeParser.BUNDLE_TYPE_LOCAL) {
            string parentPath = ThemePathUtils.GetAssetParentPath (bean.id + string.Empty);
            AssetBundle bundle = AssetBundleUtils.LoadFromLocalFile (ThemePathUtils.GetBundlePath (bean.id + string.Empty, false));
            string filePath = Path.Combine (parentPath, path + ".png");
            Texture2D texture = bundle.LoadAsset<Texture2D> (filePath);
            // If neither .png nor .jpg is in the bundle, the callback receives null.
            if (texture == null) {
                filePath = Path.Combine (parentPath, path + ".jpg");
                texture = bundle.LoadAsset<Texture2D> (filePath);
            }

            callback (texture, false);
        } else {
            string cacheFileName = GetCacheFullPath (bean.thumbUrl);
            string bundlePath = ThemePathUtils.GetBundlePath (bean.id + string.Empty, false);
            // A downloaded bundle takes priority over the cached thumbnail file.
            if (File.Exists (bundlePath)) {
                Debug.Log (">>>File Exists" + bundlePath);
                Texture2D texture = MyGetAsset (bundlePath, path, bean.id);
                callback (texture, false);
            } else if (File.Exists (cacheFileName)) {
                Debug.Log (">>>cacheFileName Exists" + cacheFileName);
                return new LoadTextureTask (cacheFileName, callback).Load ();
            }
        }
        return null;
    }

    /// <summary>
    /// Looks under the folder for the bean id first, then under the folder for the id minus
    /// THEME_VERSION_DIS, the same id offset ThemeStore treats as one theme.
    /// </summary>
    private Texture2D MyGetAsset (string bundlePath, string filePath, int id)
    {
        AssetBundle ab = AssetBundleUtils.LoadFromLocalFile (bundlePath);
        string parentPath = ThemePathUtils.GetAssetParentPath (id + string.Empty);
        Texture2D tex = MyGetPngOrJpg (ab, parentPath, filePath);
        if (tex == null) {
            parentPath = ThemePathUtils.GetAssetParentPath (id - ResConfig.THEME_VERSION_DIS + string.Empty);
            tex = MyGetPngOrJpg (ab, parentPath, filePath);
        }
        return tex;
    }

    private Texture2D MyGetPngOrJpg (AssetBundle bundle, string pathParent, string filePath)
    {
        string path = Path.Combine (pathParent, filePath + ".png");
        Texture2D texture = bundle.LoadAsset<Texture2D> (path);
        if (texture == null) {
            path = Path.Combine (pathParent, filePath + ".jpg");
            texture = bundle.LoadAsset<Texture2D> (path);
        }
        return texture;
    }

    /// <summary>
    /// Checks the same sources as GetThumbTexture: true for local beans or when the bundle or cache
    /// file exists, without checking that the file holds a texture.
    /// </summary>
    public bool CheckIfThumbHasLoad (ThemeBean bean)
    {
        if (bean.bundleType == ThemeParser.BUNDLE_TYPE_LOCAL) {
            return true;
        }

        string cacheFileName = GetCacheFullPath (bean.thumbUrl);
        string bundlePath = ThemePathUtils.GetBundlePath (bean.id + string.Empty, false);
        if (File.Exists (bundlePath)) {
            return true;
        }
        if (File.Exists (cacheFileName)) {
            return true;
        }
        return false;
    }

    private string GetThumbFilePath (ThemeConfigType type)
    {
        string path;
        switch (type) {
        case ThemeConfigType.Backdrop:
            {
                path = FILE_PATH_BACKDROP_THUMB;
                break;
            }
        case ThemeConfigType.MainTheme:
            {
                path = FILE_PATH_THEME_THUMB;
                break;
            }
        case ThemeConfigType.CardBack:
            {
                path = FILE_PATH_CARD_BACK_THUMB;
                break;
            }
        case ThemeConfigType.CardFace:
            {
                path = FILE_PATH_CARD_FACE_THUMB;
                break;
            }
        default:
            path = string.Empty;
            break;
        }
        return path;
    }

    /// <summary>
    /// Downloads one bean's thumbnail to its cache path and reports the outcome through Upload101
    /// under an event name chosen by the bean's kind.
    /// </summary>
    private class DownloadThumbTask : DownloadTask {
        private ThemeBean bean;
        private Action<ThemeBean> doneAction;

        public DownloadThumbTask (ThemeBean bean) : 
            base (bean.thumbUrl, ThemeThumbLoader.GetCacheFullPath (bean.thumbUrl), null, null)
        {
            this.bean = bean;
            this.taskCompleteAction = OnDownLoadComplete;
        }

        public string tag {
            get {
                return "DownloadThumbTask";
            }
        }

        public void Download (Action<ThemeBean> doneAction)
        {
            this.doneAction = doneAction;

            // When the cache file already exists there is no download and no doneAction call, so
            // observers are not notified for thumbnails already cached.
            if (!File.Exists (mSavePath)) {
                Start ();
            }
        }

        public void OnDownLoadComplete (int responseCode, string error)
        {
            string descText = string.Empty;
            switch (bean.type) {
            case ThemeConfigType.Backdrop:
                descText = "solitaire_background_preview";
                break;
            case ThemeConfigType.CardBack:
                descText = "solitaire_cardback_preview";
                break;
            case ThemeConfigType.CardFace:
                descText = "solitaire_cardface_preview";
                break;
            case ThemeConfigType.MainTheme:
                descText = "solitaire_theme_preview";
                break;
            default:
                break;
            }

            // On success it invokes doneAction and uploads the bean id with 1; on failure it skips
            // doneAction and uploads the response code with 0.
            if (responseCode == WWWUtils.RESPONSE_CODE_SUCCESS) {
                if (doneAction != null) {
                    doneAction.Invoke (bean);
                }
                AppUtils.Upload101 (descText, string.Empty, bean.id + string.Empty, 1, true);
            } else {
                AppUtils.Upload101 (descText, responseCode + string.Empty, bean.id + string.Empty, 0, true);
            }
        }
    }
}

public class LoadTextureTask : WWWExecutor.Task
{
    private string mFilePath;
    private Action<Texture2D, bool> mCallback;
    private bool _isCancelled;

    public LoadTextureTask (string filePath, Action<Texture2D, bool> callback = null)
    {
        mFilePath = filePath;
        mCallback = callback;
    }

    public string url {
        get {
            return "file://" + mFilePath;
        }
    }

    public string tag {
        get {
            return "LoadTextureTask";
        }
    }

    public bool isCancelled {
        get { return _isCancelled; }
        set { _isCancelled = value; }
    }

    public LoadTextureTask Load ()
    {
        WWWExecutor.Instance.AddTask (this);
        return this;
    }

    public void OnProgressChange (float progress)
    {
    }

    /// <summary>
    /// Detaches the callback so a later completion does nothing; isCancelled is left unchanged.
    /// </summary>
    public void RemoveCallBack ()
    {
        if (mCallback != null) {
            mCallback = null;
        }
    }

    public void OnTaskComplete (WWW loader)
    {
        if (mCallback != null) {
            mCallback (loader.texture, true);
        }
    }
}
