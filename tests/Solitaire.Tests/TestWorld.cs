using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test its own data folder and a fresh engine, with the game's singletons cleared.
/// </summary>
public static class TestWorld
{
    public static string Fresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), "solitaire-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("SOLITAIRE_DATA_DIR", Path.Combine(dir, "files"));
        Environment.SetEnvironmentVariable("SOLITAIRE_CACHE_DIR", Path.Combine(dir, "cache"));
        EngineLoop.Reset();
        ClearSingleton(typeof(Prefs), "sInstance");
        return dir;
    }

    public static void ClearSingleton(Type type, string field)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, null);
    }

    public static void RunFrames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.RunFrame();
        }
    }
}
