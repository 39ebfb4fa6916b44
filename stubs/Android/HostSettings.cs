// Stands in for the Android host's build-time and server-side values: reads host-settings.json
// (beside this file, or the file named by env SOLITAIRE_HOST_SETTINGS) once and answers its keys.
using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace AndroidHost
{
    public static class HostSettings
    {
        public const string FILE_NAME = "host-settings.json";

        private static readonly JsonSerializerOptions sCompact = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static JsonElement sRoot;
        private static bool sLoaded = false;

        /// <summary>
        /// The settings file: env SOLITAIRE_HOST_SETTINGS, else stubs/Android/host-settings.json
        /// found by walking up from the program's folder, then from the current folder.
        /// </summary>
        public static string path
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("SOLITAIRE_HOST_SETTINGS");
                if (!string.IsNullOrEmpty(env))
                {
                    return env;
                }
                return FindBeside(AppContext.BaseDirectory) ?? FindBeside(Directory.GetCurrentDirectory());
            }
        }

        /// <summary>
        /// Base URL of the remote configs; a config named n is fetched from remoteConfigUrl + n +
        /// ".json". Env SOLITAIRE_CONFIG_URL overrides the setting.
        /// </summary>
        public static string remoteConfigUrl
        {
            get { return FromEnv("SOLITAIRE_CONFIG_URL", GetString("remoteConfigUrl", "http://localhost:9001/")); }
        }

        private static string FromEnv(string name, string fallback)
        {
            string env = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(env) ? fallback : env;
        }

        private static string FindBeside(string start)
        {
            DirectoryInfo dir = new DirectoryInfo(start);
            while (dir != null)
            {
                string candidate = Path.Combine(dir.FullName, "stubs", "Android", FILE_NAME);
                if (File.Exists(candidate))
                {
                    return candidate;
                }
                dir = dir.Parent;
            }
            return null;
        }

        private static JsonElement root
        {
            get
            {
                if (!sLoaded)
                {
                    string file = path;
                    if (file == null || !File.Exists(file))
                    {
                        throw new FileNotFoundException("Android host settings not found: " + (file ?? FILE_NAME));
                    }
                    JsonDocumentOptions options = new JsonDocumentOptions();
                    options.CommentHandling = JsonCommentHandling.Skip;
                    options.AllowTrailingCommas = true;
                    using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), options))
                    {
                        sRoot = document.RootElement.Clone();
                    }
                    sLoaded = true;
                }
                return sRoot;
            }
        }

        /// <summary>
        /// The value at a dotted key ("abtest.giftboxSwitch"); Undefined when absent.
        /// </summary>
        public static JsonElement Get(string key)
        {
            JsonElement node = root;
            foreach (string part in key.Split('.'))
            {
                JsonElement child;
                if (node.ValueKind != JsonValueKind.Object || !node.TryGetProperty(part, out child))
                {
                    return default(JsonElement);
                }
                node = child;
            }
            return node;
        }

        public static int GetInt(string key, int defaultValue)
        {
            JsonElement value = Get(key);
            return value.ValueKind == JsonValueKind.Number ? value.GetInt32() : defaultValue;
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            JsonElement value = Get(key);
            if (value.ValueKind == JsonValueKind.True)
            {
                return true;
            }
            if (value.ValueKind == JsonValueKind.False)
            {
                return false;
            }
            return defaultValue;
        }

        /// <summary>
        /// A string value; a JSON null gives null, an absent key the default, any other value its
        /// compact JSON text.
        /// </summary>
        public static string GetString(string key, string defaultValue)
        {
            JsonElement value = Get(key);
            switch (value.ValueKind)
            {
                case JsonValueKind.Undefined:
                    return defaultValue;
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.String:
                    return value.GetString();
                default:
                    return JsonSerializer.Serialize(value, sCompact);
            }
        }
    }
}
