// Stand-in for UnityEngine.Resources: loads src/Resources/<path>.<ext> (the folder can be set
// with SOLITAIRE_RESOURCES). .prefab -> prefab asset (GameObject), .json/.txt/.bytes ->
// TextAsset, .png/.jpg -> Texture2D or Sprite. Assets are cached; a missing one gives null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml" };
        private static readonly string[] s_ImageExtensions = { ".png", ".jpg" };
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string basePath = Path.Combine(EnginePaths.ResourcesRoot, path);
            string key = basePath + "|" + systemTypeInstance.FullName;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached)
            {
                return cached;
            }
            Object asset = LoadUncached(basePath, systemTypeInstance);
            if ((object)asset != null)
            {
                s_Cache[key] = asset;
            }
            return asset;
        }

        /// <summary>
        /// This only drops cache entries, so the next Load builds a new object, and the asset
        /// itself is left as is. GameObjects and Components are accepted here, which Unity rejects.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            List<string> keys = new List<string>();
            foreach (KeyValuePair<string, Object> pair in s_Cache)
            {
                if (ReferenceEquals(pair.Value, assetToUnload))
                {
                    keys.Add(pair.Key);
                }
            }
            foreach (string key in keys)
            {
                s_Cache.Remove(key);
            }
        }

        internal static void ResetState()
        {
            s_Cache.Clear();
        }

        private static string FindFile(string basePath, string[] extensions)
        {
            foreach (string extension in extensions)
            {
                if (File.Exists(basePath + extension))
                {
                    return basePath + extension;
                }
            }
            return null;
        }

        private static Object LoadUncached(string basePath, Type type)
        {
            string assetName = Path.GetFileName(basePath);
            string file;
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                file = FindFile(basePath, new[] { ".prefab" });
                if (file != null)
                {
                    GameObject prefab = PrefabLoader.Load(file, assetName);
                    if (type == typeof(Object) || type == typeof(GameObject))
                    {
                        return prefab;
                    }
                    return prefab.GetComponent(type);
                }
                if (type != typeof(Object))
                {
                    return null;
                }
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                file = FindFile(basePath, s_TextExtensions);
                if (file != null)
                {
                    TextAsset text = new TextAsset(File.ReadAllBytes(file));
                    text.name = assetName;
                    return text;
                }
            }
            if (type == typeof(Sprite))
            {
                Texture2D texture = Load(basePath, typeof(Texture2D)) as Texture2D;
                if ((object)texture == null)
                {
                    return null;
                }
                Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite.name = assetName;
                return sprite;
            }
            if (type.IsAssignableFrom(typeof(Texture2D)))
            {
                file = FindFile(basePath, s_ImageExtensions);
                if (file != null)
                {
                    Texture2D texture = new Texture2D(2, 2);
                    texture.LoadImage(File.ReadAllBytes(file));
                    texture.name = assetName;
                    return texture;
                }
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Object) && FileWithAnyExtension(basePath))
            {
                Object asset;
                try
                {
                    asset = (Object)Activator.CreateInstance(type, true);
                }
                catch (MissingMethodException)
                {
                    return null;
                }
                asset.name = assetName;
                return asset;
            }
            return null;
        }

        private static bool FileWithAnyExtension(string basePath)
        {
            string dir = Path.GetDirectoryName(basePath);
            if (!Directory.Exists(dir))
            {
                return false;
            }
            return Directory.GetFiles(dir, Path.GetFileName(basePath) + ".*").Length > 0;
        }
    }
}
