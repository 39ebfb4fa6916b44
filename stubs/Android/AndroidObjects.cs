// Stands in for the Android framework objects the game reaches from the activity: PackageManager,
// PackageInfo and Signature (signing certificate), java.io.File, SharedPreferences (a JSON file
// under Application.persistentDataPath), Resources and the InputStream of a raw resource.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace AndroidHost
{
    public class PackageManager
    {
        public const int GET_SIGNATURES = 0x40;

        /// <summary>
        /// The installed package's info; signatures is filled only with GET_SIGNATURES.
        /// </summary>
        public PackageInfo getPackageInfo(string packageName, int flags)
        {
            if (packageName != HostSettings.GetString("packageName", string.Empty))
            {
                throw new ArgumentException("android.content.pm.PackageManager$NameNotFoundException: " + packageName);
            }
            PackageInfo info = new PackageInfo();
            if ((flags & GET_SIGNATURES) != 0)
            {
                info.signatures = new Signature[] { new Signature() };
            }
            return info;
        }
    }

    public class PackageInfo
    {
        public Signature[] signatures;
    }

    /// <summary>
    /// The host's signing certificate, from the settings (hex).
    /// </summary>
    public class Signature
    {
        public byte[] toByteArray()
        {
            return Convert.FromHexString(HostSettings.GetString("certificate", string.Empty));
        }
    }

    public class JavaFile
    {
        private string mPath;

        public JavaFile(string path)
        {
            mPath = path;
        }

        public string getPath()
        {
            return mPath;
        }
    }

    /// <summary>
    /// A named preference file kept as JSON (key -> value) in
    /// Application.persistentDataPath/shared_prefs/&lt;name&gt;.json, read at every access.
    /// </summary>
    public class SharedPreferences
    {
        private string mName;

        public SharedPreferences(string name)
        {
            mName = name;
        }

        public string filePath
        {
            get { return Path.Combine(Application.persistentDataPath, "shared_prefs", mName + ".json"); }
        }

        public int getInt(string key, int defValue)
        {
            JsonElement value;
            if (Read().TryGetValue(key, out value) && value.ValueKind == JsonValueKind.Number)
            {
                return value.GetInt32();
            }
            return defValue;
        }

        internal long GetLong(string key, long defValue)
        {
            JsonElement value;
            if (Read().TryGetValue(key, out value) && value.ValueKind == JsonValueKind.Number)
            {
                return value.GetInt64();
            }
            return defValue;
        }

        internal void PutLong(string key, long value)
        {
            Dictionary<string, JsonElement> values = Read();
            values[key] = JsonSerializer.SerializeToElement(value);
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, JsonSerializer.Serialize(values));
        }

        private Dictionary<string, JsonElement> Read()
        {
            if (!File.Exists(filePath))
            {
                return new Dictionary<string, JsonElement>();
            }
            return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(filePath));
        }
    }

    /// <summary>
    /// The app's resources: the raw resources named in R (R$mipmap).
    /// </summary>
    public class AndroidResources
    {
        public InputStream openRawResource(int id)
        {
            if (id == RMipmap.ic_launcher)
            {
                return new InputStream(Convert.FromBase64String(RMipmap.IC_LAUNCHER_PNG));
            }
            throw new ArgumentException("android.content.res.Resources$NotFoundException: Resource ID #0x" + id.ToString("x"));
        }
    }

    public class InputStream
    {
        private byte[] mData;
        private int mPosition;

        public InputStream(byte[] data)
        {
            mData = data;
        }

        /// <summary>
        /// The next byte (0..255), or -1 at the end.
        /// </summary>
        public int read()
        {
            if (mPosition >= mData.Length)
            {
                return -1;
            }
            return mData[mPosition++];
        }

        public void close()
        {
        }
    }
}
