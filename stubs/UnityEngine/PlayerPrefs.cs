// Stand-in for UnityEngine.PlayerPrefs: typed key/value settings kept in playerprefs.json under
// Application.persistentDataPath, loaded on first use and written on every change and on Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";

        private static Dictionary<string, object> s_Values;
        private static string s_LoadedFile;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                if (s_Values == null || s_LoadedFile != file)
                {
                    s_Values = Read(file);
                    s_LoadedFile = file;
                }
                return s_Values;
            }
        }

        internal static void ResetState()
        {
            s_Values = null;
            s_LoadedFile = null;
        }

        private static Dictionary<string, object> Read(string file)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            if (!File.Exists(file))
            {
                return values;
            }
            JsonObject root = JsonNode.Parse(File.ReadAllText(file)) as JsonObject;
            if (root == null)
            {
                return values;
            }
            foreach (KeyValuePair<string, JsonNode> entry in root)
            {
                JsonObject typed = entry.Value as JsonObject;
                if (typed == null)
                {
                    continue;
                }
                if (typed["int"] != null)
                {
                    values[entry.Key] = typed["int"].GetValue<int>();
                }
                else if (typed["float"] != null)
                {
                    values[entry.Key] = typed["float"].GetValue<float>();
                }
                else if (typed["string"] != null)
                {
                    values[entry.Key] = typed["string"].GetValue<string>();
                }
            }
            return values;
        }

        private static void Write()
        {
            JsonObject root = new JsonObject();
            foreach (KeyValuePair<string, object> entry in Values)
            {
                JsonObject typed = new JsonObject();
                if (entry.Value is int i)
                {
                    typed["int"] = i;
                }
                else if (entry.Value is float f)
                {
                    typed["float"] = f;
                }
                else
                {
                    typed["string"] = (string)entry.Value;
                }
                root[entry.Key] = typed;
            }
            File.WriteAllText(FilePath, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Write();
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
            Write();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? string.Empty;
            Write();
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is int i ? i : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is float f ? f : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is string s ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Write();
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }

        public static void Save()
        {
            Write();
        }
    }
}
