// Stand-in for UnityEngine.Application: the app's folders (from environment settings), the
// platform (always Android, as on the phone), network state and the quit request.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public delegate void LowMemoryCallback();

        public static event LowMemoryCallback lowMemory;

        /// <summary>
        /// The app's files folder: SOLITAIRE_DATA_DIR, else "&lt;cwd&gt;/.appdata/files". Created on use.
        /// </summary>
        public static string persistentDataPath
        {
            get { return EnsureDirectory(EnginePaths.FromEnvironment("SOLITAIRE_DATA_DIR", Path.Combine(".appdata", "files"))); }
        }

        /// <summary>
        /// The app's cache folder: SOLITAIRE_CACHE_DIR, else "&lt;cwd&gt;/.appdata/cache". Created on use.
        /// </summary>
        public static string temporaryCachePath
        {
            get { return EnsureDirectory(EnginePaths.FromEnvironment("SOLITAIRE_CACHE_DIR", Path.Combine(".appdata", "cache"))); }
        }

        /// <summary>
        /// The app package path: SOLITAIRE_APP_PATH, else the package file in src/Bundles.
        /// </summary>
        public static string dataPath
        {
            get
            {
                string value = Environment.GetEnvironmentVariable("SOLITAIRE_APP_PATH");
                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }
                return Path.Combine(EnginePaths.RepoRoot, "src", "Bundles", "game.apk");
            }
        }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isPlaying { get { return true; } }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }

        public static void Quit(int exitCode)
        {
            EngineLoop.QuitRequested = true;
        }

        internal static void ResetState()
        {
            lowMemory = null;
        }

        private static string EnsureDirectory(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// Where the project's files are: the repository root is the nearest folder above the program
    /// (then above the current directory) that holds src/Resources.
    /// </summary>
    internal static class EnginePaths
    {
        private static string s_RepoRoot;

        internal static string RepoRoot
        {
            get
            {
                if (s_RepoRoot == null)
                {
                    s_RepoRoot = FindRoot(AppContext.BaseDirectory) ?? FindRoot(Directory.GetCurrentDirectory()) ?? Directory.GetCurrentDirectory();
                }
                return s_RepoRoot;
            }
        }

        internal static string ResourcesRoot
        {
            get
            {
                string value = Environment.GetEnvironmentVariable("SOLITAIRE_RESOURCES");
                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }
                return Path.Combine(RepoRoot, "src", "Resources");
            }
        }

        internal static string FromEnvironment(string variable, string relativeDefault)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            if (!string.IsNullOrEmpty(value))
            {
                return Path.GetFullPath(value);
            }
            return Path.Combine(Directory.GetCurrentDirectory(), relativeDefault);
        }

        private static string FindRoot(string start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "src", "Resources")))
                {
                    return dir.FullName;
                }
            }
            return null;
        }
    }
}
