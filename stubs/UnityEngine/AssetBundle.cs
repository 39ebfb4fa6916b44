// Stands in for Unity's AssetBundle. A bundle file here is a zip whose entry names are the
// asset names (e.g. "Assets/Theme/1000000/CardFace/card_1d.png"). LoadAsset finds an entry by
// its full name or its file name, with or without the extension, ignoring case, and makes:
// Texture2D / Sprite from .png or .jpg bytes (size from the header; sprites pivot in the
// centre, 100 pixels per unit), GameObject prefab assets from .prefab entries (prefab views, read
// as Resources.Load reads them), TextAsset from any entry, Font named after any entry. The
// same asset is returned until destroyed. An absent asset gives null; an absent or unreadable
// file, or a file already open in another live bundle, gives null with an error logged, as in
// Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> sOpenBundles = new List<AssetBundle>();

        private string mPath;
        private readonly List<string> mNames = new List<string>();
        private readonly Dictionary<string, byte[]> mData = new Dictionary<string, byte[]>();
        // Entry name + "|" + type name -> the asset made from it.
        private readonly Dictionary<string, Object> mAssets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            AssetBundle bundle = new AssetBundle();
            try
            {
                bundle.mPath = Path.GetFullPath(path);
                using (ZipArchive zip = ZipFile.OpenRead(bundle.mPath))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWith("/"))
                        {
                            continue;
                        }
                        using (Stream stream = entry.Open())
                        using (MemoryStream buffer = new MemoryStream())
                        {
                            stream.CopyTo(buffer);
                            bundle.mNames.Add(entry.FullName);
                            bundle.mData[entry.FullName] = buffer.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            sOpenBundles.RemoveAll(open => open == null);
            if (sOpenBundles.Exists(open => open.mPath == bundle.mPath))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            bundle.name = Path.GetFileName(bundle.mPath);
            sOpenBundles.Add(bundle);
            return bundle;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        public Object LoadAsset(string name, Type type)
        {
            string entry = FindEntry(name, type);
            return entry == null ? null : LoadEntry(entry, type);
        }

        public bool Contains(string name)
        {
            return FindEntry(name, typeof(Object)) != null;
        }

        /// <summary>
        /// The entry names in lower case, as Unity lists asset paths.
        /// </summary>
        public string[] GetAllAssetNames()
        {
            return mNames.ConvertAll(entry => entry.ToLowerInvariant()).ToArray();
        }

        /// <summary>
        /// Closes the bundle (it then compares equal to null); true also destroys the assets
        /// taken from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in mAssets.Values)
                {
                    if (asset != null)
                    {
                        DestroyImmediate(asset);
                    }
                }
            }
            mAssets.Clear();
            mNames.Clear();
            mData.Clear();
            sOpenBundles.Remove(this);
            DestroyImmediate(this);
        }

        private string FindEntry(string name, Type type)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            // The full name first, then the looser forms.
            foreach (string entry in mNames)
            {
                if (Same(entry, name) && CanMake(entry, type))
                {
                    return entry;
                }
            }
            foreach (string entry in mNames)
            {
                if ((Same(Path.ChangeExtension(entry, null), name) || Same(Path.GetFileName(entry), name)
                    || Same(Path.GetFileNameWithoutExtension(entry), name)) && CanMake(entry, type))
                {
                    return entry;
                }
            }
            return null;
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsImage(string entry)
        {
            string extension = Path.GetExtension(entry).ToLowerInvariant();
            return extension == ".png" || extension == ".jpg" || extension == ".jpeg";
        }

        private static bool CanMake(string entry, Type type)
        {
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture))
            {
                return IsImage(entry);
            }
            if (type == typeof(GameObject))
            {
                return Path.GetExtension(entry).ToLowerInvariant() == ".prefab";
            }
            return type == typeof(Object) || type == typeof(TextAsset) || type == typeof(Font);
        }

        private Object LoadEntry(string entry, Type type)
        {
            if (type == typeof(Texture) || (type == typeof(Object) && IsImage(entry)))
            {
                type = typeof(Texture2D);
            }
            else if (type == typeof(Object))
            {
                type = typeof(TextAsset);
            }
            string key = entry + "|" + type.Name;
            Object asset;
            if (mAssets.TryGetValue(key, out asset) && asset != null)
            {
                return asset;
            }
            asset = MakeAsset(entry, type);
            mAssets[key] = asset;
            return asset;
        }

        private Object MakeAsset(string entry, Type type)
        {
            byte[] data = mData[entry];
            string assetName = Path.GetFileNameWithoutExtension(entry);
            Object asset;
            if (type == typeof(Texture2D))
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(data);
                asset = texture;
            }
            else if (type == typeof(Sprite))
            {
                Texture2D texture = (Texture2D)LoadEntry(entry, typeof(Texture2D));
                asset = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Font))
            {
                asset = new Font(assetName);
            }
            else if (type == typeof(GameObject))
            {
                asset = PrefabLoader.Load(System.Text.Encoding.UTF8.GetString(data), mPath + "!" + entry, assetName);
            }
            else
            {
                asset = new TextAsset(data);
            }
            asset.name = assetName;
            return asset;
        }
    }
}
