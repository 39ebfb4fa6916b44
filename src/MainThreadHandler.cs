using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from worker threads on the main thread, in the order queued, during the
/// next Update. Once the handler exists, Instance and Enqueue may be used from any thread.
/// </summary>
public class MainThreadHandler : MonoBehaviour
{
    private static readonly object sLock = new object();
    private static MainThreadHandler sInstance;

    private readonly Queue<Action> mActions = new Queue<Action>();

    /// <summary>
    /// The handler placed in the first scene, which lives on across scenes. Without one, the first
    /// use makes it, which must then happen on the main thread.
    /// </summary>
    public static MainThreadHandler Instance
    {
        get
        {
            lock (sLock)
            {
                if (sInstance == null)
                {
                    GameObject go = new GameObject("MainThreadHandler");
                    sInstance = go.AddComponent<MainThreadHandler>();
                    DontDestroyOnLoad(go);
                }
                return sInstance;
            }
        }
    }

    private void Awake()
    {
        lock (sLock)
        {
            if (sInstance == null)
            {
                sInstance = this;
                DontDestroyOnLoad(gameObject);
            }
        }
    }

    public void Enqueue(Action action)
    {
        lock (mActions)
        {
            mActions.Enqueue(action);
        }
    }

    private void Update()
    {
        // Actions are taken out under the lock and run outside it, so an action may queue more;
        // those run in the next frame.
        Action[] actions;
        lock (mActions)
        {
            actions = mActions.ToArray();
            mActions.Clear();
        }
        foreach (Action action in actions)
        {
            action();
        }
    }
}
