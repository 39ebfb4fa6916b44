using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test its own data folder and a fresh engine, with the game's singletons cleared.
/// </summary>
public static class TestWorld
{
    /// <summary>
    /// Downloads, the host's config fetch and the server stand-in all wait on the thread pool,
    /// whose slow start of new threads on a machine with few cores would hold their answers back
    /// for half a second and more.
    /// </summary>
    static TestWorld()
    {
        ThreadPool.SetMinThreads(16, 16);
    }

    public static string Fresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), "solitaire-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("SOLITAIRE_DATA_DIR", Path.Combine(dir, "files"));
        Environment.SetEnvironmentVariable("SOLITAIRE_CACHE_DIR", Path.Combine(dir, "cache"));
        EngineLoop.Reset();
        ClearSingletons();
        return dir;
    }

    /// <summary>
    /// Clears every singleton of the game and the host (a static field holding its own class), so
    /// nothing cached by an earlier test leaks into the next.
    /// </summary>
    private static void ClearSingletons()
    {
        foreach (Type type in typeof(Game).Assembly.GetTypes())
        {
            if (type.IsGenericTypeDefinition || (type.Namespace != null && type.Namespace.StartsWith("UnityEngine")))
            {
                continue;
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral)
                {
                    field.SetValue(null, null);
                }
            }
        }
    }

    /// <summary>
    /// Launches from the Splash scene as the start does and runs 4 s of frames, time for the host
    /// to answer LaunchFinish and for the deal to end.
    /// </summary>
    public static Game Launch(int coinsWaitingAtHost = 0)
    {
        Fresh();
        AndroidHost.GameApplication.rewardCoinsOnEnter = coinsWaitingAtHost;
        Scenes.RegisterAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
        RunFrames(240);
        Assert.Empty(EngineLoop.Exceptions);
        return Game.GetInstance();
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

    /// <summary>
    /// Runs frames, giving the server time to answer, until done holds.
    /// </summary>
    public static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 5000 && !done(); i++)
        {
            EngineLoop.RunFrame();
            if (i % 10 == 9)
            {
                Thread.Sleep(1);
            }
        }
        Assert.True(done());
    }
}
